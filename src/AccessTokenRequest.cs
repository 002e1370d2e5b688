using Newtonsoft.Json;

namespace Rendator
{
    /// <summary>
    /// Body of the refresh grant sent to oauth/token.
    /// </summary>
    public class AccessTokenRequest
    {
        public AccessTokenRequest(string refreshToken, string grantType)
        {
            RefreshToken = refreshToken;
            GrantType = grantType;
        }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("grant_type")]
        public string GrantType { get; set; }
    }
}
