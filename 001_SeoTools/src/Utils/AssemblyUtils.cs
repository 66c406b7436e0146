/*
 * Registers a one-shot AssemblyResolve handler that redirects a failed load of one short-named
 * assembly to a fixed version, public key token and invariant culture.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace SeoTools.Utils {

	public static class AssemblyUtils
	{
		public static void RedirectAssembly(string shortName, Version targetVersion, string publicKeyToken)
		{
			ResolveEventHandler handler = null;
			handler = delegate (object sender, ResolveEventArgs args)
			{
				AssemblyName assemblyName = new AssemblyName(args.Name);
				if (assemblyName.Name != shortName)
					return null;
				assemblyName.Version = targetVersion;
				// A throwaway name "x, PublicKeyToken=..." is parsed only to turn the hex token
				// string into bytes.
				assemblyName.SetPublicKeyToken(new AssemblyName("x, PublicKeyToken=" + publicKeyToken).GetPublicKeyToken());
				assemblyName.CultureInfo = CultureInfo.InvariantCulture;

				// The handler unhooks itself before loading, so only the first matching request is
				// redirected.
				AppDomain.CurrentDomain.AssemblyResolve -= handler;
				return Assembly.Load(assemblyName);
			};
			AppDomain.CurrentDomain.AssemblyResolve += handler;
		}
	}}
