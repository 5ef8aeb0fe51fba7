/*
 * Presents one tree node as a list-view group header that bound views observe through
 * PropertyChanged. The header text comes from a separator's current-language name or a directory's
 * name, and only separators can be renamed. Whether the header shows an expander depends on that
 * text and on the flag set by setGroupItemRef and clearGroupItemRef. When there is no expander,
 * isExpanded reads true, so the group is shown open.
 */
using System;

using System.ComponentModel;

using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;

namespace IXRIRIO.View4
{
	public class CListViewGroupDesc : INotifyPropertyChanged
	{
		internal CListViewGroupDesc(IBaseTreeNode a_TreeNode)
		{
			this.m_TreeNode	= a_TreeNode;
			this.isExpanded = true;
		}


		/// <summary>
		/// Marks the node as referenced by a group item; until this is called, hasExpander is
		/// false. No change event is raised here, so views see the effect only when they re-read
		/// hasExpander or isExpanded.
		/// </summary>
		internal void setGroupItemRef()
		{
			this.m_bRefCount	= true;
		}


		internal void clearGroupItemRef()
		{
			this.m_bRefCount	= false;
		}


		//never remove this event! it is used to pass the changes into the ViewModel
		public event PropertyChangedEventHandler PropertyChanged;


		internal IBaseTreeNode treeNode
		{
			get
			{
				return this.m_TreeNode;
			}
		}


		public String name
		{
			get
			{
				if (m_TreeNode.treeItemType == TTreeItemTypes.TTI_SEPARATOR)
				{
					CTV4Separator	sep	= (CTV4Separator)m_TreeNode.treeItemSeparator;
					return sep.currentLanguageName;
				}
				return m_TreeNode.treeItemDirectory.name;
			}
			set
			{
				// Only separators can be renamed; for any other node type the setter throws
				// InvalidOperationException.
				if (m_TreeNode.treeItemType == TTreeItemTypes.TTI_SEPARATOR)
				{
					CTV4Separator sep = (CTV4Separator)m_TreeNode.treeItemSeparator;
					sep.currentLanguageName = value;
					
					// A null or empty name removes the expander, so the stored state is reset to
					// open; if a name is given again later, the group reappears expanded.
					if (String.IsNullOrEmpty(value))
					{
						this.isExpanded = true;
					}
					
					//update everything
					if (this.PropertyChanged != null)
					{
						this.PropertyChanged(this, new PropertyChangedEventArgs("name"));
					}
					if (this.PropertyChanged != null)
					{
						this.PropertyChanged(this, new PropertyChangedEventArgs("hasExpander"));
					}
					return;
				}
				throw new InvalidOperationException();
			}
		}


		public bool isNameEditable
		{
			get
			{
				return ((m_TreeNode.treeItemType == TTreeItemTypes.TTI_SEPARATOR) && ((CTV4Separator)m_TreeNode.treeItemSeparator).isNameEditable);
			}
		}


		public bool hasExpander
		{
			get
			{
				if (this.name == null)
				{
					return false;
				}

				if (this.m_bRefCount == false)
				{	//this is required to calculate the column header
					return false;
				}

				// Whitespace-only names count as empty: for "  ", Trim() leaves length 0, so no
				// expander is shown.
				return (this.name.Trim().Length != 0);
			}
		}


		public bool isInEditMode
		{
			get
			{
				return m_bIsInEditMode;
			}
			set
			{
				if (m_bIsInEditMode != value)
				{
					m_bIsInEditMode	= value;
					if (this.PropertyChanged != null)
					{
						this.PropertyChanged(this, new PropertyChangedEventArgs("isInEditMode"));
					}
				}
			}
		}

		public int selectionStart
		{
			get
			{
				return m_nSelectionStart;
			}
			set
			{
				if (m_nSelectionStart != value)
				{
					m_nSelectionStart = value;
					if (this.PropertyChanged != null)
					{
						this.PropertyChanged(this, new PropertyChangedEventArgs("selectionStart"));
					}
				}
			}
		}

		public int selectionLength
		{
			get
			{
				return m_nSelectionLength;
			}
			set
			{
				if (m_nSelectionLength != value)
				{
					m_nSelectionLength = value;
					if (this.PropertyChanged != null)
					{
						this.PropertyChanged(this, new PropertyChangedEventArgs("selectionLength"));
					}
				}
			}
		}


		public bool isExpanded
		{
			get
			{
				// Without an expander the group reports open whatever m_bIsExpanded holds; the
				// stored value is kept and takes effect again once an expander appears.
				if (this.hasExpander == false)
				{
					return true;
				}
				return m_bIsExpanded;
			}
			set
			{
				if (m_bIsExpanded != value)
				{
					m_bIsExpanded = value;
					if (this.PropertyChanged != null)
					{
						this.PropertyChanged(this, new PropertyChangedEventArgs("isExpanded"));
					}
				}
			}
		}


		private bool m_bRefCount			= false;
		private IBaseTreeNode m_TreeNode	= null;
		private bool m_bIsInEditMode		= false;
		private bool m_bIsExpanded			= true;

		private int m_nSelectionStart		= 0;
		private int m_nSelectionLength		= 0;


	}
}
