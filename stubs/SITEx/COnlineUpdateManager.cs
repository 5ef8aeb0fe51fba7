// Plain stand-in for the optional online update service (SITEx.dll) that src/CMainWindow.cs
// checkForUpdates loads from the common program files folder. There is no update service to ask,
// so every check reports that no update was found.
using System.Diagnostics;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// Checks whether an update of a product is available.
    /// </summary>
    public class COnlineUpdateManager
    {
        /// <summary>
        /// Checks for an update of the product and reports the result in the language given.
        /// </summary>
        /// <param name="a_strProduct">The product, as the program names it.</param>
        /// <param name="a_strLanguage">The language of the report.</param>
        public void checkForUpdates(string a_strProduct, string a_strLanguage)
        {
            Trace.WriteLine("No update found for " + a_strProduct + " (language " + a_strLanguage + ").");
        } // public void checkForUpdates(string a_strProduct, string a_strLanguage)
    } // public class COnlineUpdateManager
}
