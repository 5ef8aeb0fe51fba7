using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Loads icon files.
    /// </summary>
    public static class CIconManager
    {
        /// <summary>
        /// The image of the file a_strFileName in a_strDirectory; a name without extension takes the
        /// first file "name.*" there. On failure throws when a_bThrowOnError, else gives null.
        /// </summary>
        public static ImageSource getImage(string a_strFileName, string a_strDirectory, bool a_bThrowOnError)
        {
            try
            {
                string strPath = Path.Combine(a_strDirectory, a_strFileName);
                if (!File.Exists(strPath) && Path.GetExtension(a_strFileName) == "" && Directory.Exists(a_strDirectory))
                {
                    strPath = Directory.GetFiles(a_strDirectory, a_strFileName + ".*").OrderBy(s => s).FirstOrDefault() ?? strPath;
                }
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(Path.GetFullPath(strPath));
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception) when (!a_bThrowOnError)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Searches the visual tree.
    /// </summary>
    public static class CVisualExtention
    {
        /// <summary>
        /// The first element below a_root (depth first, template parts included) named a_strName; null when none.
        /// </summary>
        public static DependencyObject getVisualChildByName(DependencyObject a_root, string a_strName)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(a_root); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(a_root, i);
                FrameworkElement element = child as FrameworkElement;
                if (element != null && element.Name == a_strName)
                {
                    return child;
                }
                DependencyObject found = getVisualChildByName(child, a_strName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Screen sizes.
    /// </summary>
    public static class CScreenSizeHelper
    {
        /// <summary>
        /// The work area of the screen (without the task bar), in WPF units.
        /// </summary>
        public static Rect getClientRect(Window a_window)
        {
            return SystemParameters.WorkArea;
        }
    }
}
