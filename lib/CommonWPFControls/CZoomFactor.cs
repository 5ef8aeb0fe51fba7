using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// A zoom factor that bindings follow.
    /// </summary>
    public class CZoomFactor : INotifyPropertyChanged
    {
        private static CZoomFactor m_globalZoomFactor = new CZoomFactor();
        private double m_fZoomFactor = 1.0;

        /// <summary>
        /// Raised when zoomFactor changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The zoom of the whole program.
        /// </summary>
        public static CZoomFactor globalZoomFactor
        {
            get { return m_globalZoomFactor; }
        }

        /// <summary>
        /// The factor, 1.0 for 100 %.
        /// </summary>
        public double zoomFactor
        {
            get { return m_fZoomFactor; }
            set
            {
                if (m_fZoomFactor != value)
                {
                    m_fZoomFactor = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("zoomFactor"));
                    }
                }
            }
        }

        /// <summary>
        /// The factor of a reset layout.
        /// </summary>
        public double defaultZoomFactor
        {
            get { return 1.0; }
        }
    }

    /// <summary>
    /// How text is laid out: Ideal (smooth, device independent) or Display (sharp, on pixels).
    /// </summary>
    public enum TTextOption
    {
        Ideal,
        Display
    }

    /// <summary>
    /// The text formatting mode of the main window.
    /// </summary>
    public class CTextOption : INotifyPropertyChanged
    {
        private static CTextOption m_globalTextOption = new CTextOption();
        private TTextOption m_textOption = TTextOption.Ideal;

        /// <summary>
        /// Raised when textOption changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The text option of the whole program.
        /// </summary>
        public static CTextOption globalTextOption
        {
            get { return m_globalTextOption; }
        }

        /// <summary>
        /// The option; setting it applies it to the main window, when there is one.
        /// </summary>
        public TTextOption textOption
        {
            get { return m_textOption; }
            set
            {
                m_textOption = value;
                if (Application.Current != null && Application.Current.MainWindow != null)
                {
                    TextOptions.SetTextFormattingMode(Application.Current.MainWindow, value == TTextOption.Display ? TextFormattingMode.Display : TextFormattingMode.Ideal);
                }
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("textOption"));
                }
            }
        }
    }
}
