using System;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// The OK button of a dialog: default button with the translated caption; after its Click
    /// handlers ran it closes the dialog with DialogResult true.
    /// </summary>
    public class COKButton : Button
    {
        /// <summary>
        /// Constructor; a Content given in XAML replaces the caption.
        /// </summary>
        public COKButton()
        {
            IsDefault = true;
            MinWidth = 80;
            Content = CWPFCommonLanguages.rm.getString("strOK");
        }

        /// <summary>
        /// Runs the Click handlers, then closes the window. A close that the window refuses leaves it open;
        /// a window not shown as dialog is just closed.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                try
                {
                    window.DialogResult = true;
                }
                catch (InvalidOperationException)
                {
                    window.Close();
                }
            }
        }
    }

    /// <summary>
    /// The Cancel button of a dialog: cancel button (Escape) with the translated caption. After its
    /// Click handlers ran, WPF's cancel command sets DialogResult false on the modal window; a close
    /// that the window refuses leaves it open.
    /// </summary>
    public class CCancelButton : Button
    {
        /// <summary>
        /// Constructor; a Content given in XAML replaces the caption.
        /// </summary>
        public CCancelButton()
        {
            IsCancel = true;
            MinWidth = 80;
            Content = CWPFCommonLanguages.rm.getString("strCancel");
        }
    }
}
