using System.Configuration;

namespace Garvovex.Connectors.Rest.Services
{
    /// <summary>
    /// The program's settings, read from its App.config.
    /// </summary>
    public class SettingsService
    {
        public static SettingsService Settings { get; } = new SettingsService();

        public string CertificateDirectoryPath { get; } = ConfigurationManager.AppSettings["CertificateDirectoryPath"];
    }
}
