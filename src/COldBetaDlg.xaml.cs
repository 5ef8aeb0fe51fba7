/*
 * Shows a dialog whose waitTime dependency property counts down to zero once the window becomes
 * visible. Clicking its OK/wait button sets a positive dialog result.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace IXRIRIO.View4
{
	/// <summary>
	/// Interaction logic for COldBetaDlg.xaml
	/// </summary>
	public partial class COldBetaDlg : Window
	{
		public static readonly DependencyProperty waitTimeProperty = DependencyProperty.Register("waitTime", typeof(int),
		typeof(COldBetaDlg), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None, null, null));


		public COldBetaDlg()
		{
			InitializeComponent();

			this.IsVisibleChanged	+= new DependencyPropertyChangedEventHandler(COldBetaDlg_IsVisibleChanged);

			CGUIResourceManager.resourceManager.translateControl(this);
		}


		void COldBetaDlg_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (this.IsVisible == true)
			{
				// With no From value, the animation starts from waitTime's current value and runs
				// for that many seconds after a 2-second delay. For example, a waitTime of 10
				// reaches 0 twelve seconds after the dialog is shown.
				Int32Animation	ani	= new Int32Animation();
				ani.To				= 0;
				ani.Duration		= new Duration(new TimeSpan(0, 0, this.waitTime));
				ani.BeginTime		= new TimeSpan(0, 0, 2);
				this.BeginAnimation(waitTimeProperty, ani);
			}
		}


		public int waitTime
		{
			get
			{
				return (int)GetValue(waitTimeProperty);
			}
			set
			{
				SetValue(waitTimeProperty, value);
			}
		}


		private void m_ctrlOKWaitButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult	= true;
		}
	}
}
