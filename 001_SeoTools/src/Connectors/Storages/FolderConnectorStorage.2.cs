using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;

namespace SeoTools.Connectors.Storages
{
	public class FolderConnectorStorage
	{
		private readonly IEnumerable<string> folders;

		public IEnumerable<Suite> Suites { get; private set; }

		public FolderConnectorStorage(IEnumerable<string> folders)
		{
			this.folders = folders ?? throw new ArgumentNullException(nameof(folders));
		}

		public void Load()
		{
			var shouldHideErrors = SeoToolsFunctions.HideConnectorVersionWarnings;

			var suites = new List<Suite>();
			foreach (var folder in folders)
			{
				suites.AddRange(LoadSuitesFromFolder(folder, shouldHideErrors));
			}

			// Suites is replaced only after every folder has loaded, so readers never see a
			// partial list.
			Suites = suites;
		}

		private IEnumerable<Suite> LoadSuitesFromFolder(string folderName, bool shouldHideErrors)
		{
			// A missing folder yields no suites instead of an error.
			if (!Directory.Exists(folderName))
			{
				return Enumerable.Empty<Suite>();
			}

			var suites = new List<Suite>();

			var files = Directory.GetFiles(folderName, "*.suite");
			for (int i = 0; i < files.Length; i++)
			{
				var file = files[i];
				try
				{
					var suite = Suite.Build(XElement.Load(file), shouldHideErrors);
					suites.Add(suite);
				}
				catch (Exception ex)
				{
					// A file that fails to parse is reported and skipped, and the remaining files
					// still load.
					SeoToolsUtils.HandleError(
						"Read Suite",
						file,
						ex,
						"Can't process the Suite file",
						true);
				}
			}

			return suites;
		}
	}
}
