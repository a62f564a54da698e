using Garvovex.Connectors.Rest.Logging;

namespace Garvovex.Connectors.Rest.Utils
{
    public static class CertificatesResolver
    {
        public static string CertificateRootDirectoryPath { get; private set; }

        /// <summary>
        /// Remembers the folder that App.config names for certificates.
        /// </summary>
        public static void SetCertificateRootDirectoryPath(string path)
        {
            CertificateRootDirectoryPath = path;
            RestLogger.Debug("Certificate directory: " + path);
        }
    }
}
