/*
 * Token reply: access token, expire_in value and token type, plus the inherited error.
 */
namespace prironex.lib.Lexmark.Response
{
    public class AuthResponse : ErrorResponse
    {
        public string access_token { get; set; }
        public int expire_in { get; set; }
        public string token_type { get; set; }
    }
}
