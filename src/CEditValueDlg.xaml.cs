/*
 * Lets the user edit a numeric parameter with a slider and, for direct parameters on an open
 * device connection, writes each change to the device as the user edits. Only one write is in
 * flight at a time. Changes made during a write set a waiting flag, and writeCompleted then writes
 * the latest slider value. The dialog remembers the value it loaded. Once any write has started,
 * Cancel writes that value back. OK rounds the value to the step width and performs a final write.
 * Closing on OK or Cancel stops any queued follow-up write.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Interaction logic for CEditValueDlg.xaml
    /// </summary>
    public partial class CEditValueDlg : Window
    {
        #region Fields

        private CValueParameter m_parameter;
        private IBaseTreeNode m_treeNode;

        /// <summary>
        /// Volatile flags shared between the UI handlers and the write-completion callback.
        /// </summary>
        private volatile bool m_bCurrentlyWriting = false;
        private volatile bool m_bWaitingForWrite = false;

        private volatile Boolean m_bClosing = false;

        /// <summary>
        /// Set by the first write, so Cancel knows the device may hold a changed value.
        /// </summary>
        private volatile Boolean m_bRestoreOldValueOnCancel = false;
        private String m_strOldValue;

        private CWPFInvokeWrapper m_invokeObject;

        #endregion

        #region Constructors

        public CEditValueDlg ( CValueParameter a_parameter, IBaseTreeNode a_treeNode )
        {
            InitializeComponent();
            CGUIResourceManager.resourceManager.translateControl( this );
            m_parameter = a_parameter;
            m_treeNode = a_treeNode;
            // Writing the tree node is how the edited value reaches the device, so the node must
            // carry this exact parameter instance. The object casts compare references.
            if ( (object) m_treeNode.treeItemParameter != (object) a_parameter )
            {
                throw new InvalidOperationException();
            }
        }

        #endregion

        #region Event callbacks

        private void Window_Loaded ( object sender, RoutedEventArgs e )
        {
            // The device status icons are only shown when edits will be written live.
            if ( m_parameter.directFlag && CTV4ApplicationControlManager.applicationControlManager.communicationManager.isDeviceConnectionOpen )
            {
                m_ctrlDeviceImageGrid.Visibility = Visibility.Visible;
            }

            // Kept for writeCompleted, which posts its UI updates through it.
            m_invokeObject = this;
            m_ctrlNameTextBox.Text = m_parameter.name;

            String strRange = m_parameter.getProcessedRangeString();

            string strValue = m_parameter.getProcessed();
            double fNumericValue;
            CMathHelper.tryParseDouble(strValue, out fNumericValue);

            m_strOldValue = strValue;

            if ( !String.IsNullOrEmpty( strRange ) )
            {
                // Bounds are formatted with "r" so the raw doubles round-trip before conversion to
                // processed units.
                string strMinValue = m_parameter.getProcessedFromRaw(m_parameter.minValue.ToString("r"));
                string strMaxValue = m_parameter.getProcessedFromRaw(m_parameter.maxValue.ToString("r"));
                double fMinValue = double.MinValue;
				double fMaxValue = double.MaxValue;
				
				CMathHelper.tryParseDouble(strMinValue, out fMinValue);
				CMathHelper.tryParseDouble(strMaxValue, out fMaxValue);
				
                // The loaded value is clamped to the real bounds before they may be widened below.
                if ( fNumericValue > fMaxValue )
                {
                	fNumericValue = fMaxValue;
                }
                if ( fNumericValue < fMinValue )
                {
                	fNumericValue = fMinValue;
                }

                // Handle special double min and max values
                if (fMinValue < -7.202560228569485E+28)
                {
                    fMinValue = double.MinValue;
                }

                // A bound beyond this magnitude is widened to the double extreme for the slider;
                // the value has already been clamped.
                if (fMaxValue > 7.202560228569485E+28)
                {
                    fMaxValue = double.MaxValue;
                }

                m_ctrlValueNumericSlider.Minimum = fMinValue;
                m_ctrlValueNumericSlider.Maximum = fMaxValue;

                m_ctrlRangeTextBox.Text = m_parameter.getProcessedRangeString() + " " + m_parameter.unit;
            }
            else
            {
                m_ctrlRangeTextBox.Text = CGUIResourceManager.resourceManager.getString("strUnlimitedRange");
                m_ctrlValueNumericSlider.Minimum = double.MinValue;
                m_ctrlValueNumericSlider.Maximum = double.MaxValue;
            }

            m_ctrlUnitTextBlock.Text = m_parameter.unit;

            m_ctrlValueNumericSlider.decimalPlaces = m_parameter.getDecimalPlaces();
            m_ctrlValueNumericSlider.minStepSize = m_parameter.stepWidth;

            m_ctrlValueNumericSlider.Value = fNumericValue;
            m_ctrlValueNumericSlider.selectAll();
        }

        private void COKButton_Click ( object sender, RoutedEventArgs e )
        {
            setProcessed( m_ctrlValueNumericSlider.Value );
            m_bClosing = true;
            if ( m_parameter.directFlag && CTV4ApplicationControlManager.applicationControlManager.communicationManager.isDeviceConnectionOpen )
            {
                startWrite();
            }
        }

        /// <summary>
        /// Rounds half away from zero to a multiple of stepWidth. With step 0.5, 1.3 becomes
        /// 1.3/0.5+0.5=3.1, floored to 3, giving 1.5. -1.3 gives -3.1, ceiled to -3, giving -1.5.
        /// The result is stored in invariant culture, so the decimal separator is always a point.
        /// </summary>
        private void setProcessed(double a_fValue)
        {
            double fRound = 0.5 * Math.Sign(a_fValue);
            a_fValue = a_fValue / m_parameter.stepWidth + fRound;
            if (a_fValue >= 0)
            {
                a_fValue = Math.Floor(a_fValue);
            }
            else
            {
                a_fValue = Math.Ceiling(a_fValue);
            }
            a_fValue *= m_parameter.stepWidth;
            m_parameter.setProcessed(a_fValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Non-direct parameters are only changed on OK; direct ones are written as the slider
        /// moves.
        /// </summary>
        private void m_ctrlValueNumericSlider_valueChangedEvent ( object sender, EventArgs e )
        {
            if ( m_parameter.directFlag )
            {
                if ( !CTV4ApplicationControlManager.applicationControlManager.communicationManager.isDeviceConnectionOpen )
                {
                    return;
                }

                // A write is running, so this value is picked up by writeCompleted instead of
                // starting a second write.
                if ( m_bCurrentlyWriting )
                {
                    m_bWaitingForWrite = true;
                }
                else
                {
                    setProcessed(m_ctrlValueNumericSlider.Value);
                    startWrite();
                }
            }
        }

        private void startWrite ()
        {
            // A visible error icon stays until a write succeeds.
            if ( m_ctrlDeviceErrorImage.Visibility != Visibility.Visible )
            {
                m_ctrlDeviceImage.Visibility = Visibility.Hidden;
                m_ctrlDeviceUpdateImage.Visibility = Visibility.Visible;
            }

            m_bRestoreOldValueOnCancel = true;

            m_bCurrentlyWriting = true;
            m_bWaitingForWrite = false;
            CTV4ApplicationControlManager.applicationControlManager.beginWriteTreeNodes( new IBaseTreeNode[] { m_treeNode }, false, false, false, true, writeCompleted, false, null );
        }

        /// <summary>
        /// Success requires both the callback flag and an empty parameter error message. Afterwards
        /// a queued change is written unless the dialog is closing.
        /// </summary>
        private void writeCompleted ( bool a_bSuccessful, bool a_bVersionConverted, bool a_bAbortedByUser, bool a_bAbortedByOtherCommand, object a_tag )
        {
            m_invokeObject.beginInvoke( new Action( () =>
            {
                if ( a_bSuccessful && String.IsNullOrEmpty( m_parameter.errorMessage ) )
                {
                    m_ctrlDeviceErrorImage.Visibility = Visibility.Hidden;
                    m_ctrlDeviceUpdateImage.Visibility = Visibility.Hidden;
                    m_ctrlDeviceImage.Visibility = Visibility.Visible;
                }
                else
                {
                    m_ctrlDeviceErrorImage.Visibility = Visibility.Visible;
                    m_ctrlDeviceErrorImage.ToolTip = m_parameter.errorMessage;
                    m_ctrlDeviceUpdateImage.Visibility = Visibility.Hidden;
                    m_ctrlDeviceImage.Visibility = Visibility.Hidden;
                }

                m_bCurrentlyWriting = false;
                if ( m_bWaitingForWrite && !m_bClosing )
                {
                    setProcessed( m_ctrlValueNumericSlider.Value );
                    startWrite();
                }
            } ) );
        }

        /// <summary>
        /// Restores the loaded value only if a write has already started; otherwise the parameter
        /// was never changed.
        /// </summary>
        private void CCancelButton_Click ( object sender, RoutedEventArgs e )
        {
            m_bClosing = true;
            if ( m_bRestoreOldValueOnCancel )
            {
                m_parameter.setProcessed( m_strOldValue );
                startWrite();
            }
        }

        #endregion
    }
}
