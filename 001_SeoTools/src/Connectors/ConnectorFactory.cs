/*
 * Turns one connector element of an XML definition into a connector object, choosing the class by
 * the element's tag name. Unknown tags and any failure inside a connector's constructor are
 * reported through the error helper and give null instead of an exception, so callers must check
 * for null.
 */
using System;
using System.Xml.Linq;
using SeoTools.Connectors;
using SeoTools.Utils;

namespace SeoTools.Connectors
{
   public static class ConnectorFactory
   {
      public static AbstractConnector Build(XElement xElement, Suite suite)
      {
         var type = xElement.Name.ToString();

         try
         {
            switch (type)
            {
               case "RestConnector":
                  return new RestConnector(xElement, suite);

               case "SqlConnector":
                  return new SqlConnector(xElement, suite);

               case "FunctionConnector":
                  return new FunctionConnector(xElement, suite);

               default:
                  throw new ArgumentException("Invalid connector '" + type + "'.");
            }
         }
         catch (Exception e)
         {
            // The Id attribute, or "?" when it is absent, names the definition that failed.
            SeoToolsUtils.Error("ConnectorFactory", "Failed to load connector '" + xElement.AttributeValueOrDefault("Id", "?") + "'.", e);
         }
         return null;
      }
   }
}
