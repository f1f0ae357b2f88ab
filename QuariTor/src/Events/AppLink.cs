using System;

namespace QuariTor.Events
{
    /// <summary>
    /// A link that opened the app: a password reset or a permit to extend.
    /// </summary>
    public class AppLink
    {
        public Uri Link { get; set; }
    }
}
