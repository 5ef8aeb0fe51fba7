using System;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// The dialogs of the communication: device port, server name and bus address. Each is a small
    /// window built in code that edits one text; they run on the user interface thread.
    /// </summary>
    internal static class CCommunicationDialogs
    {
        /// <summary>Edits the device port of the protocol; false when cancelled.</summary>
        internal static bool showConnectionDialog(CSdcTable a_protocol, string a_strTitle)
        {
            // Cancelling gives null; an empty entry is still accepted.
            string strPort = editText(a_strTitle, "strCommPort", a_protocol.port);
            if (strPort == null)
            {
                return false;
            }
            a_protocol.port = strPort.Trim();
            return true;
        }

        /// <summary>Edits the server name "host:port"; null when cancelled.</summary>
        internal static string showServerDialog(string a_strTitle, string a_strServerName)
        {
            string strName = editText(a_strTitle, "strCommServerName", a_strServerName);
            return strName == null ? null : strName.Trim();
        }

        /// <summary>Edits the value of the address parameter, again after an invalid entry; false when cancelled.</summary>
        internal static bool showAddressingDialog(CBaseParameter a_address, string a_strTitle)
        {
            string strValue = a_address.getProcessed();
            // This repeats until a value is accepted or the dialog is cancelled, offering the last
            // entry again. Only FormatException is caught; other exceptions propagate.
            while ((strValue = editText(a_strTitle, "strCommAddress", strValue)) != null)
            {
                try
                {
                    a_address.setProcessed(strValue.Trim());
                    return true;
                }
                catch (FormatException e)
                {
                    CMessageBox.Show(e.Message, a_strTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return false;
        }

        private static string editText(string a_strTitle, string a_strLabelToken, string a_strValue)
        {
            TextBox tmpBox = new TextBox { Text = a_strValue ?? "", MinWidth = 260, Margin = new Thickness(0, 4, 0, 12) };
            StackPanel tmpButtons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            tmpButtons.Children.Add(new COKButton { Margin = new Thickness(0, 0, 8, 0) });
            tmpButtons.Children.Add(new CCancelButton());
            StackPanel tmpPanel = new StackPanel { Margin = new Thickness(12) };
            tmpPanel.Children.Add(new TextBlock { Text = CWPFCommonLanguages.rm.getString(a_strLabelToken) });
            tmpPanel.Children.Add(tmpBox);
            tmpPanel.Children.Add(tmpButtons);
            Window tmpWindow = new Window
            {
                Title = a_strTitle,
                Content = tmpPanel,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            // The main window becomes the owner only when it exists, is visible and is not this
            // window; otherwise the dialog centres on the screen.
            Window tmpOwner = Application.Current == null ? null : Application.Current.MainWindow;
            if (tmpOwner != null && tmpOwner != tmpWindow && tmpOwner.IsVisible)
            {
                tmpWindow.Owner = tmpOwner;
                tmpWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            // Focus is set on Loaded, because the box cannot take focus before the window is
            // shown.
            tmpWindow.Loaded += (s, e) =>
            {
                tmpBox.Focus();
                tmpBox.SelectAll();
            };
            // ShowDialog returns bool?, and only true returns the text; any other close counts as
            // cancel.
            return tmpWindow.ShowDialog() == true ? tmpBox.Text : null;
        }
    }
}
