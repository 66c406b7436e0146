using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SeoTools.UI.TaskPaneWizard;

namespace SeoTools.Connectors {
  public class FunctionConnectorManager {
    private static readonly Lazy<FunctionConnectorManager> lazy 
      = new Lazy<FunctionConnectorManager>(() => new FunctionConnectorManager());
    private readonly object _mutex = new object();
    private readonly Dictionary<string, Suite> _suites = new Dictionary<string, Suite>();

    public static FunctionConnectorManager Instance => lazy.Value;

    private FunctionConnectorManager() {}

    /// <summary>
    /// The lock makes the check and the insert one step, so concurrent callers get the same Suite.
    /// Each new function parses its own copy of the same text.
    /// </summary>
    public Suite Get(string function) {
      lock (_mutex) {
        if (!_suites.ContainsKey(function)) {
          _suites[function] = Suite.Build(XElement.Parse(LocalizedStrings.LocalizedText));
        }

        return _suites[function];
      }
    }

    /// <summary>
    /// Without an initialized connector the wizard opens by id instead, built as the function name,
    /// the separator, then the name again.
    /// </summary>
    public void Show(string function) {
      string instanceId = function + LocalizedStrings.InstanceIdSeparator + function;
      AbstractConnector xConnector = Get(function).GetInitializedConnector(function);
      if (xConnector != null) {
        TaskPaneWizardManager.Instance.ShowConnector(xConnector);
      } else {
        TaskPaneWizardManager.Instance.ShowConnector(instanceId);
      }
    }

  }
}
