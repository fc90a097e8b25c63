// Stand-in for the ADAL client library (Microsoft.IdentityModel.Clients.ActiveDirectory): Microsoft's sign-in
// service can't be reached here. Only the members AzureAuthentication calls. A token is issued when the tenant
// (last part of the authority), the app id and the secret/certificate/user are all given; otherwise AdalException.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.IdentityModel.Clients.ActiveDirectory
{
    public class AdalException : Exception
    {
        public AdalException(string errorCode, string message) : base(message) { ErrorCode = errorCode; }
        public string ErrorCode { get; private set; }
    }

    public sealed class AuthenticationResult
    {
        internal AuthenticationResult(string accessToken) { AccessToken = accessToken; }
        public string AccessToken { get; private set; }
    }

    public sealed class ClientCredential
    {
        public ClientCredential(string clientId, string clientSecret) { ClientId = clientId; Secret = clientSecret; }
        internal string ClientId, Secret;
    }

    public sealed class ClientAssertionCertificate
    {
        public ClientAssertionCertificate(string clientId, X509Certificate2 certificate) { ClientId = clientId; Certificate = certificate; }
        internal string ClientId; internal X509Certificate2 Certificate;
    }

    public class UserCredential
    {
        public UserCredential(string userName) { UserName = userName; }
        internal string UserName;
    }

    public sealed class UserPasswordCredential : UserCredential
    {
        public UserPasswordCredential(string userName, string password) : base(userName) { Password = password; }
        internal string Password;
    }

    public sealed class AuthenticationContext
    {
        string m_stringTenant;

        public AuthenticationContext(string authority)
        {
            Authority = authority;
            m_stringTenant = authority.EndsWith("/") ? "" : authority.Substring(authority.LastIndexOf('/') + 1);
        }

        public string Authority { get; private set; }

        public Task<AuthenticationResult> AcquireTokenAsync(string resource, ClientCredential clientCredential)
        {
            return Issue(resource, clientCredential.ClientId, clientCredential.Secret, "client secret");
        }

        public Task<AuthenticationResult> AcquireTokenAsync(string resource, ClientAssertionCertificate clientCertificate)
        {
            return Issue(resource, clientCertificate.ClientId, clientCertificate.Certificate == null ? null : clientCertificate.Certificate.Thumbprint, "certificate");
        }

        /// <summary>
        /// A UserCredential that is not a UserPasswordCredential fails here as "No user credential
        /// given"; real ADAL accepts a bare UserCredential for integrated Windows sign-in.
        /// </summary>
        public Task<AuthenticationResult> AcquireTokenAsync(string resource, string clientId, UserCredential userCredential)
        {
            UserPasswordCredential l_UserPasswordCredential = userCredential as UserPasswordCredential;
            return Issue(resource, clientId, l_UserPasswordCredential == null ? null : l_UserPasswordCredential.UserName + ":" + l_UserPasswordCredential.Password, "user credential");
        }

        Task<AuthenticationResult> Issue(string resource, string clientId, string proof, string proofName)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(m_stringTenant)) throw new AdalException("invalid_tenant", "No tenant in authority " + Authority);
                if (string.IsNullOrEmpty(clientId)) throw new AdalException("invalid_client", "No application id given.");
                if (string.IsNullOrEmpty(proof) || proof == ":") throw new AdalException("invalid_client", "No " + proofName + " given.");
                if (string.IsNullOrEmpty(resource)) throw new AdalException("invalid_resource", "No resource given.");
                // The token is built locally with no call to the sign-in service. It is the Base64
                // of a plain tid/appid/aud/exp/jti text, not the signed token real ADAL returns.
                string l_stringClaims = String.Format("tid={0};appid={1};aud={2};exp={3:o};jti={4}", m_stringTenant, clientId, resource, DateTime.UtcNow.AddHours(1), Guid.NewGuid());
                return new AuthenticationResult(Convert.ToBase64String(Encoding.UTF8.GetBytes(l_stringClaims)));
            });
        }
    }
}
