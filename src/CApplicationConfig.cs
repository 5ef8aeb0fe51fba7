/*
 * Reads optional application switches once from View4Config.xml in the install directory and
 * exposes them as read-only static properties. The static constructor sets every flag to false
 * first. It then overwrites values from the rows of a "View4Config" table that has ID and Value
 * columns. A missing file or table, or a missing column, leaves those defaults in place. In that
 * case family stays null.
 */
using System;
using IXRIRIO.CoreDatabaseLogic;
using System.IO;
using IXRIRIO.TurboDataSet;
using System.Security.Cryptography;
using IXRIRIO.TrovisView4SettingsManager;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Static helper methods for the application configuration.
    /// </summary>
    static class CApplicationConfig
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        static CApplicationConfig()
        {
            CTurboDataSet tmpDataSet = new CTurboDataSet();

            noMaximize = false;
            isAlphaVersion = false;
            debug = false;
            hideBETAinInfoBar = false;
            stopOnlineModeOnError = false;

            String tmpFullFilePath = Path.Combine(CSettingsManager.trovisViewInstallPath, "View4Config.xml");
            if (File.Exists(tmpFullFilePath))
            {
                tmpDataSet.readXml(tmpFullFilePath);

                CTurboDataTable table = tmpDataSet.getTable("View4Config");
                if (table != null && table.containsColumn("ID") && table.containsColumn("Value"))
                {
                    for (int i = 0; i < table.rowCount; i++)
                    {
                        // IDs are matched without regard to case and surrounding spaces. Unknown
                        // IDs are skipped, and if an ID appears twice, the later row wins.
                        switch (table.getItem("ID", i).ToLowerInvariant().Trim())
                        {
                            case ("family"):
                                family = table.getItem("Value", i);
                                break;

                            case ("debug"):
                                // Only the word "true", in any casing, turns a flag on. Any other
                                // value, including " true" with a space, sets it to false.
                                debug = table.getItem("Value", i).ToLowerInvariant() == "true";
                                break;

                            case ("hidebetaininfobar"):
                                hideBETAinInfoBar = table.getItem("Value", i).ToLowerInvariant() == "true";
                                break;

                            case ("isalphaversion"):
                                isAlphaVersion = table.getItem("Value", i).ToLowerInvariant() == "true";
                                break;

                            case ("nomaximize"):
                                noMaximize = table.getItem("Value", i).ToLowerInvariant() == "true";
                                break;

                            case ("stoponlinemodeonerror"):
                                stopOnlineModeOnError = table.getItem("Value", i).ToLowerInvariant() == "true";
                                break;
                        }
                    }
                }
            }
        }

        public static string family { get; private set; }

        public static bool debug { get; private set; }

        public static bool hideBETAinInfoBar { get; private set; }

        public static bool isAlphaVersion { get; private set; }

        public static bool noMaximize { get; private set; }

        public static bool stopOnlineModeOnError { get; private set; }
    }
}
