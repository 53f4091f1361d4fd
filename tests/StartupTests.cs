/*
 * Tests startup and settings parsing against the user.properties that TestConfig writes. Startup
 * must fail, naming the path, when the file is missing. TcpPort, AutoScan and PadMode must be read
 * when set. Every message key in use must have a text.
 */
using System;
using System.IO;
using Qualero.LineGene.Communications;
using Qualero.LineGene.Services;
using Xunit;

namespace Qualero.LineGene.Tests
{
    public class StartupTests
    {
        [Fact]
        public void StartupNeedsUserProperties()
        {
            // File.Delete does nothing when the file is already absent, so the test starts from a
            // missing file either way.
            File.Delete(TestConfig.UserProperties);
            var ex = Assert.Throws<ApplicationException>(() => new AppStartupService().Startup("Default"));
            Assert.Contains(TestConfig.UserProperties, ex.Message);

            TestConfig.WriteUserProperties("PadMode=false\n");
            new AppStartupService().Startup("Default");
        }

        [Fact]
        public void SettingsAreReadWhenPresentAndDefaultWhenAbsent()
        {
            // The comment, blank line and spaces around the equals sign check that the reader
            // skips and trims them.
            TestConfig.WriteUserProperties("# settings\n\nTcpPort = 9123\nAutoScan=false\nPadMode=true\n");
            TcpPortConfig.SetTcpPort(TestConfig.UserProperties);
            Assert.Equal(9123, AppConsts.ServiceListenPort);
            Assert.False(AutoScanConfig.IsAutoScan(TestConfig.UserProperties));
            Assert.True(AppHelper.IsRunOnPadMode);

            // Only a commented-out TcpPort remains: the port keeps 9123 from before, AutoScan
            // defaults to true and PadMode to false.
            TestConfig.WriteUserProperties("# TcpPort=1\n");
            TcpPortConfig.SetTcpPort(TestConfig.UserProperties);
            Assert.Equal(9123, AppConsts.ServiceListenPort);
            Assert.True(AutoScanConfig.IsAutoScan(TestConfig.UserProperties));
            Assert.False(AppHelper.IsRunOnPadMode);
        }

        [Fact]
        public void EveryMessageAskedForHasAText()
        {
            foreach (string key in new[] { "MultipuleStartup", "MainWindow.InstrumentBusy", "MainWindow.InstrumentFree",
                "MainWindow.ServerStarting", "MainWindow.ServerRuning", "MainWindow.ServerStopping",
                "MainWindow.ServerStopped", "MainWindow.FailedToStartup", "UserManagementWindow.EmptyName" })
                Assert.NotEqual(key, I18nHelper.GetMessage(key));
            // An unknown key comes back unchanged.
            Assert.Equal("No.Such.Key", I18nHelper.GetMessage("No.Such.Key"));
        }
    }
}
