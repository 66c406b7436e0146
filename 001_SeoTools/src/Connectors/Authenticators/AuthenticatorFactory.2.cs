using System;
using System.Xml.Linq;

namespace SeoTools.Connectors.Authenticators
{
    public abstract class AbstractAuthenticator
    {
        public abstract bool IsAuthenticated();
        public abstract System.Threading.Tasks.Task Login(System.Threading.CancellationTokenSource cancellationTokenSource);
        public abstract void Logout();
        public abstract System.Threading.Tasks.Task AppendToModel(System.Collections.Generic.Dictionary<string, object> model);
    }

    public class AuthenticatorFactory
    {
        /// <summary>
        /// Maps the element name to an authenticator and returns it. An unknown name or a failing
        /// constructor is reported through HandleException and yields null, so callers must check
        /// the result.
        /// </summary>
        public static AbstractAuthenticator Build(XElement xElement, Suite suite)
        {
            AbstractAuthenticator abstractAuthenticator = null;
            var authType = xElement.Name.ToString();
            try
            {
                // The XML element name must equal the class name exactly, so renaming one of these
                // classes changes which configuration it accepts.
                if (authType == $"{nameof(SeoToolsAuthenticator)}")
                {
                    abstractAuthenticator = new SeoToolsAuthenticator(xElement, suite);
                }
                else if (authType == $"{nameof(GoogleOAuth2Authenticator)}")
                {
                    abstractAuthenticator = new GoogleOAuth2Authenticator(xElement, suite);
                }
                else if (authType == $"{nameof(DefaultOAuthAuthenticator)}")
                {
                    abstractAuthenticator = new DefaultOAuthAuthenticator(xElement, suite);
                }

                if (abstractAuthenticator == null)
                {
                    throw new ArgumentException($"Authenticator {authType} not found");
                }

                return abstractAuthenticator;
            }
            catch (Exception ex)
            {
                SeoToolsUtils.HandleException(nameof(AuthenticatorFactory), $"Error configuring authenticator: {authType}", ex, null, false);
            }

            return null;
        }
    }
}
