using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using System.Reflection;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.View4
{
	public partial class CViewContentPresenter : CBaseViewContentPresenter
	{
		public static readonly DependencyProperty hostScrollVisibilityProperty;
		/// <summary>
		/// The host starts without scrollbars until the first update picks a mode.
		/// </summary>
		static CViewContentPresenter()
		{
			hostScrollVisibilityProperty = DependencyProperty.Register("hostScrollVisibility", typeof(ScrollBarVisibility), typeof(CViewContentPresenter),
					new FrameworkPropertyMetadata(ScrollBarVisibility.Disabled));
		}

		public ScrollBarVisibility	hostScrollVisibility
		{
	        get { return (ScrollBarVisibility)GetValue(hostScrollVisibilityProperty); }
			set { SetValue(hostScrollVisibilityProperty, value); }
		}

		private const int DEFAULT_VIEW_HEIGHT = 300;
		private const int DEFAULT_VIEW_WIDTH = 600;

		public CViewContentPresenter()
		{
			base.setDatabase(CProgramm.database);
			this.InitializeComponent();
			CTV4ApplicationControlManager.applicationControlManager.currentDirectoryChangedEvent						+= new EventHandler(applicationControlManager_currentDirectoryChangedEvent);
			CProgramm.database.languageChangedEvent																		+= new EventHandler(database_languageChangedEvent);
			CTV4ApplicationControlManager.applicationControlManager.parametersRebuildAndTreeVisualsEvent				+= new EventHandler(viewChangeManager_listViewRebuildAndTreeVisuals);
			CTV4ApplicationControlManager.applicationControlManager.allChangedEvent										+= new EventHandler<CRebuildAllEventArgs>(viewChangeManager_allChanged);
		}

		void viewChangeManager_allChanged(Object sender, System.EventArgs e)
		{
			updateControl();
		}

		void viewChangeManager_listViewRebuildAndTreeVisuals(Object sender, System.EventArgs e)
		{
			updateControl();
		}

		void database_languageChangedEvent(object sender, EventArgs e)
		{
			updateControl();
		}

		void applicationControlManager_currentDirectoryChangedEvent(object sender, EventArgs e)
		{
			updateControl();
		}

		/// <summary>
		/// Directories with a SIF get a host that never scrolls; other views scroll automatically.
		/// </summary>
		private void updateControl()
		{
			if (CTV4ApplicationControlManager.applicationControlManager.currentDirectory.treeItemDirectory.hasSIF)
			{
				updateSif();
				this.hostScrollVisibility = ScrollBarVisibility.Disabled;
			}
			else
			{
				updateViewFunction();
				this.hostScrollVisibility = ScrollBarVisibility.Auto;
			}
		}

		private CSIFWrapper m_currentSif;
		private void updateViewFunction()
		{
			// The old visibility binding is cleared first so Visibility can be set directly or
			// bound to the new content.
			BindingOperations.ClearBinding(this, UIElement.VisibilityProperty);
			if (m_currentSif != null)
			{
				m_currentSif.hide();
				m_currentSif = null;
			}

			IBaseDirectoryTreeNode directory = CTV4ApplicationControlManager.applicationControlManager.currentDirectory;
			// A previously shown SIF is hidden above, before the directory's view method fills the
			// content.
			executeViewFunction(directory.treeItemDirectory.GetType().GetMethod("view"), directory.treeItemDirectory);
			Content = getContent();
			if (Content == null)
			{
				Visibility = Visibility.Collapsed;
			}
			else
			{
				bindVisiblityToContent();
			}
		}

		private void updateSif()
		{
			BindingOperations.ClearBinding(this, UIElement.VisibilityProperty);
			CSIFWrapper newSif = ((CTV4Directory)CTV4ApplicationControlManager.applicationControlManager.currentDirectory.treeItemDirectory).sif;
			// The previous SIF is hidden only when a different one replaces it. The same SIF is
			// simply refreshed and shown again.
			if (newSif != m_currentSif && m_currentSif != null && m_currentSif != null)
			{
				m_currentSif.hide();
				m_currentSif = null;
			}
			m_currentSif = newSif;

			m_currentSif.updateToSIF();

			// add control to content
			m_currentSif.show(this);

			bindVisiblityToContent();
		}

		/// <summary>
		/// Presenter visibility follows its content, so hidden content hides the whole presenter.
		/// </summary>
		private void bindVisiblityToContent()
		{
			Binding binding = new Binding();
			binding.Source = Content;
			binding.Path = new PropertyPath("Visibility");
			SetBinding(UIElement.VisibilityProperty, binding);
		}

		/// <summary>
		/// Returns the natural height measured with unlimited space, or 0 with no current directory
		/// or no content.
		/// </summary>
		internal double getDesiredGridHeight()
		{
			IBaseDirectoryTreeNode directory = CTV4ApplicationControlManager.applicationControlManager.currentDirectory;
			if (directory == null)
			{
				return 0.0;
			}

			if (directory.treeItemDirectory.hasSIF)
			{
				// This relies on updateSif having already placed the SIF control as content.
				FrameworkElement contentControl = (FrameworkElement)Content;
				contentControl.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
				return contentControl.DesiredSize.Height;
			}
			else
			{
				// Non-SIF content is rebuilt before measuring, so the height reflects the current
				// directory.
				updateControl();

				FrameworkElement contentControl = Content as FrameworkElement;
				if (contentControl == null)
				{
					return 0.0;
				}

				contentControl.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
				return contentControl.DesiredSize.Height;
			}
		}
	}
}
