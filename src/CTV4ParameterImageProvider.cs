using System;
using System.Windows;
using System.Windows.Media;

using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4
{
	/// <summary>
	/// Provides the <see cref="ImageSource"/> of a <see cref="IBaseParameter"/> using a specific <see cref="ResourceDictionary"/>.
	/// </summary>
	internal class CTV4ParameterImageProvider : ITV4ParameterImageProvider
	{
		/// <summary>
		/// if the data should be from the device, then an special busy icon show up.
		/// This is the tick speed.
		/// </summary>
		internal const int DEVICE_BUSY_ICON_DELAY = 750;

		/// <summary>
		/// Single shared instance; resDict must be set before any image method runs, or
		/// m_frameworkElement is null.
		/// </summary>
		private static readonly CTV4ParameterImageProvider m_singelton = new CTV4ParameterImageProvider();


		private FrameworkElement m_frameworkElement;



		public static CTV4ParameterImageProvider imgProvider
		{
			get
			{
				return m_singelton;
			}
		}


		private CTV4ParameterImageProvider()
		{
			;
		}


		/// <summary>
		/// Sets the resource dictionary, that provides the icons. It is a set of <see cref="ImageSource"/>
		/// </summary>
		public ResourceDictionary	resDict
		{
			set
			{
				// FindResource needs an element to search, so the dictionary is attached to a new,
				// unshown FrameworkElement.
				m_frameworkElement	= new FrameworkElement();
				m_frameworkElement.Resources	= value;
			}
		}


		/// <summary>
		/// Gets the complete image of an specific <see cref="IBaseParameter"/>, that depends on the <see cref="IBaseParameter.actionFlag"/>,
		/// <see cref="IBaseParameter.infoFlag"/>, <see cref="IBaseParameter.writeable"/>, and <see cref="IBaseParameter.executeFlag"/>.<br/>
		/// It returns the image, that represents this parameter, but not the overlaying image representing, e.g. errors.
		/// </summary>
		/// <param name="a_parameterTreeNode">The <see cref="IBaseParameter"/> to be visualized.</param>
		/// <returns>The <see cref="ImageSource"/>, that contains the images representing the <see cref="IBaseParameter"/>. May return 
		/// <value>null</value>, if no suitable image could be found.</returns>
		public ImageSource getParameterImage(IBaseTreeNode a_parameterTreeNode)
		{
			string strFileName = getParameterImageName(a_parameterTreeNode);
			ImageSource tmpImgSrc = null;
			if (strFileName != null)
			{
				// Resource keys are built as "parameter" + name + "Image", e.g.
				// "parameterLockImage"; FindResource throws when a key is missing from the
				// dictionary.
				tmpImgSrc = m_frameworkElement.FindResource("parameter" + strFileName + "Image") as ImageSource;
			}
			return tmpImgSrc;
		}


		/// <summary>
		/// Gets the an overlaying image of a <see cref="IBaseParameter"/>.
		/// </summary>
		/// <param name="a_parameterTreeNode">The <see cref="IBaseParameter"/> to be visualized.</param>
		/// <returns>The <see cref="ImageSource"/>, that contains the images representing the <see cref="IBaseParameter"/>. May return 
		/// <value>null</value>, if no suitable image could be found.</returns>
		public ImageSource getParameterOverlayImage(IBaseTreeNode a_parameterTreeNode)
		{
			ImageSource tmpImgSrc = null;
			if (a_parameterTreeNode.isInvalid == true)
			{
				tmpImgSrc = m_frameworkElement.FindResource("overlayXImage") as ImageSource;
			}
			return tmpImgSrc;
		}


		/// <summary>
		/// Gets the <see cref="ImageSource"/> representing the <see cref="IBaseParameter.parameterSource"/> of a <see cref="IBaseParameter"/>.
		/// </summary>
		/// <param name="a_parameterTreeNode">The <see cref="IBaseParameter"/>, that is tored.</param>
		/// <param name="a_bUseDeviceBusyIcon">The flag, if a device/hand busy icon should be displayed instead of a real busy icon.</param>
		/// <param name="a_bDeviceBusyIcon">If <paramref name="a_bUseDeviceBusyIcon"/> is true and the icon is a device busy icon, then this 
		/// value is <value>true</value>.</param>
		public ImageSource getDataSourceImage(IBaseTreeNode a_parameterTreeNode, bool a_bUseDeviceBusyIcon, out bool a_bDeviceBusyIcon)
		{
			a_bDeviceBusyIcon = false;
			string	strFileName	= null;
			// The tree node must hold an ITV4Parameter, or the cast throws.
			switch (((ITV4Parameter)a_parameterTreeNode.treeItemParameter).parameterSource)
			{
			case TParameterDataSource.PARAMETER_DATA_NONE:
				strFileName	= null;
				break;
			case TParameterDataSource.PARAMETER_DATA_DEVICE:
				// Within 750 ms of the last device access the busy icon is shown; the caller is
				// told through a_bDeviceBusyIcon, e.g. to redraw after the delay.
				if ((a_bUseDeviceBusyIcon == false) || ((DateTime.Now - ((ITV4Parameter)a_parameterTreeNode.treeItemParameter).lastDeviceTime).TotalMilliseconds > DEVICE_BUSY_ICON_DELAY))
				{
					strFileName	= "Device";
				}
				else
				{
					strFileName	= "DeviceBusy";
					a_bDeviceBusyIcon	= true;
				}
				break;
			case TParameterDataSource.PARAMETER_DATA_HAND:
				strFileName	= "Hand";
				break;
			case TParameterDataSource.PARAMETER_DATA_FILE:
			case TParameterDataSource.PARAMETER_DATA_FILE_ONLY:
				strFileName	= "File";
				break;
			case TParameterDataSource.PARAMETER_DATA_MEMPEN:
				strFileName	= "Mempen";
				break;
			case TParameterDataSource.PARAMETER_DATA_IO:
				if ((a_bUseDeviceBusyIcon == false) || ((DateTime.Now - ((ITV4Parameter)a_parameterTreeNode.treeItemParameter).lastDeviceTime).TotalMilliseconds > DEVICE_BUSY_ICON_DELAY))
				{
					strFileName	= "IO";
				}
				else
				{
					strFileName	= "IOBusy";
					a_bDeviceBusyIcon	= true;
				}
				break;
			case TParameterDataSource.PARAMETER_DATA_FROM_FILE_AND_DEVICE:
				strFileName	= "FromFileAndDevice";
				break;
			case TParameterDataSource.PARAMETER_DATA_FROM_FILE_AND_MEMPEN:
				strFileName	= "FromFileAndMempen";
				break;
			case TParameterDataSource.PARAMETER_DATA_FROM_FILE_AND_IO:
				strFileName	= "FromFileAndIO";
				break;
			case TParameterDataSource.PARAMETER_DATA_FROM_FILE_AND_HAND:
				strFileName	= "FromFileAndHand";
				break;
			}

			if (strFileName == null)
			{	//means: CParameter.PARAMETER_DATA_NONE, which means "not valid" or "calculated"
				return null;
			}

			// Keys take the form "dataSource" + name + "Image", e.g. "dataSourceDeviceBusyImage".
			return m_frameworkElement.FindResource("dataSource" + strFileName + "Image") as ImageSource;
		}


		/// <summary>
		/// Gets the an overlaying <see cref="ImageSource"/> (i.e. an error icon) of a <see cref="IBaseParameter"/>.
		/// </summary>
		/// <param name="a_parameterTreeNode">The <see cref="IBaseParameter"/> to be visualized.</param>
		/// <returns>The <see cref="ImageSource"/>, that contains the images representing the <see cref="IBaseParameter"/>. May return 
		/// <value>null</value>, if no suitable image could be found.</returns>
		public ImageSource getDataSourceOverlayImage(IBaseTreeNode a_parameterTreeNode)
		{
			if (a_parameterTreeNode.hasErrorMessage == true)
			{
				return m_frameworkElement.FindResource("errorImage") as ImageSource;
			}

			return null;
		}

		public ImageSource getParameterValueImage(IBaseTreeNode a_parameterTreeNode)
		{
			//show first lowerLimitFlag or upperLimitFlag
			if (a_parameterTreeNode.treeItemParameter.upperLimitFlag == true)
			{
				return m_frameworkElement.FindResource("upperLimitImage") as ImageSource;
			}
			if (a_parameterTreeNode.treeItemParameter.lowerLimitFlag == true)
			{
				return m_frameworkElement.FindResource("lowerLimitImage") as ImageSource;
			}

			//show actual icon in database - also for I/O driver
			a_parameterTreeNode.treeItemParameter.getProcessed();
			int nIconIndex = a_parameterTreeNode.treeItemParameter.iconIndex;
			if (nIconIndex < 0)
			{
				return null;
			}

			// Passing true makes the icon manager throw when the icon file cannot be loaded.
			return CTV4IconManager.getImage(CProgramm.database.currentMainTable.getIconFilename(nIconIndex), true);
		}


		/// <summary>
		/// Returns the name part of the parameter icon key, or null when the icon is left out.
		/// </summary>
		internal string getParameterImageName(IBaseTreeNode a_treeNode)
		{
			IBaseParameter parameter	= a_treeNode.treeItemParameter;
			string	strFileName		= null;
			// With the item locked, executeFlag is tested before actionFlag, so an action without
			// executeFlag shows Lock; unlocked, actionFlag is tested first.
			if (a_treeNode.isItemLocked == true)
			{
				if (parameter.executeFlag == true)
				{
					if (parameter.actionFlag == true)
					{
						strFileName = "Action";
					}
					else
					{
						strFileName = "Execute";
					}
				}
				else if ((a_treeNode.isItemReadable == true) || (a_treeNode.isItemWriteable == true))
				{
					strFileName = "Lock";
				}
				else if (parameter.infoFlag == true)
				{
					// A locked info parameter that can be neither read nor written gets no icon.
					strFileName = null;
				}
				else
				{
					strFileName = "LockedVirtuell";
				}
			}
			else
			{
				if (parameter.actionFlag == true)
				{
					strFileName = "Action";
				}
				else if (parameter.executeFlag == true)
				{
					strFileName = "EditExecute";
				}
				else if (a_treeNode.isItemWriteable == true)
				{
					strFileName = "Data";
				}
				else if (a_treeNode.isItemReadable == true)
				{
					strFileName = "EditNonWriteable";
				}
				else
				{
					strFileName = "Virtuell";
				}
			}

			return strFileName;
		}
	}
}
