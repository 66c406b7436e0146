/*
 * Builds an authenticator from a configuration element, picking the concrete class by the
 * element's tag name and passing the element and suite to its constructor.
 */
using System;
using System.Xml.Linq;

namespace SeoTools.Connectors.Authenticators {
  public class AuthenticatorFactory {
    public static AbstractAuthenticator Build(XElement xElement, Suite suite) {
      var xType = xElement.Name.ToString();
      try {
        switch (xType) {
          case "SeoToolsAuthenticator":
            return new SeoToolsAuthenticator(xElement, suite);
          case "GoogleOAuth2Authenticator":
            return new GoogleOAuth2Authenticator(xElement, suite);
          case "DefaultOAuthAuthenticator":
            return new DefaultOAuthAuthenticator(xElement, suite);
          default:
            throw new ArgumentException("Invalid authenticator '" + xType + "'.");
        }
      }
      catch (Exception e) {
        // An unknown tag or an exception from a constructor is reported without rethrowing, and
        // the method then returns null, so callers must check for null.
        SeoToolsUtils.Error($"{nameof(AuthenticatorFactory)}", $"Failed to load authenticator '{xType}'.", e, null, false);
      }

      return null;
    }
  }
}
