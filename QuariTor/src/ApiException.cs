using System;

namespace QuariTor
{
    /// <summary>
    /// A failure whose message is shown to the user as it is: the server's error text, or a
    /// message of the app's own.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(string message) : base(message)
        {
        }
    }
}
