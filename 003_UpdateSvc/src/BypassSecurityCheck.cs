/*
 * Replaces the process-wide server certificate check so that an HTTPS certificate is accepted only
 * when the platform reports no SSL policy errors for it.
 */
using System.Net.Security;

public class BypassSecurityCheck
{
    public static bool AcceptValidCertificates(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        return sslPolicyErrors == SslPolicyErrors.None;
    }

    public static void Execute()
    {
        System.Net.ServicePointManager.ServerCertificateValidationCallback = AcceptValidCertificates;
    }
}
