using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>A parameter or separator node of the program's tree.</summary>
    public class CTV4TreeNode : CTreeNode, ITV4TreeNode
    {
    }

    /// <summary>A directory node of the program's tree.</summary>
    public class CTV4DirectoryTreeNode : CDirectoryTreeNode, ITV4DirectoryTreeNode
    {
        /// <summary>The parent directory; null for the root.</summary>
        public ITV4DirectoryTreeNode parentTreeNode
        {
            get { return parentNode as ITV4DirectoryTreeNode; }
        }

        /// <summary>The children in display order.</summary>
        public IEnumerable<ITV4TreeNode> childNodes
        {
            get { return children.Cast<ITV4TreeNode>(); }
        }

        /// <summary>The kind of folder; every directory is an ordinary one.</summary>
        public ITV4DirectoryType directoryType
        {
            get { return CNormalDirectoryType.singelton; }
        }
    }

    /// <summary>The ordinary folder: shown in the navigation, with the images the window sets.</summary>
    public class CNormalDirectoryType : ITV4DirectoryType
    {
        private static readonly CNormalDirectoryType m_singelton = new CNormalDirectoryType();

        /// <summary>The shared instance.</summary>
        public static CNormalDirectoryType singelton
        {
            get { return m_singelton; }
        }

        /// <summary>Ordinary folders are offered in the navigation.</summary>
        public bool isInNavigation
        {
            get { return true; }
        }

        /// <summary>The image of a closed folder.</summary>
        public ImageSource closedFolderImage { get; set; }

        /// <summary>The image of an open folder.</summary>
        public ImageSource openFolderImage { get; set; }
    }

    /// <summary>The item of a directory node; the compiled database derives one with a view per directory.</summary>
    public class CTV4Directory : CDirectory
    {
        /// <summary>The SIF panel of the directory; null when it has none.</summary>
        public CSIFWrapper sif { get; protected set; }

        /// <summary>The directory shows its SIF panel.</summary>
        public override bool hasSIF
        {
            get { return sif != null; }
        }
    }

    /// <summary>The item of a separator node.</summary>
    public class CTV4Separator : CSeparator
    {
    }

    /// <summary>Shows a SIF panel, built by a function, in a view presenter.</summary>
    public class CSIFWrapper
    {
        private Func<FrameworkElement> m_builder;
        private FrameworkElement m_element;
        private CBaseViewContentPresenter m_presenter;

        /// <summary>Constructor: a_builder builds the panel from the current values.</summary>
        public CSIFWrapper(Func<FrameworkElement> a_builder)
        {
            m_builder = a_builder;
        }

        /// <summary>Puts the panel into the presenter.</summary>
        public void show(CBaseViewContentPresenter a_presenter)
        {
            if (m_presenter != null && m_presenter != a_presenter)
            {
                hide();
            }
            if (m_element == null)
            {
                m_element = m_builder();
            }
            m_presenter = a_presenter;
            m_presenter.Content = m_element;
        }

        /// <summary>Takes the panel out of its presenter.</summary>
        public void hide()
        {
            if (m_presenter != null && m_presenter.Content == m_element)
            {
                m_presenter.Content = null;
            }
            m_presenter = null;
        }

        /// <summary>Builds the panel again from the current values.</summary>
        public void updateToSIF()
        {
            m_element = m_builder();
            if (m_presenter != null)
            {
                m_presenter.Content = m_element;
            }
        }
    }
}
