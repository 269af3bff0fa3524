/*
 * This is the token response that Newtonsoft.Json deserializes; its snake_case names match the
 * JSON fields, and Authorize rejects a non-blank error.
 */
namespace Saas.Draveza.OAuth2.Share
{
    public class OauthTokenDto
    {
        public virtual string access_token { get; set; }
        public virtual int expires_in { get; set; }
        public virtual string refresh_token { get; set; }
        public virtual string token_type { get; set; }
        public virtual string error_description { get; set; }
        public virtual string error { get; set; }
    }
}
