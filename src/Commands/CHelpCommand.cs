/*
 * Opens a help file located next to the running executable. The file name comes from a resource
 * string, so it can differ by language. The command is enabled only while that file exists, and a
 * language change makes bound controls re-query.
 */
using System;
using System.Windows.Input;
using IXRIRIO.View4.Properties;
using System.IO;
using System.Diagnostics;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.Commands
{
    public class CHelpCommand : ICommand
    {
        #region Constructor

        /// <summary>
        /// a_nFileNr picks the resource key: 0 gives "strHelpFileName", 1 gives "strHelpFileName2",
        /// and any other value throws IndexOutOfRangeException. HELP_STRINGS is already set because
        /// field initialisers run before the constructor body.
        /// </summary>
        public CHelpCommand(int a_nFileNr)
        {
            CGUIResourceManager.resourceManager.languageChangedEvent += resourceManager_languageChangedEvent;
            m_strHelpFileString = HELP_STRINGS[a_nFileNr];
        }

        #endregion Constructor

        #region Event Handling

        /// <summary>
        /// After a language change the key can resolve to another file name, so whether the file
        /// exists must be checked again.
        /// </summary>
        void resourceManager_languageChangedEvent(object sender, EventArgs e)
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }  // void resourceManager_languageChangedEvent(object sender, EventArgs e)

        #endregion Event Handling

        #region ICommand

        /// <summary>
        /// Stores the resource key, not the file name; the name is resolved anew on every call.
        /// </summary>
        private string m_strHelpFileString;

        private readonly string[] HELP_STRINGS = { "strHelpFileName", "strHelpFileName2" };

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            try
            {
                // Combines the directory of the main module with the resolved name. Any exception
                // while building the path or reading the process counts as no help available.
                return File.Exists(Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), CGUIResourceManager.resourceManager.getString(m_strHelpFileString)));
            }
            catch (Exception)
            {
                return false;
            }
        } // public bool CanExecute(object parameter)

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            try
            {
                // UseShellExecute lets the shell open the file with its associated program. Errors
                // are shown in a message box instead of being thrown.
                Process.Start(new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), CGUIResourceManager.resourceManager.getString(m_strHelpFileString))) { UseShellExecute = true });
            }
            catch (Exception exc)
            {
                CMessageBox.Show(exc.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        } // public void Execute(object parameter)

        #endregion ICommand Members

        #endregion ICommand
    } // class CHelpCommand : ICommand
}
