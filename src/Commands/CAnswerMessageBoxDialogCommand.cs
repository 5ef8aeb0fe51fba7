/*
 * Gathers every saved message box answer, gives each one a display text, and shows the list in a
 * modal dialog that is owned by the main window and uses its icon.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.View4.Commands
{
    public class CAnswerMessageBoxDialogCommand : ICommand
    {
        #region ICommand

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            CAnsweredMessageBoxDlg answeredDlg = new CAnsweredMessageBoxDlg();

            answeredDlg.Icon = Application.Current.MainWindow.Icon;
            answeredDlg.Owner = Application.Current.MainWindow;

            List<CAnsweredMessageBoxEntry> entryList = new List<CAnsweredMessageBoxEntry>();

            CWPFMessageBoxProvider cmbox = CProgramm.database.messageBoxProvider as CWPFMessageBoxProvider;
            // The provider loads its answers before the loop asks it for translations.
            cmbox.loadAnswers();

            foreach (string ansStr in CMessageBox.getAllSavedAnswers())
            {
                string title = null;
                // The translation for the current database language is tried first. When it is
                // null, the answer string is used as a resource key, so an untranslated answer
                // still gets a display text.
                title = cmbox.getAnswerDescTranslation(ansStr, CProgramm.database.language);
                
                if (title == null)
                {
                    title = CGUIResourceManager.resourceManager.getString(ansStr);
                }

                // strDescText keeps the raw answer string and strDisplayText the text found above.
                // When no answers are saved, the dialog gets an empty list.
                entryList.Add(new CAnsweredMessageBoxEntry() { strDescText = ansStr, strDisplayText = title });
            }

            answeredDlg.setAnsweredList(entryList);
            answeredDlg.ShowDialog();
        }

        #endregion ICommand
    } // public class CAnswerMessageBoxDialogCommand : ICommand
}
