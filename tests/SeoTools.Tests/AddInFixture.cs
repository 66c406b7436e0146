using System;
using System.IO;
using ExcelDna.Integration;
using Xunit;

namespace SeoTools.Tests
{
    /// <summary>Loads the add-in once through the Excel-DNA stand-in, as Excel does, and closes it at the end.</summary>
    public class AddInFixture : IDisposable
    {
        public AddInFixture()
        {
            AddInHost.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SeoTools.dll"));
        }

        public void Dispose()
        {
            AddInHost.Close();
        }
    }

    [CollectionDefinition("AddIn")]
    public class AddInCollection : ICollectionFixture<AddInFixture>
    {
    }
}
