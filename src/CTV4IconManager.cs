/*
 * Loads an image by file name through CIconManager, searching the current database module's
 * directory; a_bThrowsException is passed through unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace IXRIRIO.View4
{
	class CTV4IconManager
	{
		public static ImageSource getImage(string a_strFileName, bool a_bThrowsException)
		{
			return IXRIRIO.CommonWPFControls.CIconManager.getImage(a_strFileName, IXRIRIO.TrovisView4SettingsManager.CSettingsManager.getModuleDirectory(CProgramm.database.moduleFullKey, false), a_bThrowsException);
		}
	}
}
