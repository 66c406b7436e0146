using System;
using System.Xml.Linq;
using SeoTools.Plugins;
using SeoTools.Utils;

namespace SeoTools.Connectors
{
    public static class ConnectorFactory
    {
        /// <summary>
        /// Every failure, including an unrecognised element name, is logged and yields null, so
        /// callers must check for null.
        /// </summary>
        public static AbstractConnector Build(XElement xElement, Suite suite)
        {
            try
            {
                string name = xElement.Name.ToString();
                if (name == Module1.adg<string>(2125087543u))
                    return new RestConnector(xElement, suite);
                if (name == Module1.adg<string>(1927832627u))
                    return new FunctionConnector(xElement, suite);
                if (name == Module1.adc<string>(2004565530u))
                    return new SqlConnector(xElement, suite);
                if (name == Module1.adg<string>(2470283646u))
                    return BuildAssemblyConnector(xElement, suite);
                throw new ArgumentException(Module1.adf<string>(2284399436u) + name + Module1.ade<string>(2871816747u));
            }
            catch (Exception ex)
            {
                // The attribute is read with a default so logging cannot itself throw inside the
                // handler.
                SeoToolsUtils.dzz(Module1.adc<string>(464162862u), Module1.adg<string>(2031132958u) + XmlUtils.AttributeValueOrDefault<string>(xElement, Module1.adh<string>(1879084023u), Module1.ade<string>(3176773319u), (string) null) + Module1.adc<string>(1043433077u), ex, (SeoTools.Utils.Config.Repository) null, false);
            }
            return (AbstractConnector) null;
        }

        /// <summary>
        /// Exceptions propagate from here. The found type needs a public (XElement, Suite)
        /// constructor, or CreateInstance throws.
        /// </summary>
        public static AbstractConnector BuildAssemblyConnector(XElement xElement, Suite suite)
        {
            string str = XmlUtils.AttributeValueOrThrow<string>(xElement, Module1.adc<string>(4224161740u), false);
            Type type = Type.GetType(str);
            if (type == null)
                throw new Exception(Module1.adg<string>(1636623126u) + str + Module1.adf<string>(3488432304u));
            return (AbstractConnector) System.Activator.CreateInstance(type, (object) xElement, (object) suite);
        }
    }
}
