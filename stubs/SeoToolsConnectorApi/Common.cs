// Stand-in for SeoToolsConnectorApi.Common, the data of the connector directory: only the members
// the add-in reads, carried as JSON by the client in Client.cs.
using System;
using System.Collections.Generic;

namespace SeoToolsConnectorApi.Common
{
    public class SearchResult<T>
    {
        public int Offset { get; set; }
        public bool HasMore { get; set; }
        public IEnumerable<T> Items { get; set; }
    }

    public class Suite
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Author Author { get; set; }
        public string HelpUrl { get; set; }
        public Uri GithubUrl { get; set; }
        public IEnumerable<Revision> Revisions { get; set; }
    }

    public class Author
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }

    public class Revision
    {
        public int Number { get; set; }
        public string Hash { get; set; }
        public DateTimeOffset TimeStamp { get; set; }
    }

    public class Metadata
    {
        public IEnumerable<Category> Categories { get; set; }
    }

    public class Category
    {
        public string Name { get; set; }
        public int Suites { get; set; }
    }

    public class SuiteVersion
    {
        public string SuiteId { get; set; }
        public string RevisionHash { get; set; }
        public int RevisionNumber { get; set; }
    }

    public class SuiteFileHash
    {
        public string SuiteId { get; set; }
        public string FileHash { get; set; }
    }
}
