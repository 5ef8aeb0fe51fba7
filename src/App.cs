using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Application Class.
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public App()
        {
        }
    }

}
