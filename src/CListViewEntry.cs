using System;
using System.ComponentModel;
using System.Windows.Media;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4
{
    /// <summary>
    /// One row of the parameter list: a directory or a parameter of the current directory.
    /// </summary>
    public class CListViewEntry : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The node shown by the row.
        /// </summary>
        public IBaseTreeNode treeNode { get; set; }

        /// <summary>
        /// The list the row belongs to.
        /// </summary>
        public CTrovisViewListView listView { get; set; }

        /// <summary>
        /// The group of the row: the separator above it, or the directory itself.
        /// </summary>
        public CListViewGroupDesc group { get; set; }

        private bool isParameter
        {
            get { return treeNode.treeItemType == TTreeItemTypes.TTI_PARAMETER; }
        }

        public ImageSource parameterImage
        {
            get { return isParameter ? CTV4ParameterImageProvider.imgProvider.getParameterImage(treeNode) : null; }
        }

        public ImageSource parameterOverlayImage
        {
            get { return isParameter ? CTV4ParameterImageProvider.imgProvider.getParameterOverlayImage(treeNode) : null; }
        }

        public ImageSource dataSourceImage
        {
            get
            {
                bool bBusy;
                return isParameter ? CTV4ParameterImageProvider.imgProvider.getDataSourceImage(treeNode, true, out bBusy) : null;
            }
        }

        public ImageSource dataSourceOverlayImage
        {
            get { return isParameter ? CTV4ParameterImageProvider.imgProvider.getDataSourceOverlayImage(treeNode) : null; }
        }

        public ImageSource valueImage
        {
            get { return isParameter ? CTV4ParameterImageProvider.imgProvider.getParameterValueImage(treeNode) : null; }
        }

        public ImageSource directoryImage
        {
            get { return treeNode.treeItemType == TTreeItemTypes.TTI_DIRECTORY ? ((ITV4DirectoryTreeNode)treeNode).directoryType.closedFolderImage : null; }
        }

        /// <summary>
        /// The name of the node in the current language.
        /// </summary>
        public string name
        {
            get
            {
                switch (treeNode.treeItemType)
                {
                    case TTreeItemTypes.TTI_DIRECTORY:
                        return treeNode.treeItemDirectory.name;
                    case TTreeItemTypes.TTI_SEPARATOR:
                        return treeNode.treeItemSeparator.currentLanguageName;
                }
                return treeNode.treeItemParameter.name;
            }
        }

        public string value
        {
            get { return isParameter ? treeNode.treeItemParameter.getProcessed() : ""; }
        }

        public string unit
        {
            get { return isParameter ? treeNode.treeItemParameter.unit : ""; }
        }

        /// <summary>
        /// The device was accessed for the parameter a moment ago.
        /// </summary>
        public bool isDeviceBusy
        {
            get { return isParameter && (DateTime.Now - ((ITV4Parameter)treeNode.treeItemParameter).lastDeviceTime).TotalMilliseconds <= CTV4ParameterImageProvider.DEVICE_BUSY_ICON_DELAY; }
        }

        /// <summary>
        /// Shows the current state of the node again.
        /// </summary>
        internal void update()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(null));
            }
        }
    }
}
