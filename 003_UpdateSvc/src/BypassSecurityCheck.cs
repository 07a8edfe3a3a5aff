using System.Net.Security;

public class BypassSecurityCheck
{
    public static bool AcceptAllCertifications(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certification, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        return sslPolicyErrors == SslPolicyErrors.None;
    }

    public static void Execute()
    {
        System.Net.ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
    }
}
