// Part of the stand-in for the phone (see Program.cs): its trust store.
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace PrisaTec.PhoneHost
{
    /// <summary>
    /// The phone's trust store, a part of the device stand-in: https calls accept what the system
    /// already trusts and exactly one more certificate, the server stand-in's self-signed one.
    /// </summary>
    public static class DeviceTrust
    {
        public static readonly string ServerCertificatePath = Path.Combine(System.AppContext.BaseDirectory, "localhost.cert.pem");

        public static void Install()
        {
            byte[] trusted = X509Certificate2.CreateFromPem(File.ReadAllText(ServerCertificatePath)).RawData;
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
                errors == SslPolicyErrors.None || (certificate != null && certificate.GetRawCertData().SequenceEqual(trusted));
        }
    }
}
