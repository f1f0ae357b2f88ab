/*
 * Holds a refresh token record: the token string and its hash, an active flag, and the owning user
 * and client ids.
 */
namespace BelsaDex.Token
{
    public class RefreshTokenModel
    {
        public int? Id { get; set; }
        public string Hash { get; set; }
        public string RefreshTokenString { get; set; }
        public bool Active { get; set; }
        public string UserId { get; set; }
        public int ClientId { get; set; }
    }
}
