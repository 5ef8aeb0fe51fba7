/*
 * Keeps one progress dialog open across a series of communication commands. init hooks the
 * manager's start and done events. A start event either creates and modally shows a dialog, or
 * reuses the open one by cancelling any pending close and signalling ready at once. A done event
 * arms a 500 ms timer. Its tick closes the dialog unless the dialog still owns windows, so a
 * command starting within the delay keeps the same dialog.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using IXRIRIO.TrovisView4Logic;

namespace IXRIRIO.View4 {
  public class CCommunicationProgressDialogManager {
    private const int CLOSE_WINDOW_DELAY = 500;
    private CCommunicationProgressDialog m_dlg;
    private DispatcherTimer m_delayTimer;

    private static CCommunicationProgressDialogManager m_singelton = new CCommunicationProgressDialogManager();

    private CCommunicationProgressDialogManager() {
    }

    public static CCommunicationProgressDialogManager cpdm {
      get { return m_singelton; }
    }

    public void init() {
      CTV4ApplicationControlManager.applicationControlManager.communicationManager.communicationCommandStartEvent += CTV4BaseCommunicationCommand_communicationCommandStartEvent;
      CTV4ApplicationControlManager.applicationControlManager.communicationManager.communicationCommandDoneEvent += communicationThread_communicationCommandDoneEvent;
    }

    private void delayTimer_Tick(object sender, EventArgs e) {
      // While the dialog owns windows such as a message box, the tick returns and the running
      // timer retries every 500 ms.
      if(m_dlg.OwnedWindows.Count > 0) {
        return;
      }

      m_delayTimer.Stop();
      m_delayTimer = null;

      m_dlg.externalClose();
      m_dlg = null;
    }

    private void CTV4BaseCommunicationCommand_communicationCommandStartEvent(object sender, CCommunicationCommandStartEventArgs a_args) {
      if(m_dlg != null) {
        if(m_delayTimer != null) {
          m_delayTimer.Stop();
          m_delayTimer = null;
        }
        // The open dialog has already loaded, so the starter is released here instead of by the
        // dialog's Loaded handler.
        a_args.signalReady.Set();
        return;
      }
     
      m_dlg = new CCommunicationProgressDialog();
      // The main window becomes the owner only when it is visible. Otherwise the dialog gets its
      // own taskbar button so it can still be found.
      if(Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible) {
        m_dlg.Owner = Application.Current.MainWindow;
      }
      else {
        m_dlg.ShowInTaskbar = true;
      }
      m_dlg.signalReady = a_args.signalReady;
      // This blocks until externalClose, while its nested message loop still delivers timer ticks
      // and further events.
      m_dlg.ShowDialog();
    }

    private void communicationThread_communicationCommandDoneEvent(object a_sender, CCommandDoneEventArgs a_args) {
      if(m_dlg != null ) {
        // Later done events do not restart the delay, which counts from the first one.
        if(m_delayTimer == null) {
          m_delayTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(CLOSE_WINDOW_DELAY), DispatcherPriority.Normal, delayTimer_Tick, Dispatcher.CurrentDispatcher);
        }
      }
    }

  }
}
