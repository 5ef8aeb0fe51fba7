/*
 * Shows the progress of a running communication in a window, in the main window's taskbar button,
 * and as a running list of actions. The constructor subscribes to the communication manager's
 * progress event, and OnClosed unsubscribes. When the window has loaded, it sets the handle passed
 * in by its manager. A user's attempt to close the window is always refused, and the first attempt
 * asks the manager to stop communicating. The window only really closes through externalClose,
 * which sets the done flag before closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisView4Logic;
using System.Windows.Shell;

namespace IXRIRIO.View4 {
  public partial class CCommunicationProgressDialog : Window {
    private bool m_bDone;
    private string m_strLastAction;
    /// <summary>
    /// Starts at the largest int, so the first progress report counts as a drop and always adds a
    /// list entry.
    /// </summary>
    private int m_nLastProgress = Int32.MaxValue;

    public CCommunicationProgressDialog() {
      InitializeComponent();
      CGUIResourceManager.resourceManager.translateControl(this);
      CTV4ApplicationControlManager.applicationControlManager.communicationManager.progressChangedEvent += communicationThread_progressChangedEvent;
      Loaded += CCommunicationProgressDialog_Loaded;
    }

    private void CCommunicationProgressDialog_Loaded(object sender, RoutedEventArgs e) {
      if(Application.Current != null && Application.Current.MainWindow != null) {
        Application.Current.MainWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
      }
      // Releases whoever waits on the handle given with the start event, now that the window is
      // showing.
      signalReady.Set();
    }

    internal System.Threading.AutoResetEvent signalReady { get; set; }

    private void communicationThread_progressChangedEvent(object a_sender, CProgressEventArgs a_args) {
      m_ctrlProgressBar.Value = a_args.progress;
      if(Application.Current != null && Application.Current.MainWindow != null) {
        // The taskbar wants a fraction from 0 to 1: with a range of 0 to 100, a value of 50 gives
        // 0.5.
        Application.Current.MainWindow.TaskbarItemInfo.ProgressValue = m_ctrlProgressBar.Value / (m_ctrlProgressBar.Maximum - m_ctrlProgressBar.Minimum);
      }

      // A new line is added when progress goes backwards or the action text changes, so one action
      // reported at rising progress adds only one line.
      if(m_nLastProgress > a_args.progress || m_strLastAction != a_args.action) {
        // After a stop request has disabled Cancel, no further actions are listed.
        if(m_ctrlCancelButton.IsEnabled) {
          m_ctrlListBox.Items.Add(new ListBoxItem { Content = a_args.action + ".." });
          MethodInvoker d = delegate {
            m_ctrlListBox.ScrollIntoView(m_ctrlListBox.Items[m_ctrlListBox.Items.Count - 1]);
          };
          // Scrolling is queued at Background priority so the new item is laid out before
          // ScrollIntoView runs.
          Dispatcher.BeginInvoke(d, DispatcherPriority.Background);
          m_strLastAction = a_args.action;
        }
      }
      m_nLastProgress = a_args.progress;
      // The red bar and the Error taskbar state are not reset by later reports from this class.
      if(a_args.error) {
        m_ctrlProgressBar.Foreground = Brushes.Red;
        if(Application.Current != null && Application.Current.MainWindow != null) {
          Application.Current.MainWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Error;
        }
      }
    }

    protected override void OnClosed(EventArgs e) {
      base.OnClosed(e);
      CTV4ApplicationControlManager.applicationControlManager.communicationManager.progressChangedEvent -= communicationThread_progressChangedEvent;
      if(Application.Current != null && Application.Current.MainWindow != null) {
        Application.Current.MainWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.None;
      }
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
      base.OnClosing(e);
      // Closing is cancelled until externalClose marks the dialog done. Disabling Cancel means
      // repeated attempts do not call stopCommunication again.
      if(!m_bDone) {
        if(m_ctrlCancelButton.IsEnabled) {
          CTV4ApplicationControlManager.applicationControlManager.communicationManager.stopCommunication();
          m_ctrlCancelButton.IsEnabled = false;
        }
        e.Cancel = true; ;
      }
    }

    internal void externalClose() {
      if(!m_bDone) {
        m_bDone = true;
        // Setting DialogResult makes the pending ShowDialog call return true.
        DialogResult = true;
        Close();
      }
    }

  }
}
