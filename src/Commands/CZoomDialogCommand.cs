/*
 * Opens the zoom dialog modally, owned by the main window. The command is always enabled.
 */
using System;
using System.Windows;
using System.Windows.Input;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPF4Controls;

namespace IXRIRIO.View4.Commands
{
    public class CZoomDialogCommand : ICommand
    {
        #region Implementation of ICommand

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            CZoomDlgEx zoomDlg = new CZoomDlgEx();
            // The dialog starts from the global zoom factor and text option, not from defaults.
            zoomDlg.zoomFactor = CZoomFactor.globalZoomFactor;
            zoomDlg.textOption = CTextOption.globalTextOption;
            zoomDlg.Owner = Application.Current.MainWindow;
            zoomDlg.ShowDialog();
        }

        #endregion
    }
}
