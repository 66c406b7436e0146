using System;
using System.Reflection;

namespace SeoTools.Utils
{
  /// <summary>
  /// Makes a request for one assembly name resolve to a chosen version and public key token.
  /// </summary>
  public static class AssemblyUtils
  {
    // trick to load and consume strong named assembly with another strong name
    // http://stackoverflow.com/questions/1002888/binding-redirect-in-c-sharp
    public static void RedirectAssembly(string shortName, Version targetVersion, String publicKeyToken)
    {
      ResolveEventHandler handler = null;
      handler = delegate (object sender, ResolveEventArgs args)
      {
        // Use latest strong name & version when trying to load SDK assemblies
        var requestedAssembly = new AssemblyName(args.Name);
        if (requestedAssembly.Name != shortName)
          return null;

        requestedAssembly.Version = targetVersion;
        // A throwaway name is parsed only to turn the hex token string into token bytes.
        requestedAssembly.SetPublicKeyToken(new AssemblyName("x, PublicKeyToken=" + publicKeyToken).GetPublicKeyToken());
        requestedAssembly.CultureInfo = System.Globalization.CultureInfo.InvariantCulture;

        // Unsubscribing before Load stops a failed load of this name from re-entering the handler,
        // so each call redirects at most one request.
        AppDomain.CurrentDomain.AssemblyResolve -= handler;
        return Assembly.Load(requestedAssembly);
      };
      AppDomain.CurrentDomain.AssemblyResolve += handler;
    }
  }
}
