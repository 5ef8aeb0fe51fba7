using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using IXRIRIO.CoreDatabaseLogic;

using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4
{
	public partial class CUserLevelDlg : Window
	{
		const int IXRIRIO_USER_CODE		= 0x39EFCB;	// 3.796.939
		/// <summary>
		/// SHA-1 over UTF-8 of module key, level as decimal text, password and salt. Only the first
		/// 8 hash bytes are kept, giving 16 uppercase hex characters. A null password hashes the
		/// same as an empty one.
		/// </summary>
		public static string encryptPassword(string a_strPassword, int a_nLevel, int a_nDongleSalt)
		{
			if (a_strPassword == null)
			{
				a_strPassword = "";
			}
			System.Security.Cryptography.SHA1 sha1 = System.Security.Cryptography.SHA1.Create();
			// The salt is split into two 16-bit halves, each becoming one char. For example,
			// 0x00010002 gives the chars U+0001 and U+0002.
			int nSaltHigh			= a_nDongleSalt >> 16;
			int nSaltLow			= a_nDongleSalt & ((1 << 16) - 1);
			char saltPrefixHigh		= (char)nSaltHigh;
			char saltPrefixLow		= (char)nSaltLow;
			string strSalt			= new string(saltPrefixHigh, 1);
			strSalt				   += saltPrefixLow;
			// A zero salt adds no characters, so the hash then depends only on key, level and
			// password.
			if (a_nDongleSalt == 0)
			{
				strSalt				= "";
			}
			byte[] hash				= sha1.ComputeHash(Encoding.UTF8.GetBytes(CProgramm.database.moduleKey + a_nLevel.ToString() + a_strPassword + strSalt));
			string computedHash		= "";
			for (int i = 0; i < 8; i++)
			{
				computedHash	   += hash[i].ToString("X2");
			}
			return computedHash;
		}
		private int		m_nUsedSalt;
		private System.Windows.Threading.DispatcherTimer m_DongleUpdateTimer;
		public CUserLevelDlg()
		{
			InitializeComponent();
			CGUIResourceManager.resourceManager.translateControl(this);

			initCombobox();

			string strLevelName		= m_ctrlUserLevelComboBox.Text;
			updateEnablePasswordControl(strLevelName);
			updateEnableOKButton(strLevelName);

			this.IsVisibleChanged	+= new DependencyPropertyChangedEventHandler(CUserLevelDlg_IsVisibleChanged);
		}

		void CUserLevelDlg_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (IsVisible)
			{
				// This DispatcherTimer constructor starts the timer at once. Every 2 seconds the
				// OK state is re-checked, so a dongle being plugged in or removed takes effect
				// without typing.
				m_DongleUpdateTimer					= new System.Windows.Threading.DispatcherTimer(TimeSpan.FromSeconds(2.0), System.Windows.Threading.DispatcherPriority.Normal, new EventHandler(updateSalts), Dispatcher);
			}
			else
			{
				m_DongleUpdateTimer.Stop();
			}
		}

		void updateSalts(object sender, EventArgs args)
		{
			string strLevelName	= m_ctrlUserLevelComboBox.Text;
			updateEnableOKButton(strLevelName);
		}

		public void setUserLevelName(string a_strUserLevelName)
		{
			m_ctrlUserLevelComboBox.Text = a_strUserLevelName;
		}

		/// <summary>
		/// The result always starts with 0, followed by each distinct salt from accepted dongles.
		/// The 0 entry lets a hash stored with no salt still match. The API is released in finally
		/// even if a read throws.
		/// </summary>
		internal static int[] getDongleSalts()
		{
			CMatrixPInvoke.Init_MatrixAPI();
			try
			{
				short	nDongleCount		= CMatrixPInvoke.Dongle_Count(85);
				System.Collections.Generic.List<int> lstAllSalts	= new System.Collections.Generic.List<int>();
				lstAllSalts.Add(0);
				for (short nDevice = 0; nDevice < nDongleCount; nDevice++)
				{
					int[] anDongleData = new int[16];
					short nBytesRead = CMatrixPInvoke.Dongle_ReadData(IXRIRIO_USER_CODE, anDongleData, (short)anDongleData.Length, nDevice, 85);
					// A dongle is accepted only if the read returns one less than the buffer
					// length and word 0 holds the expected value. Words 1 to 15 are salts, and
					// duplicates are skipped.
					if ((nBytesRead == anDongleData.Length-1) && (anDongleData[0] == 666140))
					{
						for (int i = 1; i < 16; i++)
						{
							if (!lstAllSalts.Contains(anDongleData[i]))
							{
								lstAllSalts.Add(anDongleData[i]);
							}
						}
					}
				}
				return lstAllSalts.ToArray();
			}
			finally
			{
				CMatrixPInvoke.Release_MatrixAPI();
			}
		}

		/// <summary>
		/// Level 0 needs no password, and an unknown level (-1) disables OK. Otherwise the password
		/// is tried with every salt, and the first salt that matches is kept in m_nUsedSalt.
		/// </summary>
		private void updateEnableOKButton(string a_strLevelName)
		{
			bool		bPasswordOk		= false;
			int			nLevelID		= getUserLevelID(a_strLevelName);
			if (nLevelID >= 0)
			{
				if (nLevelID == 0)
				{
					bPasswordOk			= true;
				}
				else
				{
					string strRealHash				= IXRIRIO.TrovisView4SettingsManager.CSettingsManager.getUserLevelPassword(CProgramm.database.moduleFullKey, nLevelID);
					int[] anDongleSalts			= getDongleSalts();
					foreach (int nDongleSalt in anDongleSalts)
					{
						string strCalculatedHash		= encryptPassword(m_ctrlPasswordBox.Password, nLevelID, nDongleSalt);
						if (strCalculatedHash == strRealHash)
						{
							m_nUsedSalt				= nDongleSalt;
							bPasswordOk			= true;
							break;
						}
					}
				}
			}
			m_ctrlOKButton.IsEnabled	= bPasswordOk;

			m_ctrlChangePasswordExpander.IsEnabled = bPasswordOk;
			// The expander is collapsed only on failure, so a successful check keeps the user's
			// expanded state.
			if (!bPasswordOk)
			{
				m_ctrlChangePasswordExpander.IsExpanded = bPasswordOk;
			}
		}

		/// <summary>
		/// Returns -1 for a null, empty or unmatched name. Matching is exact and case-sensitive.
		/// names and ids are read as parallel arrays by index.
		/// </summary>
		private int getUserLevelID(string a_strLevelName)
		{
			if (!string.IsNullOrEmpty(a_strLevelName))
			{
				string[] strArrayLevelNames = CProgramm.database.currentLevelTable.names;
				int[] nArrayLevelID = CProgramm.database.currentLevelTable.ids;
				for (int nIndex = 0; nIndex < strArrayLevelNames.Length; nIndex++)
				{
					if (strArrayLevelNames[nIndex] == a_strLevelName)
					{
						return nArrayLevelID[nIndex];
					}
				}
			}
			return -1;
		}

		private bool updateEnablePasswordControl(string a_strLevelName)
		{
			bool bRetVal = false;

			int nLevelID = getUserLevelID(a_strLevelName);
			if (nLevelID >= 0)
			{
				if (nLevelID == 0)
				{
					bRetVal		= false;
				}
				else
				{
					bRetVal		= true;
				}
			}

			// Focus moves to the password box only when the group goes from disabled to enabled.
			// Every other path clears the typed password, including a switch between two protected
			// levels.
			if (!m_ctrlPasswordGroupBox.IsEnabled && bRetVal)
			{
				m_ctrlPasswordGroupBox.IsEnabled = true;
				m_ctrlPasswordBox.Focus();
			}
			else
			{
				m_ctrlPasswordGroupBox.IsEnabled = bRetVal;
				m_ctrlPasswordBox.Password = "";
			}
			return bRetVal;
		}

		private void initCombobox()
		{
			m_ctrlUserLevelComboBox.Items.Clear();

			int nIndex = 0;
			int nSelectedIndex = -1;
			// nIndex counts every level, hidden ones included, so it stays aligned with names.
			// nSelectedIndex is a combo position, which skips hidden levels.
			foreach (int nLevelID in CProgramm.database.currentLevelTable.ids)
			{
				if (CProgramm.database.currentLevelTable.isVisible(nLevelID))
				{
					string strLevelName = CProgramm.database.currentLevelTable.names[nIndex];
					if (nLevelID == CProgramm.database.userLevel)
					{
						nSelectedIndex = m_ctrlUserLevelComboBox.Items.Count;
					}

					m_ctrlUserLevelComboBox.Items.Add(strLevelName);
				}
				++nIndex;
			}

			// The current level is hidden and so not in the list; it is selected by name instead.
			if (nSelectedIndex < 0)
			{
				m_ctrlUserLevelComboBox.SelectedItem = CProgramm.database.currentLevelTable.names[Array.IndexOf(CProgramm.database.currentLevelTable.ids, CProgramm.database.userLevel)];
			}
			else
			{
				m_ctrlUserLevelComboBox.SelectedIndex = nSelectedIndex;
			}
		}

		private void m_ctrlUserLevelComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// During SelectionChanged, Text can still show the previous item, so SelectedValue is
			// preferred.
			string strLevelName	= (m_ctrlUserLevelComboBox.SelectedValue != null) ? m_ctrlUserLevelComboBox.SelectedValue.ToString() : m_ctrlUserLevelComboBox.Text;
			updateEnablePasswordControl(strLevelName);
			updateEnableOKButton(strLevelName);
		}

		private void m_ctrlUserLevelComboBox_KeyUp(object sender, KeyEventArgs e)
		{
			string strLevelName = m_ctrlUserLevelComboBox.Text;

			updateEnablePasswordControl(strLevelName);
			updateEnableOKButton(strLevelName);
		}

		private void COKButton_Click(object sender, RoutedEventArgs e)
		{
			string strUserLevelText		= m_ctrlUserLevelComboBox.Text;
			CProgramm.database.userLevel	= getUserLevelID(strUserLevelText);
		}

		private void m_ctrlPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
		{
			string strLevelName = m_ctrlUserLevelComboBox.Text;

			updateEnableOKButton(strLevelName);
		}

		private void m_ctrlChangePasswordButton_Click(object sender, RoutedEventArgs e)
		{
			if (m_ctrlNewPasswordBox.Password != m_ctrlNewPasswordBox2.Password)
			{
				CMessageBox.Show(CGUIResourceManager.resourceManager.getString("strNewPasswordsNotEqual"), CGUIResourceManager.resourceManager.getString("strNewPasswordsNotEqualDesc"), CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				return;
			}

			string strLevelName = m_ctrlUserLevelComboBox.Text;
			// The new password uses the salt that matched the current one, or 0 if none has
			// matched yet.
			string strNewPassword	= encryptPassword(m_ctrlNewPasswordBox.Password, getUserLevelID(strLevelName), m_nUsedSalt);

			IXRIRIO.TrovisView4SettingsManager.CSettingsManager.setUserLevelPassword(CProgramm.database.moduleFullKey, getUserLevelID(strLevelName), strNewPassword);

			updateEnableOKButton(strLevelName);

			m_ctrlNewPasswordBox.Password = "";
			m_ctrlNewPasswordBox2.Password = "";
		}

		internal void setPassword(String a_strPassword)
		{
			m_ctrlPasswordBox.Password = a_strPassword;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (!m_ctrlPasswordBox.IsEnabled)
			{
				m_ctrlUserLevelComboBox.Focus();
			}
		}
	}
}
