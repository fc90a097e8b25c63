/*
 * Gets OAuth access tokens from the Azure AD sign-in service for Microsoft Graph, Log Analytics
 * and a verifiable-credentials resource, and caches each token in a dictionary keyed by the
 * resource id string. A public RequestAccessUsing method stores the credentials and chosen sign-in
 * mode in static fields, clears the error text and calls GetAccess. GetAccess maps the function
 * name to a resource, and GetAccessTokenForResource builds an AuthenticationContext for the
 * tenant's authority and branches on the mode to an ADAL call that runs on a pool thread while the
 * caller blocks. A successful result is copied into the cache, where GetAccessToken reads it.
 * Other methods post form bodies directly to the tenant's /oauth2/v2.0/token endpoint and parse
 * the JSON reply. All state is static, so each request overwrites the previous one's credentials,
 * pending result and error text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using System.Web;
using System.Globalization;
using System.Net.Security;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace secRMMAzureAuthentication
{
    /// <summary>
    /// Every member is static, so the whole application shares one set of credentials, one pending
    /// authentication result, one error message and one token cache.
    /// </summary>
    static class AzureAuthentication
    {
        #region Member Variables

        public static string m_stringIntuneTenantURIService = @"https://api.manage.microsoft.com/";

        //Token Suffix
        public static string m_stringOAuth2TokenSuffix = @"/oauth2/v2.0/token";

        ///////////////////////////////////////////////////////////////////
        /// Get access common to all resources. 
        ///////////////////////////////////////////////////////////////////
        // Get access using user id/ password
        public const string m_stringAuthorizationUserIdPassword = @"UserIdPassword";
        // Get access using application secret
        public const string m_stringAuthorizationApplicationSecret = @"AppSecret";
        // Get access using certificate
        public const string m_stringAuthorizationCertificate = @"Certificate";

        /// <summary>
        /// Each RequestAccessUsing method sets this to null before its attempt and logs it
        /// afterwards if a helper wrote failure text here. The user/password helper appends with
        /// +=, which works from null because C# string concatenation treats null as empty.
        /// </summary>
        public static string m_stringErrorMessage = null;

        //OAuth authorization method: 0-UserIdPassword, 1-application secret, 2-certificate
        static _enumAuthenticationMethod m_enumAuthenticationMethod = _enumAuthenticationMethod.Certificate;

        static string m_stringUrlOAuth1 = @"https://login.microsoftonline.com/{0}";
        /// <summary>
        /// This caches the authority that GetAzureAuthority formats. While it is null, the next
        /// call rebuilds it from the current tenant id.
        /// </summary>
        static string m_stringAzureAuthority = null;
        /// <summary>
        /// This is the OAuth client assertion type for a JWT bearer assertion.
        /// GetAccessTokenForResourceUsingCertificateV2_1 URL-encodes it before placing it in the
        /// form body, because it contains colons.
        /// </summary>
        static string m_stringClient_Assertion_TypeCertificate = "urn:ietf:params:oauth:client-assertion-type:jwt-bearer";

        /// <summary>
        /// GetAccessTokenForResource replaces this on every attempt with a context for the current
        /// authority. The three async ADAL helpers read it, so it must be set before any of them
        /// runs.
        /// </summary>
        public static AuthenticationContext m_AuthenticationContext = null;
        /// <summary>
        /// GetAADTokenUsingCertificate builds this from the application id and m_X509Certificate2.
        /// It is rebuilt on each certificate attempt.
        /// </summary>
        public static ClientAssertionCertificate m_ClientAssertionCertificate = null;
        /// <summary>
        /// GetCertificateFromLocalStore sets this. The certificate flow only goes on to ADAL when
        /// that lookup returns 0, which means a match with a private key was found.
        /// </summary>
        public static X509Certificate2 m_X509Certificate2 = null;

        /// <summary>
        /// The async ADAL helpers and their blocking callers hand results over through this field.
        /// A helper assigns the result, the caller treats non-null as success, and
        /// SetAccessTokenFromAuthenticationResult copies the token and resets the field to null, so
        /// the next attempt starts from null again.
        /// </summary>
        public static AuthenticationResult m_AuthenticationResultForAcquireToken = null;
        /// <summary>
        /// This holds the last JSON token reply parsed by the direct-HTTP methods. Nothing resets
        /// it after its token is cached.
        /// </summary>
        public static AccessTokenForWebApp m_AccessTokenForWebApp = null;
        /// <summary>
        /// GetAADTokenUsingSecretKey rebuilds this from the application id and secret on each call.
        /// </summary>
        public static ClientCredential m_ClientCredential = null;

        public static Dictionary<string, string> m_DictionaryAccessTokens = new Dictionary<string, string>();

        //Authorization data.
        public static string m_stringAzureTenantId = null;
        public static string m_stringAzureApplicationId = null;
        /// <summary>
        /// Only the user/password flows read this and the password below.
        /// GetAADTokenUsingUserIdPassword wraps them in a UserPasswordCredential.
        /// </summary>
        public static string m_stringUserId = null;
        public static string m_stringPassword = null;
        public static string m_stringRedirectURI = null;
        /// <summary>
        /// GetCertificateFromLocalStore matches this text as a subject distinguished name, such as
        /// "CN=MyAppCert", among certificates whose validity window covers the current time.
        /// </summary>
        public static string m_stringCertificateNameInLocalStore = null;

        // Authorization secret
        public static string m_AzureApplicationSecret = null;

        // Microsoft Graph 
        public const string m_stringResourceGraphApiURI = @"https://graph.microsoft.com/";
        /// <summary>
        /// Unlike the other resource constants, this value is not a URL.
        /// GetAccessVerifiableCredentials passes it unchanged as the ADAL resource, and it also
        /// becomes that token's cache key.
        /// </summary>
        public const string m_stringResourceVerifiableCredentialsURI = @"3db474b9-6a0c-4840-96ac-1fceb342124f";

        // Log Analytics Api
        public const string m_stringResourceLogAnalyticsURI = @"https://api.loganalytics.io/";
        // Log Analytics API V2
        public const string m_stringResourceLogAnalyticsURIV2 = @"https://api.loganalytics.azure.com";

        /// <summary>
        /// GetResourceGraphApiInternalId returns this value. No token path in this class requests a
        /// token for it.
        /// </summary>
        public const string m_stringResourceGraphApiInternalId = @"00000002-0000-0000-c000-000000000000";

        /// <summary>
        /// DataContractJsonSerializer fills this type from the token endpoint's JSON reply. With no
        /// Name set on DataMember, each property name must equal the JSON key exactly, and keys
        /// without a matching property are ignored.
        /// </summary>
        [DataContractAttribute]
        public class AccessTokenForWebApp
        {
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string token_type { get; set; }

            /// <summary>
            /// This is the token lifetime in seconds, as defined for OAuth 2.0 token responses. It
            /// is stored as an unsigned 64-bit number.
            /// </summary>
            [System.Runtime.Serialization.DataMemberAttribute()]
            public ulong expires_in { get; set; }

            /// <summary>
            /// SetAccessTokenFromAccessTokenForWebApp copies only this member into the token cache.
            /// </summary>
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string access_token { get; set; }

        }

        /// <summary>
        /// The three RequestAccessUsing methods set this value and GetAccessTokenForResource
        /// branches on it. The explicit numbers match the 0/1/2 listed in the comment on
        /// m_enumAuthenticationMethod.
        /// </summary>
        private enum _enumAuthenticationMethod
        {
            UserIdPassword = 0,
            ApplicationSecret = 1,
            Certificate = 2,
        }

        #endregion

        #region Public Methods

        public static bool RequestAccessUsingUserIdPassword(
            String stringFunctionName_in,
            String stringTenantId_in, 
            String stringApplicationId_in, 
            String stringUserId_in, 
            string stringPassword_in, 
            string stringRedirectURI_in)
        {
            bool l_bReturnCode = false;

            Log("RequestAccessUsingUserIdPassword enter.");

            m_stringAzureTenantId = stringTenantId_in;
            // The authority is built again from this tenant.
            m_stringAzureAuthority = null;
            m_stringAzureApplicationId = stringApplicationId_in;
            m_stringUserId = stringUserId_in;
            m_stringPassword = stringPassword_in;
            m_stringRedirectURI = stringRedirectURI_in;

            // This mode persists in the static field, so later attempts keep using user/password
            // until another RequestAccessUsing method changes it.
            m_enumAuthenticationMethod = _enumAuthenticationMethod.UserIdPassword;
            // The error is cleared before GetAccess so that the check below reflects only this
            // attempt.
            m_stringErrorMessage = null;

            l_bReturnCode = GetAccess(stringFunctionName_in);

            if (m_stringErrorMessage != null)
            {
                Log("RequestAccessUsingUserIdPassword ERROR: " + m_stringErrorMessage);
            }

            return l_bReturnCode;
        }

        /// <summary>
        /// This follows the same path as the user/password request. The only differences are that
        /// the secret is stored and the mode is set, which sends GetAccessTokenForResource to the
        /// client-credentials branch.
        /// </summary>
        public static bool RequestAccessUsingApplicationSecret(
            String stringFunctionName_in,
            string stringTenantId_in, 
            string stringApplicationId_in, 
            string stringUserId_in, 
            string stringApplicationSecret_in, 
            string stringRedirectURI_in)
        {

            bool l_bReturnCode = false;

            m_stringAzureTenantId = stringTenantId_in;
            // The authority is built again from this tenant.
            m_stringAzureAuthority = null;
            m_stringAzureApplicationId = stringApplicationId_in;
            m_AzureApplicationSecret = stringApplicationSecret_in;

            m_enumAuthenticationMethod = _enumAuthenticationMethod.ApplicationSecret;
            m_stringErrorMessage = null;

            Log("RequestAccessUsingApplicationSecret enter.");

            l_bReturnCode = GetAccess(stringFunctionName_in);

            if (m_stringErrorMessage != null)
            {
                Log("RequestAccessUsingApplicationSecret ERROR: " + m_stringErrorMessage);
            }

            return l_bReturnCode;

        }

        /// <summary>
        /// The certificate name is matched against certificate subject distinguished names, not a
        /// file path.
        /// </summary>
        public static bool RequestAccessUsingCertificate(
            String stringFunctionName_in,
            string stringTenantId_in, 
            string stringApplicationId_in, 
            string stringUserId_in, 
            string stringCertificateNameInLocalStore_in, 
            string stringRedirectURI_in)
        {
            bool l_bReturnCode = false;

            Log("RequestAccessUsingCertificate enter.");

            m_stringAzureTenantId = stringTenantId_in;
            // The authority is built again from this tenant.
            m_stringAzureAuthority = null;
            m_stringAzureApplicationId = stringApplicationId_in;
            // The store lookup happens later, inside GetAccess. A missing, expired or key-less
            // certificate therefore shows up only as a false return here.
            m_stringCertificateNameInLocalStore = stringCertificateNameInLocalStore_in;

            Log("RequestAccessUsingCertificate: Certificate=" + m_stringCertificateNameInLocalStore);

            m_enumAuthenticationMethod = _enumAuthenticationMethod.Certificate;
            m_stringErrorMessage = null;

            l_bReturnCode = GetAccess(stringFunctionName_in);

            if (m_stringErrorMessage != null)
            {
                Log("RequestAccessUsingCertificate ERROR: " + m_stringErrorMessage);
            }

            return l_bReturnCode;
        }

        /// <summary>
        /// This returns the cached token, or null if no request for that resource has succeeded. It
        /// does not look at expiry. A null resource id makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public static string GetAccessToken(string stringResourceId_in)
        {
            string l_stringReturnCode = null;

            if (m_DictionaryAccessTokens.ContainsKey(stringResourceId_in))
            {
                l_stringReturnCode = m_DictionaryAccessTokens[stringResourceId_in];
            }

            return l_stringReturnCode;
        }

        /// <summary>
        /// This always returns true. The false results seen by callers come from the checks made
        /// before it is called. A null token is stored as a value, and GetAccessToken then returns
        /// null just as it does for a missing entry.
        /// </summary>
        public static bool SetAccessToken(string stringResourceId_in, string stringAccessToken_in)
        {
            bool l_bReturnCode = false;

            // A fresh sign-in replaces the token cached for the resource, so an expired one is not kept.
            m_DictionaryAccessTokens[stringResourceId_in] = stringAccessToken_in;
            Log(String.Format("SetAccessToken enter for {0}.", stringResourceId_in));
            l_bReturnCode = true;

            return l_bReturnCode;
        }

        /// <summary>
        /// Get resource ID for MSGraph API
        /// </summary>
        /// <returns>resource ID for MSGraph API</returns>
        public static string GetResourceGraphApiURI()
        {
            return m_stringResourceGraphApiURI;
        }

        /// <summary>
        /// Get resource ID for the Log Analytics API
        /// </summary>
        /// <returns>resource ID for Log Analytics API</returns>
            public static string GetResourceLogAnalyticsURI()
        {
            return m_stringResourceLogAnalyticsURI;
        }

        /// <summary>
        /// The ?? operator falls back to the built-in address only when the appSettings key is
        /// absent.
        /// </summary>
        public static string GetResourceLogAnalyticsURIV2()
        {
            // The workbook's config (appSettings "AzureLogAnalyticsURI") may point the queries at another address.
            return System.Configuration.ConfigurationManager.AppSettings["AzureLogAnalyticsURI"] ?? m_stringResourceLogAnalyticsURIV2;
        }

        public static string GetResourceVerifiableCredentialsURI()
        {
            return m_stringResourceVerifiableCredentialsURI;
        }

        /// <summary>
        /// Get resource ID for MSGraph API
        /// </summary>
        /// <returns>resource ID for MSGraph API</returns>
        public static string GetResourceGraphApiInternalId()
        {
            return m_stringResourceGraphApiInternalId;
        }

        #endregion

        #region Transient Code

        /// <summary>
        /// The function name picks the resource: "LogAnalytics" maps to Log Analytics,
        /// "VerifiableCredentials" maps to the verifiable-credentials id, and any other non-empty
        /// name maps to Graph.
        /// </summary>
        private static bool GetAccess(string stringFunctionName_in)
        {
            Log(String.Format("GetAccess enter for {0}.", stringFunctionName_in));

            bool l_bReturnCode = false;

            // A null or empty name returns false without contacting the service and without
            // setting m_stringErrorMessage.
            if (!string.IsNullOrEmpty(stringFunctionName_in))
            {
                // The switch compares names case-sensitively, so "loganalytics" does not match the
                // first case and falls through to the Graph default.
                switch(stringFunctionName_in)
                {
                    case "LogAnalytics":
                        l_bReturnCode = GetAccessLogAnalytics(stringFunctionName_in);
                        break;
                    case "VerifiableCredentials":
                        l_bReturnCode = GetAccessVerifiableCredentials(stringFunctionName_in);
                        break;
                    default:
                        l_bReturnCode = GetAccessGraphApi(stringFunctionName_in);
                        break;
                }
            }

            return l_bReturnCode;
        }

        /// <summary>
        /// This wrapper and the two that follow differ only in the resource id. In each, the token
        /// is cached under that exact string, which is also what the matching GetResource method
        /// returns for reading it back.
        /// </summary>
        private static bool GetAccessLogAnalytics(string stringFunctionName_in)
        {
            Log(String.Format("GetAccessLogAnalytics enter for {0}.", stringFunctionName_in));

            bool l_bReturnCode = false;

            l_bReturnCode = GetAccessTokenForResource(GetResourceLogAnalyticsURI());

            if (l_bReturnCode)
            {
                Log("GetAccessLogAnalytics: have token for: " + GetResourceLogAnalyticsURI());
            }

            return l_bReturnCode;

        }
        /// <summary>
        /// This is the default branch for any function name not matched in GetAccess.
        /// </summary>
        private static bool GetAccessGraphApi(string stringFunctionName_in)
        {
            Log(String.Format("GetAccessGraphApi enter for {0}.", stringFunctionName_in));

            bool l_bReturnCode = false;

            l_bReturnCode = GetAccessTokenForResource(GetResourceGraphApiURI());

            if (l_bReturnCode)
            {
                Log("GetAccessGraphApi: have token for: " + GetResourceGraphApiURI());
            }

            return l_bReturnCode;

        }

        private static bool GetAccessVerifiableCredentials(string stringFunctionName_in)
        {
            Log(String.Format("GetAccessVerifiableCredentials enter for {0}.", stringFunctionName_in));

            bool l_bReturnCode = false;

            l_bReturnCode = GetAccessTokenForResource(GetResourceVerifiableCredentialsURI());

            if (l_bReturnCode)
            {
                Log("GetAccessVerifiableCredentials: have token for: " + GetResourceVerifiableCredentialsURI());
            }

            return l_bReturnCode;

        }


        public static string GetAzureAuthority()
        {
            if (m_stringAzureAuthority == null)
            {
                m_stringAzureAuthority = String.Format(CultureInfo.InvariantCulture, m_stringUrlOAuth1, m_stringAzureTenantId);
            }

            return m_stringAzureAuthority;
        }

        //
        //  Get Authentication token from AAD and IdentityModel in case of Admin Authentication
        // or
        // Get Access token using certificate (V1), user / id password (dept, new for 2.1) or application secret (ISV).
        //
        private static bool GetAccessTokenForResource(string stringResourceId_in)
        {
            bool l_bReturnCode = false;

            Log(String.Format("GetAccessTokenForResource enter for {0}.", stringResourceId_in));

            // Any exception from creating the context or from a branch is caught below and its
            // message stored, and the method returns false. This includes an AggregateException
            // surfacing from a task's Wait.
            try
            {
                // new in V2.2.
                m_AuthenticationContext = new AuthenticationContext(GetAzureAuthority());

                // All three enum values have a branch here, so any mode that was set reaches a
                // helper.
                if (m_enumAuthenticationMethod == _enumAuthenticationMethod.UserIdPassword)
                {
                    l_bReturnCode = GetAccessTokenForResourceUsingUserIdPassword(stringResourceId_in);
                }
                else if (m_enumAuthenticationMethod == _enumAuthenticationMethod.Certificate)
                {
                    l_bReturnCode = GetAccessTokenForResourceUsingCertificate(stringResourceId_in);
                }
                else if (m_enumAuthenticationMethod == _enumAuthenticationMethod.ApplicationSecret)
                {
                    l_bReturnCode = GetAccessTokenForResourceUsingApplicationSecret(stringResourceId_in); // V2.1, application permissions, no user consent required but requires admin consent.
                }
            }
            catch (Exception e)
            {
                m_stringErrorMessage = e.Message;
            }

            return l_bReturnCode;
        }

        /// <summary>
        /// The token is copied into the cache only after the V1 helper reports a non-null
        /// authentication result.
        /// </summary>
        private static bool GetAccessTokenForResourceUsingUserIdPassword(string stringResourceId_in)
        {
            bool l_bReturnCode = false;

            Log("GetAccessTokenForResourceUsingUserIdPassword enter.");

            l_bReturnCode = GetAccessTokenForResourceUsingUserIdPasswordV1(stringResourceId_in);

            if (l_bReturnCode)
            {
                SetAccessTokenFromAuthenticationResult(stringResourceId_in);
            }

            return l_bReturnCode;
        }

        /// <summary>
        /// This blocks until the async helper finishes. Success is judged by the shared result
        /// field, and the helper's integer return code is not read here.
        /// </summary>
        private static bool GetAccessTokenForResourceUsingUserIdPasswordV1(string stringResourceId_in)
        {
            bool l_bReturnCode = false;

            Log("GetAccessTokenForResourceUsingUserIdPasswordV1 enter.");

            // Starting the helper with Task.Run makes its awaits resume on pool threads. Because
            // of that, blocking on Wait here does not depend on the calling thread's
            // synchronization context.
            Task<int> task = Task.Run(() =>
                     GetAADTokenUsingUserIdPassword(stringResourceId_in));

            task.Wait();

            l_bReturnCode = m_AuthenticationResultForAcquireToken != null;

            return l_bReturnCode;
        }

        /// <summary>
        /// The helper returns 0 when a token was obtained, -1 after a non-transient error, and -2
        /// whenever the result is still null. A -2 overrides an earlier -1.
        /// </summary>
        private static async Task<int> GetAADTokenUsingUserIdPassword(string stringResourceId_in)
        {
            int l_intReturnCode = 0;
            int retryCount = 0;
            bool retry = false;

            Log("GetAADTokenUsingUserIdPassword enter.");

            // The credential is built once and reused on every retry.
            UserCredential l_UserCredential = new UserPasswordCredential(m_stringUserId, m_stringPassword);

            // Only the error code "temporarily_unavailable" repeats the loop. Three such failures
            // give retryCount 1, 2 and 3, and the loop stops at 3, so there are at most three
            // attempts with a three-second pause after each failure, nine seconds in all.
            do
            {
                retry = false;
                try
                {
                    m_AuthenticationResultForAcquireToken =
                        await m_AuthenticationContext.AcquireTokenAsync(stringResourceId_in, m_stringAzureApplicationId, l_UserCredential);
                }
                catch (AdalException ae)
                {
                    if (ae.ErrorCode == "temporarily_unavailable")
                    {
                        retry = true;
                        retryCount++;
                        // This pause blocks the pool thread the helper runs on.
                        Thread.Sleep(3000);
                    }
                    else
                    {
                        Log(ae.Message);
                        // The time is the local clock. Because the result stays null, the cancel
                        // text below is appended to this message, so the final text holds both
                        // lines.
                        m_stringErrorMessage = String.Format("GetAADTokenUsingUserIdPassword: An error occurred while acquiring a token\nTime: {0}\nError: {1}\n", System.DateTime.Now.ToString(), ae.Message);
                        l_intReturnCode = -1;
                    }
                }
                catch (Exception ex)
                {
                    m_stringErrorMessage = String.Format("GetAADTokenUsingUserIdPassword: An error occurred while acquiring a token\nTime: {0}\nError: {1}\nRetry: {2}\n",
                        System.DateTime.Now.ToString(),
                        ex.ToString(),
                        retry.ToString());
                    l_intReturnCode = -1;
                }

            }
            while ((retry == true) && (retryCount < 3));

            // When the retries are used up, the error field still holds the null set by the
            // RequestAccessUsing method, so the message becomes just this cancel line.
            if (m_AuthenticationResultForAcquireToken == null)
            {
                m_stringErrorMessage += "GetAADTokenUsingUserIdPassword: Canceling attempt to contact service.\n";
                l_intReturnCode = -2;
            }

            return l_intReturnCode;
        }


        // Get access token using user/id password, V2 endpoint and flow. 
        public static bool GetAccessTokenForResourceUsingUserIdPasswordV2(string stringResourceId_in, string stringAccessToken_in)
        {
            bool l_bReturnCode = false;

            Log("GetAccessTokenForResourceUsingUserIdPasswordV2 enter.");

            string l_stringBodyFormat = @"&grant_type=authorization_code&client_id={0}&resource={1}&code={2}";

            String l_stringUrlContactService;

            l_stringUrlContactService = GetAzureAuthority();
            l_stringUrlContactService += m_stringOAuth2TokenSuffix;

            String l_stringUrlEncodedResourceId;

            l_stringUrlEncodedResourceId = HttpUtility.UrlEncode(stringResourceId_in);

            String l_stringBodyRequest = String.Format(l_stringBodyFormat, m_stringAzureApplicationId, l_stringUrlEncodedResourceId, stringAccessToken_in);

            string l_stringReturnedData = String.Empty;

            var l_HttpWebRequest = (HttpWebRequest)WebRequest.Create(l_stringUrlContactService);
            l_HttpWebRequest.Method = "POST";

            l_HttpWebRequest.Headers.Add("Authorization", string.Format(CultureInfo.InvariantCulture, "Bearer {0}", stringAccessToken_in));
           
            // Encoding.ASCII replaces any non-ASCII character with '?', so only ASCII text
            // survives in the body.
            Byte[] l_RequestBytes = System.Text.Encoding.ASCII.GetBytes(l_stringBodyRequest);

            l_HttpWebRequest.ContentType = @"application/x-www-form-urlencoded";
            // The declared length must equal the number of bytes written, or HttpWebRequest raises
            // a protocol error.
            l_HttpWebRequest.ContentLength = l_RequestBytes.Length;

            Stream l_RequestStream = l_HttpWebRequest.GetRequestStream();

            l_RequestStream.Write(l_RequestBytes, 0, l_RequestBytes.Length);
            // Closing the request stream completes the body before GetResponse is called.
            l_RequestStream.Close();

            try
            {

                // Get the current response from the AAD sign-in service
                HttpWebResponse l_HttpWebResponse = (HttpWebResponse)l_HttpWebRequest.GetResponse();

                using (StreamReader streamReader = new StreamReader(l_HttpWebResponse.GetResponseStream()))
                {
                    l_stringReturnedData = streamReader.ReadToEnd();

                    // The text is re-encoded as UTF-8 because DataContractJsonSerializer reads
                    // JSON from a stream.
                    MemoryStream l_MemoryStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(l_stringReturnedData));

                    DataContractJsonSerializer l_DataContractJsonSerializer = new DataContractJsonSerializer(typeof(AccessTokenForWebApp));

                    m_AccessTokenForWebApp = (AccessTokenForWebApp)l_DataContractJsonSerializer.ReadObject(l_MemoryStream);

                    l_bReturnCode = SetAccessTokenFromAccessTokenForWebApp(stringResourceId_in);

                }

                l_HttpWebResponse.Close();
                l_HttpWebResponse.Dispose();

            }
            catch (WebException e)
            {
                // A WebException that carries a response, such as a 400 or 401 reply, stores the
                // service's reply body. One without a response, such as a failed connection,
                // stores only the exception message. Both use the "(1)" prefix, while any other
                // exception, such as a JSON parse error, uses "(2)".
                if (e.Response != null)
                {
                    using (var stream = e.Response.GetResponseStream())
                    using (var reader = new StreamReader(stream))
                    {
                        m_stringErrorMessage = "HttpWebResponse(1): " + reader.ReadToEnd();
                    }
                }
                else
                {
                    m_stringErrorMessage = "HttpWebResponse(1): " + e.Message;
                }
            }
            catch (Exception e)
            {
                m_stringErrorMessage = "HttpWebResponse(2): " + e.Message;
            }

            return l_bReturnCode;
        }

        /// <summary>
        /// The certificate branch always goes through the V1 helper.
        /// </summary>
        private static bool GetAccessTokenForResourceUsingCertificate(string stringResourceId_in)
        {
            bool l_bReturnCode = false;

            Log("GetAccessTokenForResourceUsingCertificate enter.");

            l_bReturnCode = GetAccessTokenForResourceUsingCertificateV1(stringResourceId_in);

            return l_bReturnCode;
        }

        /// <summary>
        /// The constructor taking only a StoreLocation opens the LocalMachine personal ("My")
        /// store. The method returns 0 for a usable match, -1 when the match has no private key, -2
        /// if the chosen entry is null, and -3 when no certificate matched.
        /// </summary>
        private static int GetCertificateFromLocalStore()
        {
            int l_intReturnCode = 0;

            // new to 2.1
            X509Store l_x509Store = new X509Store(StoreLocation.LocalMachine);

            Log("GetCertificateFromLocalStore enter.");

            try
            {
                //Use the certificate with the private key in the Local Machine personal store
                l_x509Store.Open(OpenFlags.ReadOnly);
                X509Certificate2Collection l_X509Certificate2CollectionAll = l_x509Store.Certificates;
                X509Certificate2Collection l_X509Certificate2CollectionCurrent =
                    l_X509Certificate2CollectionAll.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
                X509Certificate2Collection l_X509Certificate2CollectionMatch =
                    l_X509Certificate2CollectionCurrent.Find(X509FindType.FindBySubjectDistinguishedName, m_stringCertificateNameInLocalStore, false);

                if (l_X509Certificate2CollectionMatch.Count != 0)
                {
                    m_X509Certificate2 =
                        (from c in l_X509Certificate2CollectionMatch.OfType<X509Certificate2>() orderby c.NotBefore descending select c).First();

                    if (m_X509Certificate2 != null)
                    {
                        Log("GetCertificateFromLocalStore: Cert: " + m_X509Certificate2.FriendlyName);
                        // A client assertion has to be signed with the certificate's private key,
                        // so a certificate without one cannot be used.
                        if (!m_X509Certificate2.HasPrivateKey)
                        {
                            Log("GetCertificateFromLocalStore ERROR: certificate in the store needs to have the private key.");
                            // m_X509Certificate2 stays set even on this code, so callers go by the
                            // return value rather than the field.
                            l_intReturnCode = -1;
                        }
                    }
                    else
                    {
                        l_intReturnCode = -2;
                    }
                }
                else
                {
                    l_intReturnCode = -3;
                }

            }
            finally
            {
                // The store is closed even if Find throws. That exception then passes on to the
                // catch in GetAccessTokenForResource.
                l_x509Store.Close();
            }

            if (l_intReturnCode != 0)
            {
                Log("GetCertificateFromLocalStore ERROR: could not get certificate from local store.");
            }

            return l_intReturnCode;
        }
        /// <summary>
        /// When the certificate lookup fails, this returns false after only logging, so
        /// m_stringErrorMessage stays as the request method left it.
        /// </summary>
        private static bool GetAccessTokenForResourceUsingCertificateV1(string stringResourceId_in)
        {
            bool l_bReturnCode = false;

            Log("GetAccessTokenForResourceUsingCertificateV1 enter.");

            int l_iretGetCert = GetCertificateFromLocalStore();

            if (l_iretGetCert == 0)
            {
                Task<int> task = Task.Run(() =>
                        GetAADTokenUsingCertificate(stringResourceId_in));

                task.Wait();

                l_bReturnCode = m_AuthenticationResultForAcquireToken != null;

                if (l_bReturnCode)
                {
                    // new in 2.1
                    SetAccessTokenFromAuthenticationResult(stringResourceId_in);
                }
            }
            
            return l_bReturnCode;
        }

        /// <summary>
        /// This uses the same retry loop as the user/password helper. When no token was obtained,
        /// the final assignment sets m_stringErrorMessage to the cancel line alone rather than
        /// appending to it.
        /// </summary>
        private static async Task<int> GetAADTokenUsingCertificate(string stringResourceId_in)
        {
            int l_intReturnCode = 0;
            int retryCount = 0;
            bool retry = false;

            Log("GetAADTokenUsingCertificate enter.");

            m_ClientAssertionCertificate = new ClientAssertionCertificate(m_stringAzureApplicationId, m_X509Certificate2);

            do
            {
                retry = false;
                try
                {
                    m_AuthenticationResultForAcquireToken =
                        await m_AuthenticationContext.AcquireTokenAsync(stringResourceId_in, m_ClientAssertionCertificate);
                }
                catch (AdalException ae)
                {
                    // An AdalException with any other code ends the loop without setting retry,
                    // and the null-result check below then records -2.
                    if (ae.ErrorCode == "temporarily_unavailable")
                    {
                        retry = true;
                        retryCount++;
                        Thread.Sleep(3000);
                    }
                }
                catch (Exception ex)
                {
                    m_stringErrorMessage = String.Format("GetAADTokenUsingCertificate: An error occurred while acquiring a token\nTime: {0}\nError: {1}\nRetry: {2}\n",
                        System.DateTime.Now.ToString(),
                        ex.ToString(),
                        retry.ToString());
                    l_intReturnCode = -1;
                }

            }
            while ((retry == true) && (retryCount < 3));

            if (m_AuthenticationResultForAcquireToken == null)
            {
                m_stringErrorMessage = "GetAADTokenUsingCertificate: Canceling attempt to contact service.\n";
                l_intReturnCode = -2;
            }

            return l_intReturnCode;
        }

        /// <summary>
        /// An ADAL token obtained with the certificate is passed on as the client_assertion for the
        /// v2.0 form post in GetAccessTokenForResourceUsingCertificateV2_1.
        /// </summary>
        private static bool GetAccessTokenForResourceUsingCertificateV2(string stringResourceId_in)
        {
            bool l_bReturnCode = false;

            Log("GetAccessTokenForResourceUsingCertificateV2 enter.");

            int l_iretGetCert = GetCertificateFromLocalStore();

            if (l_iretGetCert == 0)
            {
                Task<int> task = Task.Run(() =>
                        GetAADTokenUsingCertificate(stringResourceId_in));

                task.Wait();

                l_bReturnCode = m_AuthenticationResultForAcquireToken != null;

                if (l_bReturnCode)
                {
                    String l_stringAccessToken = m_AuthenticationResultForAcquireToken.AccessToken;
                    // Clearing the shared result keeps this intermediate token from being read
                    // later as a final result by a null check or by
                    // SetAccessTokenFromAuthenticationResult.
                    m_AuthenticationResultForAcquireToken = null;

                    l_bReturnCode = GetAccessTokenForResourceUsingCertificateV2_1(stringResourceId_in, l_stringAccessToken);
                }
            }

            return l_bReturnCode;
        }

        // Get access token using certificate, for V2 endpoint and flow, application permissions, no user consent
        // required but requiring admin consent.
        private static bool GetAccessTokenForResourceUsingCertificateV2_1(string stringResourceId_in, string stringAccessToken_in)
        {
            bool l_bReturnCode = false;

            Log("GetAccessTokenForResourceUsingCertificateV2_1 enter.");

            // The format holds four values: the application id, the encoded resource, the encoded
            // assertion type, and the assertion token, which is inserted as is.
            string l_stringBodyFormat = @"grant_type=client_credentials&client_id={0}&resource={1}&client_assertion_type={2}&client_assertion={3}";

            String l_stringUrlContactService;

            l_stringUrlContactService = GetAzureAuthority();
            l_stringUrlContactService += m_stringOAuth2TokenSuffix;

            String l_stringUrlEncodedResourceId;

            l_stringUrlEncodedResourceId = HttpUtility.UrlEncode(stringResourceId_in);

            String l_stringUrlEncodedClientAssertionType;

            l_stringUrlEncodedClientAssertionType = HttpUtility.UrlEncode(m_stringClient_Assertion_TypeCertificate);

            // The assertion token is placed in the body without URL encoding, while the resource
            // and assertion type are encoded.
            String l_stringBodyRequest = String.Format(l_stringBodyFormat, m_stringAzureApplicationId, l_stringUrlEncodedResourceId, l_stringUrlEncodedClientAssertionType, stringAccessToken_in);

            string l_stringReturnedData = String.Empty;

            var l_HttpWebRequest = (HttpWebRequest)WebRequest.Create(l_stringUrlContactService);
            l_HttpWebRequest.Method = "POST";

            Byte[] l_RequestBytes = System.Text.Encoding.ASCII.GetBytes(l_stringBodyRequest);

            l_HttpWebRequest.ContentType = @"application/x-www-form-urlencoded";
            l_HttpWebRequest.ContentLength = l_RequestBytes.Length;

            Stream l_RequestStream = l_HttpWebRequest.GetRequestStream();

            l_RequestStream.Write(l_RequestBytes, 0, l_RequestBytes.Length);
            l_RequestStream.Close();

            try
            {

                // Get the current response from the AAD sign-in service
                HttpWebResponse l_HttpWebResponse = (HttpWebResponse)l_HttpWebRequest.GetResponse();

                using (StreamReader streamReader = new StreamReader(l_HttpWebResponse.GetResponseStream()))
                {
                    l_stringReturnedData = streamReader.ReadToEnd();

                    MemoryStream l_MemoryStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(l_stringReturnedData));

                    DataContractJsonSerializer l_DataContractJsonSerializer = new DataContractJsonSerializer(typeof(AccessTokenForWebApp));

                    m_AccessTokenForWebApp = (AccessTokenForWebApp)l_DataContractJsonSerializer.ReadObject(l_MemoryStream);

                    // The token reaches the cache only if the reply parsed into a non-null object.
                    l_bReturnCode = SetAccessTokenFromAccessTokenForWebApp(stringResourceId_in);

                }

                l_HttpWebResponse.Close();
                l_HttpWebResponse.Dispose();

            }
            catch (WebException e)
            {
                if (e.Response != null)
                {
                    using (var stream = e.Response.GetResponseStream())
                    using (var reader = new StreamReader(stream))
                    {
                        m_stringErrorMessage = "HttpWebResponse(1): " + reader.ReadToEnd();
                    }
                }
                else
                {
                    m_stringErrorMessage = "HttpWebResponse(1): " + e.Message;
                }
            }
            catch (Exception e)
            {
                m_stringErrorMessage = "HttpWebResponse(2): " + e.Message;
            }


            return l_bReturnCode;
        }

        /// <summary>
        /// The application-secret branch always goes through the V1 secret-key helper.
        /// </summary>
        private static bool GetAccessTokenForResourceUsingApplicationSecret(string stringResourceId_in)
        {
            bool l_bReturnCode = false;

            Log("GetAccessTokenForResourceUsingApplicationSecret enter.");

            l_bReturnCode = GetAccessTokenForResourceUsingSecretKeyV1(stringResourceId_in);

            return l_bReturnCode;
        }
        // Get access token using secret key using V1 end point and flow.
        private static bool GetAccessTokenForResourceUsingSecretKeyV1(string stringResourceId_in)
        {
            bool l_bReturnCode = false;

            Log("GetAccessTokenForResourceUsingSecretKeyV1 enter.");

            // Only an AggregateException from Wait is caught here. Anything else passes on to the
            // catch in GetAccessTokenForResource.
            try
            {
                Task<int> task = Task.Run(() =>
                        GetAADTokenUsingSecretKey(stringResourceId_in));

                task.Wait();
             }
            catch (AggregateException ex)
            {
                m_stringErrorMessage = String.Format("GetAccessTokenForResourceUsingSecretKeyV1: An error occurred while acquiring a token\nTime: {0}\nError: {1}",
                    System.DateTime.Now.ToString(),
                    ex.ToString());
            }

            // Success depends only on the shared result, so an error message written during the
            // attempt does not change the outcome once a token exists.
            l_bReturnCode = m_AuthenticationResultForAcquireToken != null;

            if (l_bReturnCode)
            {
                SetAccessTokenFromAuthenticationResult(stringResourceId_in);
            }

            return l_bReturnCode;
        }

        // Get access token using secret key using V1 end point and flow.
        private static async Task<int> GetAADTokenUsingSecretKey(string stringResourceId_in)
        {
            int l_intReturnCode = 0;
            int retryCount = 0;
            bool retry = false;

            Log("GetAADTokenUsingSecretKey enter.");

            // The credential pairs the application id with the stored secret for the ADAL
            // client-credentials call.
            m_ClientCredential = new ClientCredential(m_stringAzureApplicationId, m_AzureApplicationSecret);
            
            do
            {
                // This sets the process-wide ServicePointManager protocol to TLS 1.2 on every
                // attempt. It therefore applies to all later HttpWebRequest connections in the
                // application, including the direct form posts in this class.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                retry = false;
                try
                {
                    m_AuthenticationResultForAcquireToken =
                        await m_AuthenticationContext.AcquireTokenAsync(stringResourceId_in, m_ClientCredential);
                }
                catch (AdalException ae)
                {
                    // Only this code is logged and retried. Any other AdalException ends the loop
                    // silently, and the null-result check then records -2.
                    if (ae.ErrorCode == "temporarily_unavailable")
                    {
                        Log(String.Format("GetAADTokenUsingSecretKey {0}: {1}", ae.ErrorCode, ae.Message));
                        retry = true;
                        retryCount++;
                        Thread.Sleep(3000);
                    }
                }
                catch (Exception ex)
                {
                    m_stringErrorMessage = String.Format("GetAADTokenUsingSecretKey: An error occurred while acquiring a token\nTime: {0}\nError: {1}\nRetry: {2}\n",
                        System.DateTime.Now.ToString(),
                        ex.ToString(),
                        retry.ToString());
                    l_intReturnCode = -1;
                }

            }
            while ((retry == true) && (retryCount < 3));

            // The cancel text is written only when no earlier message exists. For example, a
            // generic exception keeps its -1 text, while a silent non-transient ADAL failure gets
            // this line and -2.
            if ((m_AuthenticationResultForAcquireToken == null) && (m_stringErrorMessage == null))
            {
                m_stringErrorMessage = "GetAADTokenUsingSecretKey: Canceling attempt to contact service.\n";
                l_intReturnCode = -2;
            }
            return l_intReturnCode;
        }

        // Get access token using secret key using V2 end point and flow. Delegated, no admin consent required. It requires user consent.
        private static bool GetAccessTokenForResourceUsingSecretKeyV2(string stringResourceId_in)
        {
            bool l_bReturnCode = false;

            Log("GetAccessTokenForResourceUsingSecretKeyV2 enter.");

            string l_stringBodyFormat = @"grant_type=client_credentials&client_id={0}&resource={1}&client_secret={2}";

            String l_stringUrlContactService;

            l_stringUrlContactService = GetAzureAuthority();
            l_stringUrlContactService += m_stringOAuth2TokenSuffix;

            String l_stringUrlEncodedResourceId;

            l_stringUrlEncodedResourceId = HttpUtility.UrlEncode(stringResourceId_in);

            String l_stringUrlEncodedClientSecret;

            // Secrets can contain form metacharacters; "a+b" becomes "a%2bb", whereas an unencoded
            // '+' would be decoded by the service as a space.
            l_stringUrlEncodedClientSecret = HttpUtility.UrlEncode(m_AzureApplicationSecret);

            String l_stringBodyRequest = String.Format(l_stringBodyFormat, m_stringAzureApplicationId, l_stringUrlEncodedResourceId, l_stringUrlEncodedClientSecret);

            string l_stringReturnedData = String.Empty;

            var l_HttpWebRequest = (HttpWebRequest)WebRequest.Create(l_stringUrlContactService);
            l_HttpWebRequest.Method = "POST";

            Byte[] l_RequestBytes = System.Text.Encoding.ASCII.GetBytes(l_stringBodyRequest);

            l_HttpWebRequest.ContentType = @"application/x-www-form-urlencoded";
            l_HttpWebRequest.ContentLength = l_RequestBytes.Length;

            Stream l_RequestStream = l_HttpWebRequest.GetRequestStream();

            l_RequestStream.Write(l_RequestBytes, 0, l_RequestBytes.Length);
            l_RequestStream.Close();

            try
            {

                // Get the current response from the AAD sign-in service
                HttpWebResponse l_HttpWebResponse = (HttpWebResponse)l_HttpWebRequest.GetResponse();

                using (StreamReader streamReader = new StreamReader(l_HttpWebResponse.GetResponseStream()))
                {
                    l_stringReturnedData = streamReader.ReadToEnd();

                    MemoryStream l_MemoryStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(l_stringReturnedData));

                    DataContractJsonSerializer l_DataContractJsonSerializer = new DataContractJsonSerializer(typeof(AccessTokenForWebApp));

                    m_AccessTokenForWebApp = (AccessTokenForWebApp)l_DataContractJsonSerializer.ReadObject(l_MemoryStream);

                    l_bReturnCode = SetAccessTokenFromAccessTokenForWebApp(stringResourceId_in);

                }

                l_HttpWebResponse.Close();
                l_HttpWebResponse.Dispose();

            }
            catch (WebException e)
            {
                if (e.Response != null)
                {
                    using (var stream = e.Response.GetResponseStream())
                    using (var reader = new StreamReader(stream))
                    {
                        m_stringErrorMessage = "HttpWebResponse(1): " + reader.ReadToEnd();
                    }
                }
                else
                {
                    m_stringErrorMessage = "HttpWebResponse(1): " + e.Message;
                }
            }
            catch (Exception e)
            {
                m_stringErrorMessage = "HttpWebResponse(2): " + e.Message;
            }

            return l_bReturnCode;
        }

        /// <summary>
        /// This copies the ADAL token into the cache and resets the shared result to null, so the
        /// next attempt's null check cannot see this token. A null result stores an error message
        /// and returns false.
        /// </summary>
        private static bool SetAccessTokenFromAuthenticationResult(string stringResourceId_in)
        {
            bool l_bReturnCode = true;

            if (m_AuthenticationResultForAcquireToken != null)
            {
                Log(String.Format("SetAccessTokenFromAuthenticationResult for {0}.", stringResourceId_in));
                l_bReturnCode = AzureAuthentication.SetAccessToken(stringResourceId_in, m_AuthenticationResultForAcquireToken.AccessToken);
                m_AuthenticationResultForAcquireToken = null;
            }
            else
            {
                m_stringErrorMessage = String.Format("SetAccessTokenFromAuthenticationResult: ERROR: AuthenticationResult is null");
                l_bReturnCode = false;
            }

            return l_bReturnCode;
        }

        /// <summary>
        /// Unlike the ADAL path, this does not reset m_AccessTokenForWebApp after caching its
        /// access_token.
        /// </summary>
        private static bool SetAccessTokenFromAccessTokenForWebApp(string stringResourceId_in)
        {
            bool l_bReturnCode = true;

            Log("SetAccessTokenFromAccessTokenForWebApp enter.");

            if (m_AccessTokenForWebApp != null)
            {
                l_bReturnCode = AzureAuthentication.SetAccessToken(stringResourceId_in, m_AccessTokenForWebApp.access_token);
            }
            else
            {
                m_stringErrorMessage = String.Format("SetAccessTokenFromAccessTokenForWebApp: ERROR: AccessTokenForWebApp is null");
                l_bReturnCode = false;
            }

            return l_bReturnCode;
        }
        #endregion

        /// <summary>
        /// Every trace message in this class passes through this one method, so changing where
        /// traces go means changing only its body.
        /// </summary>
        public static void Log(string stringLogData_in)
        {
        }

    }
}
