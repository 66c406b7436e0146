using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SeoTools.Connectors.Storages
{
	public class WizardConnectorStorage
	{
		private List<Suite> suites;
		public string Directory { get; }
		public IEnumerable<Suite> Suites => suites;

		private EventHandler changed;

		public event EventHandler Changed
		{
			add
			{
				EventHandler oldHandler;
				EventHandler assumed;

				// Lock-free subscribe: retry until no other thread swapped the delegate in
				// between, so concurrent adds or removes never drop a handler.
				oldHandler = changed;
				do
				{
					assumed = oldHandler;
					EventHandler newHandler = (EventHandler)Delegate.Combine(assumed, value);
					oldHandler = System.Threading.Interlocked.CompareExchange(ref changed, newHandler, assumed);
				} while (oldHandler != assumed);
			}
			remove
			{
				EventHandler oldHandler;
				EventHandler assumed;
				oldHandler = changed;
				do
				{
					assumed = oldHandler;
					EventHandler newHandler = (EventHandler)Delegate.Remove(assumed, value);
					oldHandler = System.Threading.Interlocked.CompareExchange(ref changed, newHandler, assumed);
				} while (oldHandler != assumed);
			} 
		}

		public WizardConnectorStorage(string directory)
		{
			Directory = directory ?? throw new ArgumentNullException("directory");
		}

		public void Load()
		{
			EnsureDirectoryExits();

			var shouldHideErrors = SeoToolsFunctions.HideConnectorVersionWarnings;

			var resultSuites = new List<Suite>();

			var files = System.IO.Directory.GetFiles(Directory, "*.suite");
			for (int i = 0; i < files.Length; i++)
			{
				var file = files[i];
				Suite suite;

				try
				{
					suite = Suite.Build(XElement.Load(file), shouldHideErrors);
				}
				catch (Exception ex)
				{
					SeoToolsUtils.HandleError(
						"Read Suite",
						file,
						ex,
						"Can't process the Suite file",
						true);

					// A file that fails to parse gets no hash and is left out of the list.
					continue;
				}

				suite.GitFileHash = GetGitHash(file);
				resultSuites.Add(suite);
			}

			suites = resultSuites;
		}

		public Suite Update(string suiteId, byte[] suiteData)
		{
			Suite suite;

			var filename = Path.Combine(Directory, suiteId + ".suite");
			// The file is written before parsing, so a payload that fails to build stays on disk
			// while the in-memory list is unchanged.
			File.WriteAllBytes(filename, suiteData);

			var suiteStr = File.ReadAllText(filename);
			suite = Suite.Build(XElement.Parse(suiteStr), false);
			suite.GitFileHash = GetGitHash(filename);

			// Matching uses the identifier read from the file rather than suiteId, so the replaced
			// entry is the one the content names.
			var existing = Suites.FirstOrDefault(s => s.Identifier == suite.Identifier);
			if (existing != null)
				suites.Remove(existing);
			suites.Add(suite);
			changed?.Invoke(this, new EventArgs());

			return suite;
		}

		public void Remove(string suiteId)
		{
			var filename = Path.Combine(Directory, suiteId + ".suite");

			var suite = Suites.FirstOrDefault(s => s.Identifier == suiteId);
			File.Delete(filename);
			suites.Remove(suite);
			changed?.Invoke(this, new EventArgs());
		}

		private void EnsureDirectoryExits()
		{
			if (!System.IO.Directory.Exists(Directory))
				System.IO.Directory.CreateDirectory(Directory);
		}

		// Git hash calculation for a file
		private string GetGitHash(string path)
		{
			var bytes = File.ReadAllBytes(path);
			var size = bytes.Length;
			var offset = 1;

			// Find line-endings so they don't bork up the hash
			while (offset < bytes.Length)
			{
				// If the previous was CR, and we're LF, we aren't hashing the CR
				if (bytes[offset - 1] == 13 && bytes[offset] == 10)
				{
					Buffer.BlockCopy(bytes, offset, bytes, offset - 1, size - offset);
					size--;
				}
				else
				{
					offset++;
				}
			}

			// append the blob
			var headerString = string.Format("blob {0}\0", size);
			var bitsToHash = Encoding.ASCII.GetBytes(headerString);
			var headerLength = bitsToHash.Length;
			Array.Resize(ref bitsToHash, headerLength + size);

			Buffer.BlockCopy(bytes, 0, bitsToHash, headerLength, size);

			// Git Hashes
			using (var algorithm = new SHA1Managed())
			{
				var hashed = algorithm.ComputeHash(bitsToHash);
				var output = new StringBuilder(2 * hashed.Length);
				for (int i = 0; i < hashed.Length; i++)
				{
					output.AppendFormat("{0:x2}", hashed[i]);
				}
				return output.ToString();
			}
		}
	}
}
