using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ExcelDna.Integration;
using ExcelDna.Registration;
using SeoTools.ExecutionHandlers;
using SeoTools.Store;
using SeoTools.Store.API;
using SeoTools.Tracking;
using SeoTools.Utils;
using Xunit;

namespace SeoTools.Tests
{
    /// <summary>The licence check, the refusing store stand-in, usage analytics, crash reports and the error rules.</summary>
    [Collection("AddIn")]
    public class LicenceTests
    {
        static int _gatedRuns, _freeRuns;
        public static object GatedProbe() { _gatedRuns++; return "ran"; }
        public static object FreeProbe() { _freeRuns++; return "ran"; }

        /// <summary>Registers a function through the execution handlers that AutoOpen wires in.</summary>
        static void Register(string name, Expression<Func<object>> body, params object[] attributes)
        {
            new[] { new ExcelFunctionRegistration { FunctionLambda = body, FunctionAttribute = new ExcelFunctionAttribute { Name = name }, ParameterRegistrations = new List<ExcelParameterRegistration>(), CustomAttributes = attributes.ToList() } }
                .ProcessFunctionExecutionHandlers(new FunctionExecutionConfiguration()
                    .AddFunctionExecutionHandler(SuppressInDialogFunctionExecutionHandler.Selector)
                    .AddFunctionExecutionHandler(NotRegisteredExecutionHandlerHelper.Selector)
                    .AddFunctionExecutionHandler(registration => new ExceptionExecutionHandler()))
                .RegisterFunctions();
        }

        [Fact]
        public void AFunctionWithoutFreeDoesNotRunWhileUnregistered()
        {
            Register("LicenceGatedProbe", () => GatedProbe());
            Register("LicenceFreeProbe", () => FreeProbe(), new FreeAttribute());
            Assert.False(StoreManager.Instance.IsRegistered);

            // The check opens the register window (StoreManager.RequireRegistration), which is WPF:
            // Mono lacks it, so the check fails and the cell gets #VALUE!.
            Assert.Equal(ExcelError.ExcelErrorValue, AddInHost.Calculate("LicenceGatedProbe"));
            // While the licence dialog is open, every gated function returns at once.
            SeoToolsUtils.LicenseDialogOpen = true;
            try { Assert.Equal("", AddInHost.Calculate("LicenceGatedProbe")); }
            finally { SeoToolsUtils.LicenseDialogOpen = false; }
            Assert.Equal(0, _gatedRuns);

            Assert.Equal("ran", AddInHost.Calculate("LicenceFreeProbe"));
            Assert.Equal(1, _freeRuns);
        }

        [Fact]
        public async Task TheStoreRefusesARegistrationAndNothingIsKept()
        {
            var error = await Assert.ThrowsAsync<ApiException>(() => StoreManager.Instance.RegisterAsync("user@example.test", Guid.NewGuid().ToString(), SeoToolsSettings.Instance.StoreProxy));
            Assert.Equal(ApiExceptionType.CustomerNotFound, error.Type);
            Assert.Equal("/api/register", AddInFixture.Store.Received.Last().Path);
            Assert.Null(StoreManager.Instance.Activation);
            Assert.Null(SeoToolsSettings.Instance.StoreActivation);
        }

        [Fact]
        public void TheStoreRefusesATrial()
        {
            var error = Assert.Throws<ApiException>(() => StoreManager.Instance.Trial("user@example.test", SeoToolsSettings.Instance.StoreProxy));
            Assert.Equal(ApiExceptionType.EmailHadTrial, error.Type);
            Assert.Contains("Email=user%40example.test", AddInFixture.Store.Received.Last().Body);
        }

        [Fact]
        public void TheStoreRefusesToUnregisterAndTheActivationStays()
        {
            var expired = new StoreActivation { ActivationId = Guid.NewGuid(), Expires = DateTime.Now.AddDays(-1) };
            StoreManager.Instance.Activation = expired;
            try
            {
                var error = Assert.Throws<ApiException>(() => StoreManager.Instance.Unregister(SeoToolsSettings.Instance.StoreProxy));
                Assert.Equal(ApiExceptionType.ActivationNotFound, error.Type);
                Assert.Equal("/api/unregister", AddInFixture.Store.Received.Last().Path);
                Assert.Same(expired, StoreManager.Instance.Activation);
            }
            finally
            {
                StoreManager.Instance.RemoveActivation();
            }
        }

        [Fact]
        public void AnActivationIsKeptInTheSettingsFileAndAnExpiredOneIsFoundExpired()
        {
            var expired = new StoreActivation { ActivationId = Guid.NewGuid(), Email = "user@example.test", Expires = DateTime.Now.AddDays(-1), CustomerName = "Customer" };
            try
            {
                SeoToolsSettings.Instance.StoreActivation = expired;
                SeoToolsSettings.Instance.Save();
                SeoToolsSettings.Instance.Init();

                var kept = SeoToolsSettings.Instance.StoreActivation;
                Assert.Equal(expired.ActivationId, kept.ActivationId);
                Assert.Equal("Customer", kept.CustomerName);

                StoreManager.Instance.Activation = kept;
                Assert.Equal("expired", StoreManager.Instance.LicenseStatus);
                Assert.False(StoreManager.Instance.IsRegistered);
            }
            finally
            {
                // The debug menu's button that clears the activation.
                AddInHost.Press("DebugStoreClear_Click");
            }
            Assert.Equal("none", StoreManager.Instance.LicenseStatus);
            Assert.Null(SeoToolsSettings.Instance.StoreActivation);
        }

        /// <summary>Waits up to 40 seconds: the analytics client sends its batch every 30 seconds.</summary>
        static bool Receives(Receiver receiver, string text)
        {
            for (int i = 0; i < 400; i++, Thread.Sleep(100))
                if (receiver.Received.Any(r => r.Body.Contains(text)))
                    return true;
            return false;
        }

        [Fact]
        public void TheStartAndFunctionEventsReachTheAnalyticsReceiver()
        {
            Tracker.Function("LicenceTestFunction");
            Assert.True(Receives(AddInFixture.Analytics, "LicenceTestFunction"));
            Assert.True(Receives(AddInFixture.Analytics, "\"addin_opened\""));
            Assert.Equal("/batch/", AddInFixture.Analytics.Received.First().Path);
        }

        [Fact]
        public void ACrashReportReachesTheBugsinkReceiver()
        {
            ErrorManager.ReportException(new InvalidOperationException("licence test crash"), tags: new[] { "LicenceTests" });
            Assert.True(Receives(AddInFixture.Reports, "licence test crash"));
            Assert.Equal("/api/5/envelope/", AddInFixture.Reports.Received.First().Path);
        }

        [Theory]
        [InlineData("LicenceTestA", typeof(TimeoutException), "Timed out: slow")]   // the first matching rule wins
        [InlineData("LicenceTestA", typeof(InvalidOperationException), 0)]
        [InlineData("Other", typeof(WebException), true)]
        [InlineData("Other", typeof(InvalidOperationException), "#VALUE!")]
        public void TheFirstMatchingErrorRuleGivesTheCellValue(string function, Type exceptionType, object expected)
        {
            var root = SeoToolsSettings.Instance.GetRoot();
            var errors = new XElement("Errors",
                new XElement("Rule", new XAttribute("MatchFunction", "licencetest*"), new XAttribute("MatchException", "TimeoutException"), new XAttribute("ReturnValue", "Timed out: {Exception.Message}"), new XAttribute("ShowMessage", "false")),
                new XElement("Rule", new XAttribute("MatchFunction", "LicenceTest*"), new XAttribute("ReturnValue", "0"), new XAttribute("ShowMessage", "false")),
                new XElement("Rule", new XAttribute("MatchException", "WebException"), new XAttribute("ReturnValue", "true"), new XAttribute("ShowMessage", "false")),
                new XElement("Rule", new XAttribute("ShowMessage", "false")));
            root.Add(errors);
            try
            {
                // A fresh ErrorManager reads the rules, as the add-in's one does on first use. HandleError
                // itself names WPF's MessageBox, which Mono lacks, so the test follows what it returns:
                // _GetReturnValue(_FindRule(function, exception type name), exception).
                var manager = (ErrorManager)Activator.CreateInstance(typeof(ErrorManager), true);
                var exception = (Exception)Activator.CreateInstance(exceptionType, "slow");
                var flags = BindingFlags.NonPublic | BindingFlags.Instance;
                var rule = typeof(ErrorManager).GetMethod("_FindRule", flags).Invoke(manager, new object[] { function, exceptionType.Name });
                var value = typeof(ErrorManager).GetMethod("_GetReturnValue", flags).Invoke(manager, new[] { rule, exception });

                Assert.Equal(expected as string == "#VALUE!" ? ExcelError.ExcelErrorValue : expected, value);
            }
            finally
            {
                errors.Remove();
            }
        }
    }
}
