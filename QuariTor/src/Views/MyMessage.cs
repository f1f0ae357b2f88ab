/*
 * A plain data holder that carries one read-write string.
 */
namespace QuariTor.Views {

    public class MyMessage
    {
        /// <summary>
        /// Null until set, and any string value is accepted.
        /// </summary>
        public string CVV { get; set; }
	}
}
