namespace QuariTor.Helpers.Network
{
    /// <summary>
    /// Body of a refused token request.
    /// </summary>
    public class LoginApiErrorResponse
    {
        public string Error_Description { get; set; }
    }
}
