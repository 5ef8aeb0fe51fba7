using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using IXRIRIO.TrovisView4SettingsManager;
using Xunit;

namespace IXRIRIO.View4.Tests
{
    public class CApplicationConfigTests : IDisposable
    {
        /// <summary>
        /// The tests write the real configuration file in the install folder, so each one removes
        /// it again in Dispose.
        /// </summary>
        private readonly string m_strConfigFile = Path.Combine(CSettingsManager.trovisViewInstallPath, "View4Config.xml");

        /// <summary>
        /// Writes the file (none for null) and reads it with a fresh copy of the configuration
        /// class, whose static constructor runs only once per copy.
        /// </summary>
        private Func<string, object> readConfig(string a_strRows)
        {
            // Deleting first means a null argument really tests a missing file. File.Delete does
            // not throw when the file is already absent.
            File.Delete(m_strConfigFile);
            if (a_strRows != null)
            {
                File.WriteAllText(m_strConfigFile, "<Config>" + a_strRows + "</Config>");
            }
            // A new load context gives a type distinct from the one already loaded, so its static
            // constructor reads the file written above. That type is not the compile-time type,
            // hence the reflection below.
            Type tmpType = new AssemblyLoadContext(null, true).LoadFromAssemblyPath(GetType().Assembly.Location).GetType(typeof(CApplicationConfig).FullName);
            return a_strName => tmpType.GetProperty(a_strName, BindingFlags.Static | BindingFlags.Public).GetValue(null);
        }

        private static string row(string a_strId, string a_strValue)
        {
            return "<View4Config><ID>" + a_strId + "</ID><Value>" + a_strValue + "</Value></View4Config>";
        }

        public void Dispose()
        {
            File.Delete(m_strConfigFile);
        }

        [Fact]
        public void eachFlagIsOnOnlyForTheExactTextTrueAndIdsAreTrimmedWithoutCase()
        {
            // The IDs are trimmed and matched without case. The value "TRUE" counts, " true" does
            // not, and an unknown ID is ignored.
            Func<string, object> config = readConfig(row(" DEBUG ", "TRUE") + row("hideBETAinInfoBar", "true") + row("isAlphaVersion", " true")
                + row("NoMaximize", "yes") + row("stopOnlineModeOnError", "True") + row("family", "Valves") + row("unknown", "true"));
            Assert.Equal(true, config("debug"));
            Assert.Equal(true, config("hideBETAinInfoBar"));
            Assert.Equal(false, config("isAlphaVersion"));
            Assert.Equal(false, config("noMaximize"));
            Assert.Equal(true, config("stopOnlineModeOnError"));
            Assert.Equal("Valves", config("family"));
        }

        [Fact]
        public void theLastRowWinsAndAMissingFileOrColumnLeavesTheDefaults()
        {
            // With duplicate IDs the later row overrides the earlier one.
            Assert.Equal(false, readConfig(row("debug", "true") + row("debug", "false"))("debug"));
            // A row without a Value element, or with only an ID, leaves the default untouched.
            Assert.Equal(false, readConfig("<View4Config><ID>debug</ID><Val>true</Val></View4Config><View4Config><ID>x</ID></View4Config>")("debug"));
            Func<string, object> config = readConfig(null);
            Assert.Equal(false, config("noMaximize"));
            Assert.Null(config("family"));
        }
    }
}
