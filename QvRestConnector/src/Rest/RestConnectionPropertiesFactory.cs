using Garvovex.Connectors.SDK.Common.Factories;

namespace Garvovex.Connectors.Rest
{
    public class RestConnectionPropertiesFactory : IConnectionPropertiesFactory
    {
        /// <summary>
        /// The parser splits at ';' and at the first '=' of each part, so a url may hold '=' but no
        /// value may hold ';'.
        /// </summary>
        public string Create(string url, string userId, string password)
        {
            return string.Format("url={0};userid={1};password={2}", url, userId, password);
        }
    }
}
