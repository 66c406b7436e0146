using System.Linq;
using ExcelDna.Integration;
using ExcelDna.Registration;
using Xunit;

namespace SeoTools.Tests
{
    [Collection("AddIn")]
    public class StartTests
    {
        [Fact]
        public void AutoOpenRegistersTheFunctionsThatTheHostCalls()
        {
            Assert.Contains("SeoToolsGetConfig", ExcelRegistration.RegisteredNames);

            Assert.Equal("@DebugMode <- false", AddInHost.Calculate("SeoToolsSetConfig", "@DebugMode", "false"));
            var value = (object[,])AddInHost.Calculate("SeoToolsGetConfig", "@DebugMode");
            Assert.Equal("false", value[0, 0]);
            Assert.Equal(SeoToolsFunctions.SeoToolsVersion(), AddInHost.Calculate("SeoToolsVersion"));
        }
    }
}
