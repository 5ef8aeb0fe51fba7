using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TrovisView4SettingsManager;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// A language database that also translates windows and their named elements.
    /// </summary>
    public class CWPFLanguageResourceManager : CBaseLanguageResourceManager
    {
        /// <summary>
        /// Constructor: reads the language database a_strXmlFile.
        /// </summary>
        public CWPFLanguageResourceManager(string a_strXmlFile)
            : base(a_strXmlFile)
        {
        }

        /// <summary>
        /// Puts the texts of the current language into a_root (token: its type name) and every named
        /// element below it (token: its Name); "token_ToolTip" sets the tool tip. Elements without a
        /// token keep their text.
        /// </summary>
        public void translateControl(FrameworkElement a_root)
        {
            translate(a_root, a_root.GetType().Name);
            translateChildren(a_root);
        }

        private void translateChildren(DependencyObject a_parent)
        {
            IEnumerable<object> children = LogicalTreeHelper.GetChildren(a_parent).Cast<object>();
            ItemsControl itemsControl = a_parent as ItemsControl;
            if (itemsControl != null)
            {
                children = children.Concat(itemsControl.Items.Cast<object>());
            }
            foreach (DependencyObject child in children.OfType<DependencyObject>().Distinct().ToList())
            {
                FrameworkElement element = child as FrameworkElement;
                if (element != null && !string.IsNullOrEmpty(element.Name))
                {
                    translate(element, element.Name);
                }
                translateChildren(child);
            }
        }

        private void translate(FrameworkElement a_element, string a_strToken)
        {
            if (hasString(a_strToken))
            {
                string strText = getString(a_strToken);
                PropertyInfo title = a_element.GetType().GetProperty("Title", typeof(string));
                if (a_element is HeaderedContentControl)
                {
                    ((HeaderedContentControl)a_element).Header = strText;
                }
                else if (a_element is HeaderedItemsControl)
                {
                    ((HeaderedItemsControl)a_element).Header = strText;
                }
                else if (title != null && title.CanWrite)
                {
                    title.SetValue(a_element, strText);
                }
                else if (a_element is TextBlock)
                {
                    ((TextBlock)a_element).Text = strText;
                }
                else if (a_element is TextBox)
                {
                    ((TextBox)a_element).Text = strText;
                }
                else if (a_element is ContentControl && (((ContentControl)a_element).Content == null || ((ContentControl)a_element).Content is string))
                {
                    ((ContentControl)a_element).Content = strText;
                }
                else
                {
                    a_element.ToolTip = strText;
                }
            }
            if (hasString(a_strToken + "_ToolTip"))
            {
                a_element.ToolTip = getString(a_strToken + "_ToolTip");
            }
        }
    }

    /// <summary>
    /// The texts of this library, from the program's language database.
    /// </summary>
    public static class CWPFCommonLanguages
    {
        private static CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager(Path.Combine(CSettingsManager.trovisViewLanguagePath, "TrovisView4Language.xml"));

        /// <summary>
        /// The language manager; the program keeps its language in step.
        /// </summary>
        public static CWPFLanguageResourceManager rm
        {
            get { return m_rm; }
        }
    }
}
