/*
 * Keeps the suites installed through the connector directory as XML files in one folder. Load must
 * run first: it creates the folder if needed, then builds each suite and stamps it with a
 * git-style hash of its file. Update and Remove then write or delete one file, keep the in-memory
 * list in step and raise Changed so listeners can refresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace SeoTools.Connectors.Storages
{
    public class WizardConnectorStorage
    {
        /// <summary>
        /// Null until Load runs, so Update, Remove and Suites depend on Load having run first.
        /// </summary>
        private List<Suite> _suites;

        public WizardConnectorStorage(string directory)
        {
            Directory = directory ?? throw new ArgumentNullException(nameof(directory));
        }

        public void Load()
        {
            EnsureDirectoryExists();

            // Check config if we need to hide warnings
            bool hideWarnings = SeoToolsSettings.Instance.HideConnectorVersionWarnings;

            var suites = new List<Suite>();
            var files = System.IO.Directory.GetFiles(Directory, "*.xml");
            foreach (var file in files)
            {
                Suite suite;
                try
                {
                    var element = XElement.Load(file);
                    suite = Suite.Build(element, hideWarnings);
                }
                catch (Exception ex)
                {
                    SeoToolsUtils.Error("Failed to load connector suite", file, ex, "ApiConnectorManager.Load", true);
                    continue;
                }

                // VersionedSuiteStorage later sends this hash to the API to learn which revision
                // is installed.
                suite.GitFileHash = this.CalculateGitFileHash(file);
                suite.IsFromDirectory = true;

                suites.Add(suite);
            }

            _suites = suites;
        }

        public Suite Update(string suiteId, byte[] suiteData)
        {
            var suitePath = GetSuitePath(suiteId);
            // The suite is built from the bytes before they are written, and the hash is read back
            // from disk, so the returned suite and its hash match exactly what is stored on disk.
            string suiteText;
            using (var reader = new StreamReader(new MemoryStream(suiteData)))
            {
                suiteText = reader.ReadToEnd();
            }

            var suite = Suite.Build(XElement.Parse(suiteText), false);
            File.WriteAllBytes(suitePath, suiteData);
            suite.GitFileHash = this.CalculateGitFileHash(suitePath);
            suite.IsFromDirectory = true;

            // Find suite of the same id
            var old = Suites.FirstOrDefault(s => s.Identifier == suite.Identifier);
            // The match uses the Identifier parsed from the XML rather than suiteId; the first
            // existing entry with that identifier is dropped before the new one is added.
            if (old != null)
            {
                _suites.Remove(old);
            }

            _suites.Add(suite);

            // Raise Changed
            Changed?.Invoke(this, EventArgs.Empty);

            return suite;
        }

        /// <summary>
        /// Removes the suite from the storage.
        /// </summary>
        /// <param name="suiteId">Id of the suite.</param>
        public void Remove(string suiteId)
        {
            var path = GetSuitePath(suiteId);
            // File.Delete does not throw when the file is already gone, so removing an unknown id
            // still succeeds and still raises Changed.
            File.Delete(path);

            // Find suite of the same id
            var old = this.Suites.FirstOrDefault(s => s.Identifier == suiteId);
            if (old != null)
            {
                _suites.Remove(old);
            }

            // Raise Changed
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Maps a suite id to the file "&lt;id&gt;.xml" in the folder and rejects any id whose
        /// resolved file would land outside the folder itself. For example "abc" resolves inside
        /// and is accepted, while "..\abc" or "sub\abc" resolves to another folder and throws
        /// ArgumentException. Trailing separators are trimmed and case is ignored before the paths
        /// are compared.
        /// </summary>
        private string GetSuitePath(string suiteId)
        {
            var separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            var baseDirectory = Path.GetFullPath(this.Directory);
            var path = Path.GetFullPath(Path.Combine(baseDirectory, suiteId + ".xml"));
            var parent = Path.GetDirectoryName(path);
            if (parent == null || !string.Equals(parent.TrimEnd(separators), baseDirectory.TrimEnd(separators), StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid suite id.", nameof(suiteId));
            }

            return path;
        }

        private void EnsureDirectoryExists()
        {
            if (!System.IO.Directory.Exists(this.Directory))
            {
                System.IO.Directory.CreateDirectory(this.Directory);
            }
        }

        /// <summary>
        /// Computes the id git gives this file as a blob: the SHA-1 of "blob &lt;length&gt;\0"
        /// followed by the content, after CRLF line endings are turned into LF. For example the 4
        /// bytes "a\r\nb" become 3 bytes, hashed as "blob 3\0a\nb", and the result is 40 lowercase
        /// hex digits.
        /// </summary>
        private string CalculateGitFileHash(string file)
        {
            byte[] content = File.ReadAllBytes(file);
            var fileLength = content.Length;

            // replace \r\n with \n
            for (var i = 1; i < content.Length; i++)
            {
                // Removing the CR shifts the rest of the content left by one; fileLength tracks
                // the shortened content, and the leftover bytes past it are never hashed.
                if (content[i - 1] == 0xD && content[i] == 0xA)
                {
                    // Copy with data from i of count length-i to i-1
                    System.Buffer.BlockCopy(content, i, content, i - 1, fileLength - i);
                    fileLength--;
                }
            }

            // constant header defined by git calculation
            var header = System.Text.Encoding.ASCII.GetBytes(string.Format("blob {0}\0", fileLength));

            // format content
            var headerLength = header.Length;
            System.Array.Resize(ref header, headerLength + fileLength);
            System.Buffer.BlockCopy(content, 0, header, headerLength, fileLength);

            // git hash calculation equals to the standard SHA1 for the clear file
            using (var sha1 = new SHA1Managed())
            {
                byte[] hash = sha1.ComputeHash(header);

                // Convert to text (hex)
                var sb = new System.Text.StringBuilder(2 * hash.Length);
                foreach (byte b in hash)
                {
                    sb.AppendFormat("{0:x2}", b);
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Exposes the live list, so callers see later Update and Remove changes.
        /// </summary>
        public IEnumerable<Suite> Suites => this._suites;

        // Properties

        public string Directory { get; }

        // Events

        public event EventHandler Changed;
    }
}
