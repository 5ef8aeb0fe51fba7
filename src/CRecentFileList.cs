/*
 * Keeps an in-memory list of up to 15 file paths, newest first, and stores it as one path per line
 * in user/assembly isolated storage. load replaces the list from storage, and openFile moves or
 * inserts a path at the top and then saves. Each change rebuilds the submenu set by setUpdateMenu,
 * and each item carries its path in Tag along with the supplied click handler. The storage file
 * name depends on the current database module key.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Collections.Specialized;

using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4
{
	static class CRecentFileList
	{
		static private readonly int MAX_COUNT = 15;
		static private MenuItem m_ParentMenuItem = null;
		static private RoutedEventHandler m_menuItemClick = null;
		static private StringCollection m_fileNames = new StringCollection();

		static public void load()
		{
			m_fileNames.Clear();

			try
			{
				// Any failure while reading is swallowed and keeps the lines read so far; the menu
				// is still rebuilt afterwards.
				IsolatedStorageFile store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
				if (store.FileExists(getFileName()) == true)
				{
					IsolatedStorageFileStream	stream		= new IsolatedStorageFileStream(getFileName(), FileMode.Open, FileAccess.Read, store);
					StreamReader				reader		= new StreamReader(stream);
					string						strLine;
					while ((strLine = reader.ReadLine()) != null)
					{
						if (strLine.Length > 0)
						{
							m_fileNames.Add(strLine);
						}
					}
					reader.Close();
				}
				store.Close();
			}
			catch (Exception)
			{
			}

			updatedCollection();
		}


		static public void openFile(string a_strFullPath)
		{
			int nIndex = -1;
			for (int i = 0; i < m_fileNames.Count; i++)			
			{
				// Paths match case-insensitively, so C:\A.txt and c:\a.txt count as one entry; the
				// newly given spelling replaces the old one at the top.
				if (m_fileNames[i].ToLowerInvariant() == a_strFullPath.ToLowerInvariant())
				{
					nIndex = i;
					break;
				}
			}
			if (nIndex < 0)
			{	//new node
				m_fileNames.Insert(0, a_strFullPath);
				// Only a new entry can grow the list, so trimming from the end drops the oldest
				// paths; a 16th file pushes out the last one.
				while (m_fileNames.Count > MAX_COUNT)
				{
					m_fileNames.RemoveAt(m_fileNames.Count - 1);
				}
			}
			else
			{	//bubble existing element
				m_fileNames.RemoveAt(nIndex);
				m_fileNames.Insert(0, a_strFullPath);
			}

			updatedCollection();
			save();
		}


		static public string[]	files
		{
			get
			{
				string[] astr	= new string[m_fileNames.Count];
				for (int i = 0; i < astr.Length; i++)
				{
					astr[i]		= m_fileNames[i];
				}

				return astr;
			}
		}


		static private void save()
		{
			using IsolatedStorageFile store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
			using IsolatedStorageFileStream	stream			= new IsolatedStorageFileStream(getFileName(), FileMode.Create, FileAccess.Write, store);
			using StreamWriter				writer			= new StreamWriter(stream);
			foreach (string strFullPath in m_fileNames)
			{
				writer.WriteLine(strFullPath);
			}
			writer.Close();
		}


		static private string	getFileName()
		{
			// Backslashes in the module key become underscores so the key forms one flat file
			// name, which gives each module its own list.
			return CProgramm.database.moduleFullKey.Replace("\\", "_") + "_recentFiles.txt";
		}


		static public void	setUpdateMenu(MenuItem a_ParentMenuItem, RoutedEventHandler a_MenuItemClick)
		{
			m_ParentMenuItem	= a_ParentMenuItem;
			m_menuItemClick		= a_MenuItemClick;
			updatedCollection();
		}


		static private void updatedCollection()
		{
			if (m_ParentMenuItem != null)
			{
				m_ParentMenuItem.Items.Clear();
				int nCount = 0;
				foreach(string strFullPath in m_fileNames)
				{
					nCount++;
					string strNumber = "_" + nCount.ToString();
					// Headers use access-key underscores: entries 1–9 get digits and later entries
					// get letters from A, so entry 12 gets "_C".
					if (nCount > 9)
					{
						strNumber = "_" + ((char)('A' + (nCount - 10))).ToString();
					}

					MenuItem newItem	= new MenuItem();
					newItem.Header		= strNumber + " - " + strFullPath;
					newItem.Tag			= strFullPath;
					newItem.Click		+= m_menuItemClick;

					m_ParentMenuItem.Items.Add(newItem);
				}
			}
		}

	}
}
