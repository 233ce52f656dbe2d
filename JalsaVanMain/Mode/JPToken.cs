/*
 * Request and response shapes for a token exchange, where a username and password are sent and one
 * token string comes back.
 */
namespace JalsaVanMain.Mode
{
    internal class JPToken
    {
    }

    public class JPToken_Request
    {
        public string username { get; set; }
        public string password { get;set; }
    }

    public class JPToken_Response
    {
        public string Token { get; set; }
    }
}
