using System.Collections.Generic;

namespace QuariTor.Services
{
    /// <summary>
    /// Body of a refused request: the messages of each invalid field, by field name.
    /// </summary>
    public class ApiErrorResponse
    {
        public Dictionary<string, string[]> ModelState { get; set; }
    }
}
