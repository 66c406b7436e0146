using ExcelDna.Integration;
using SeoTools.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SeoTools.Connectors
{
	public class ConnectorReloadEventArgs : EventArgs
	{
		private readonly string connectorId;

		internal string ConnectorId
		{
			get
			{
				return this.connectorId;
			}
		}

		internal ConnectorReloadEventArgs(string connectorId)
		{
			this.connectorId = connectorId;
		}
	}

	public class ConnectorManager
	{
		public IDictionary<string, Suite> Suites { get; private set; }
		public IDictionary<string, AbstractConnector> Connectors { get; private set; }
		public Storages.WizardConnectorStorage WizardConnectors { get; private set; }
		public Storages.FolderConnectorStorage PathConnectors { get; private set; }

		public static Lazy<ConnectorManager> Instance = new Lazy<ConnectorManager>(() => new ConnectorManager());

		public event EventHandler Changed;

		private ConnectorManager()
		{
			Init();
		}

		private void WizardConnectors_Changed(object sender, EventArgs e)
		{
			LoadConnectors();
		}

		public void Init()
		{
			try
			{
				SeoToolsUtils.SetStatusBar("Loading connectors...");

				//System
				var path = XmlUtils
					.GetElements(SeoToolsSettings.Instance.Connectors, "FolderPath")
					.Select(x => GetFullPath(x.Value));

				// The filter reads WizardConnectors.Directory, but LINQ defers it until ToArray
				// below, after WizardConnectors is assigned. Enumerating the paths any earlier
				// would read the storage before it exists.
				path = FilterOutDirectory(path);

				//User Config - 9.0 Forward
				WizardConnectors = new Storages.WizardConnectorStorage(GetFullPath(SeoToolsSettings.Instance.ConnectorWizardPath));
				WizardConnectors.Changed += WizardConnectors_Changed;

				//User - Local User Config
				PathConnectors = new Storages.FolderConnectorStorage(path.ToArray());

				// Both storages must load before LoadConnectors merges their suites.
				WizardConnectors.Load();
				PathConnectors.Load();

				LoadConnectors();
			}
			finally
			{
				SeoToolsUtils.ClearStatusBar();
			}
		}

		public List<AbstractConnector> GetInitializedSpiderConnectors()
		{
			var ret = this.Connectors.Values.Where(x => x.AvailableInSpider).ToList();
			ret.ForEach(connector => connector.Suite.Init());
			return ret;
		}

		/// <summary>
		/// Returns null for an unknown identifier. Otherwise the owning suite is initialised on
		/// every call.
		/// </summary>
		public AbstractConnector GetInitializedConnector(string identifier)
		{
			if (!this.Connectors.ContainsKey(identifier))
				return null;
			var ret = this.Connectors[identifier];
			ret.Suite.Init();
			return ret;
		}

		public Suite GetInitializedSuite(string identifier)
		{
			if (!this.Suites.ContainsKey(identifier))
				return null;
			var ret = this.Suites[identifier];
			ret.Init();
			return ret;
		}

		private string GetFullPath(string path)
		{
			return path.Replace("{path}", SeoToolsFunctions.Path.FullName);
		}

		private void LoadConnectors()
		{
			// When the same suite identifier is in both storages, the one with the highest
			// priority is kept, so the wizard copy (2) replaces the folder copy (0).
			this.Suites = (from suite in WizardConnectors.Suites.Select(x => new { Suite = x, Priority = 2 })
						   .Union(this.PathConnectors.Suites.Select(x => new { Suite = x, Priority = 0 }))
						   where suite != null
						   group suite by suite.Suite.Identifier into g
						   select g.First(x => x.Priority == g.Max(d => d.Priority)).Suite).ToDictionary(x => x.Identifier);

			// ToDictionary throws if two kept suites share a connector FullIdentifier.
			this.Connectors = this.Suites.Values
				.SelectMany(x => x.Connectors.Values)
				.ToDictionary(x => x.FullIdentifier);

			// Raised only after Suites and Connectors have both been replaced.
			Changed?.Invoke(this, new EventArgs());
		}

		private IEnumerable<string> FilterOutDirectory(IEnumerable<string> paths)
		{
			return from path in paths
				   where NormalizePath(path) != NormalizePath(WizardConnectors.Directory)
				   select path;
		}

		internal static string NormalizePath(string path)
		{
			// Trimming the trailing backslash makes "C:\a\" and "C:\a" compare equal.
			return Path.GetFullPath(path).TrimEnd(new char[] { '\\' });
		}
	}
}
