/*
 * Keeps one lazily created, process-wide cache of suites keyed by function name, so each
 * function's suite is parsed from the Functions.ImageProperties resource only once. Show resolves
 * the function's connector through that suite and opens it in the wizard panel. When the suite has
 * no such connector, it opens the wizard by identifier instead.
 */
using System;
using System.Collections.Generic;
using SeoTools.Connectors.Resources;
using System.Xml.Linq;
using SeoTools.UI.TaskPaneWizard;

namespace SeoTools.Connectors
{
   public class FunctionConnectorManager
   {
      private static readonly Lazy<FunctionConnectorManager> _instance = new Lazy<FunctionConnectorManager>(() => new FunctionConnectorManager());
      private readonly object _lockObj = new object();
      private readonly Dictionary<string, Suite> _cache = new Dictionary<string, Suite>();

      private FunctionConnectorManager()
      {
      }

      public static FunctionConnectorManager Instance => _instance.Value;

      public Suite Get(string function)
      {
         // The lock makes the check and the insert a single step, so concurrent callers for one
         // name share one parsed suite.
         lock (_lockObj)
         {
            if (_cache.ContainsKey(function))
            {
               return _cache[function];
            }
            var suite = Suite.Build(XElement.Parse(Functions.ImageProperties), false);
            // FunctionConnector passes this flag on to usage tracking.
            suite.IsFromDirectory = true;
            return _cache[function] = suite;
         }
      }

      public void Show(string function)
      {
         // The fallback identifier repeats the name, e.g. function "X" gives "X.X", matching the
         // suite-dot-view form used for lookups.
         var identifier = function + "." + function;
         var connector = Get(function).GetInitializedConnector(function);
         if (connector != null)
         {
            TaskPaneWizardManager.Instance.ShowConnector(connector);
         }
         else
         {
            TaskPaneWizardManager.Instance.ShowConnector(identifier);
         }
      }
   }
}
