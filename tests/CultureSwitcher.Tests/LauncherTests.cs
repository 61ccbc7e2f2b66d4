/*
 * Tests the launcher against this very assembly, whose Main writes its domain's friendly name to a
 * temp file named by an environment variable. One test expects a new domain and a fr-FR UI culture
 * on the calling thread; the other expects an unknown culture name to throw.
 */
namespace CultureSwitcher.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using Xunit;

    public class LauncherTests
    {
        private const string DomainFileVariable = "CULTURESWITCHER_TESTS_DOMAIN_FILE";

        private static readonly string TestAssemblyPath = typeof(LauncherTests).Assembly.Location;

        /// <summary>
        /// Entry point of the program that the tests launch: writes the name of the domain it runs in.
        /// </summary>
        private static void Main()
        {
            File.WriteAllText(Environment.GetEnvironmentVariable(DomainFileVariable), AppDomain.CurrentDomain.FriendlyName);
        }

        [Fact]
        public void LaunchRunsMainInANewDomainWithTheUICultureSet()
        {
            var originalCulture = Thread.CurrentThread.CurrentUICulture;
            var domainFile = Path.GetTempFileName();
            // Set before launching so the launched Main, reading the same process environment,
            // finds the file.
            Environment.SetEnvironmentVariable(DomainFileVariable, domainFile);

            try
            {
                Launcher.LaunchAppInSpecifiedCulture(TestAssemblyPath, "fr-FR");

                var launchedDomain = File.ReadAllText(domainFile);
                // GetTempFileName creates the file empty, so empty text means Main never wrote to
                // it.
                Assert.NotEqual("", launchedDomain);
                Assert.NotEqual(AppDomain.CurrentDomain.FriendlyName, launchedDomain);
                Assert.Equal("fr-FR", Thread.CurrentThread.CurrentUICulture.Name);
            }
            finally
            {
                // Restoring keeps the fr-FR change from leaking into later tests on this thread.
                Thread.CurrentThread.CurrentUICulture = originalCulture;
                File.Delete(domainFile);
            }
        }

        [Fact]
        public void LaunchWithAnUnknownCultureThrows()
        {
            Assert.Throws<CultureNotFoundException>(
                () => Launcher.LaunchAppInSpecifiedCulture(TestAssemblyPath, "xx-nowhere"));
        }
    }
}
