using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Provides the authentication details.
    /// </summary>
    public class AuthenticationInfo
    {
        /// <summary>
        ///  Gets or sets password.
        /// </summary>
        [JsonPropertyName("password")] 
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets user name.
        /// </summary>
        [JsonPropertyName("userName")] 
        public string UserName { get; set; }
    }
}
