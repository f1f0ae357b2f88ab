/*
 * Result base whose Succeeded is true exactly when ErrorMessage is null or empty.
 */
namespace BelsaDex
{
    public class Anprv2ModelBase
    {
        public bool Succeeded { get { return string.IsNullOrEmpty(ErrorMessage); } }

        public string ErrorMessage { get; set; }

    }
}
