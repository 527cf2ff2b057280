/*
 * Loads the broker's root CA and the client certificate from resources embedded in this assembly.
 * The file names and the password come from MQTTConfig.Instance.
 */
using System.Security.Cryptography.X509Certificates;

namespace Aid.AgriBusConnect
{
    public class MQTTResource
    {
        public static X509Certificate GetX509CertOfRootCA()
        {
            return new X509Certificate(BytesForName(MQTTConfig.Instance.RootCAFileName));
        }

        public static X509Certificate GetX509CertForClient()
        {
            // The client certificate is a password-protected .pfx, so it is loaded as
            // X509Certificate2 with ClientCertPassword.
            return new X509Certificate2(BytesForName(MQTTConfig.Instance.ClientCertFileName), MQTTConfig.Instance.ClientCertPassword);
        }

        public static byte[] BytesForName(string assetFileName)
        {
            // A missing resource yields a null stream, which makes CopyTo throw.
            using(var stream = typeof(MQTTResource).Assembly.GetManifestResourceStream("AgriBusConnectIOT.Resources." + assetFileName))
            {
                using(var ms = new System.IO.MemoryStream())
                {
                    stream.CopyTo(ms);
                    return ms.ToArray();
                }
            }
        }
    }
}
