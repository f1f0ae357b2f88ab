/*
 * Shared base for request and response models: user and contact ids, extension and phone-fee
 * flags, and an ErrorText whose absence means success.
 */
namespace BelsaDex
{
    public class ModelBase
    {
        public string AspNetUserId { get; set; }

        public int ContactId { get; set; }

        public bool IsForExtend { get; set; }

        public bool Succeeded { get { return string.IsNullOrEmpty(ErrorText); } }

        public string ErrorText { get; set; }

        public bool AddPhoneFee { get; set; }
    }
}
