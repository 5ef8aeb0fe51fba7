/*
 * Edits the filename format string, a text made of literal characters and placeholders such as %T
 * or %1P. The check-box list holds one entry per placeholder: five fixed ones for type and date
 * parts, plus %nP for each filename parameter, numbered from 1. Edits to the text recompute the
 * preview and re-tick entries found in the text. Ticking an entry inserts its placeholder, and
 * unticking removes it. A guard flag stops those two paths from triggering each other. OK stores
 * the format, commits the enable check box and refreshes the filename.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using System.Globalization;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Interaction logic for CFileNameDlg.xaml
    /// </summary>
    public partial class CFileNameDlg : Window
    {
        /// <summary>
        /// True while updateListViewChecks sets isChecked, so the resulting Checked/Unchecked
        /// events do not edit the text.
        /// </summary>
        private Boolean m_bInUpdateListViewCheckes = false;

        public CFileNameDlg()
        {
            InitializeComponent();
            CGUIResourceManager.resourceManager.translateControl( this );

            m_ctrlParameterListBox.Items.Add( 
                new CFilenameParameterListBoxEntry() 
                { 
                    name = "%T = " + CGUIResourceManager.resourceManager.getString( "strFilenameType" ).Replace( "$TYPE$", CProgramm.database.moduleKey.Replace( "_", "__" ) ),
                    isChecked = false,
                    shortName = "%T"
                } );

            m_ctrlParameterListBox.Items.Add(
                new CFilenameParameterListBoxEntry()
                {
                    name = "%D = " + CGUIResourceManager.resourceManager.getString( "strFilenameDate" ).Replace( "$DATE$", DateTime.Now.ToString( "yyyy-MMM-dd", CultureInfo.InvariantCulture ) ),
                    isChecked = false,
                    shortName = "%D"
                } );
            m_ctrlParameterListBox.Items.Add(
                new CFilenameParameterListBoxEntry()
                {
                    name = "%y = " + CGUIResourceManager.resourceManager.getString( "strFilenameDate" ).Replace( "$DATE$", DateTime.Now.ToString( "yyyy", CultureInfo.InvariantCulture ) ),
                    isChecked = false,
                    shortName = "%y"
                } );
            m_ctrlParameterListBox.Items.Add(
                new CFilenameParameterListBoxEntry()
                {
                    name = "%m = " + CGUIResourceManager.resourceManager.getString( "strFilenameDate" ).Replace( "$DATE$", DateTime.Now.ToString( "MM", CultureInfo.InvariantCulture ) ),
                    isChecked = false,
                    shortName = "%m"
                } );
            m_ctrlParameterListBox.Items.Add(
                new CFilenameParameterListBoxEntry()
                {
                    name = "%d = " + CGUIResourceManager.resourceManager.getString( "strFilenameDate" ).Replace( "$DATE$", DateTime.Now.ToString( "dd", CultureInfo.InvariantCulture ) ),
                    isChecked = false,
                    shortName = "%d"
                } );

            // Placeholders for parameters are numbered in the order fileNameParameters yields
            // them.
            Int32 iParameterCounter = 1;
            foreach ( IBaseParameter parameter in CProgramm.database.currentMainTable.fileNameParameters )
            {
                m_ctrlParameterListBox.Items.Add(
                    new CFilenameParameterListBoxEntry()
                    {
                        name = "%"+iParameterCounter+"P = " + parameter.name,
                        isChecked = false,
                        shortName = "%" + iParameterCounter + "P"
                    } );
                iParameterCounter++;
            }

            m_ctrlFormattingTextBox.Text = CTV4ApplicationControlManager.applicationControlManager.filenameManager.getFormatString();
            updatePreview();
        }


        /// <summary>
        /// The format is stored before updateFilename runs, so the refreshed filename uses the new
        /// format.
        /// </summary>
        private void COKButton_Click( object sender, RoutedEventArgs e )
        {
            CTV4ApplicationControlManager.applicationControlManager.filenameManager.setFormatString( m_ctrlFormattingTextBox.Text );
            // Pushes the enable check box value to its bound source at this point.
            m_ctrlFilenameEnableCheckBox.GetBindingExpression( CheckBox.IsCheckedProperty ).UpdateSource();
            CTV4ApplicationControlManager.applicationControlManager.filenameManager.updateFilename();
        }

        private void m_ctrlFormattingTextBox_TextChanged( object sender, TextChangedEventArgs e )
        {
            updatePreview();
            updateListViewChecks();
        }

        /// <summary>
        /// An entry is ticked whenever its short name appears anywhere in the text.
        /// </summary>
        private void updateListViewChecks()
        {
            m_bInUpdateListViewCheckes = true;
            foreach ( CFilenameParameterListBoxEntry currentEntry in m_ctrlParameterListBox.Items )
            {
                currentEntry.isChecked = m_ctrlFormattingTextBox.Text.Contains( currentEntry.shortName );
            }
            m_bInUpdateListViewCheckes = false;
        }

        private void updatePreview()
        {
            m_ctrlPreviewTextBox.Text = CTV4ApplicationControlManager.applicationControlManager.filenameManager.getFilename( m_ctrlFormattingTextBox.Text );
        }

        private void CheckBox_Checked( object sender, RoutedEventArgs e )
        {
            if ( m_bInUpdateListViewCheckes )
            {
                return;
            }

            CFilenameParameterListBoxEntry currentEntry = ((CheckBox)sender).DataContext as CFilenameParameterListBoxEntry;
            // A check box created checked by its binding raises Checked too; a placeholder the
            // text already holds is not added again.
            if ( m_ctrlFormattingTextBox.Text.Contains( currentEntry.shortName ) )
            {
                return;
            }
            
            // Remember current caret position
            if ( m_ctrlFormattingTextBox.SelectionStart > 0 )
            {
                Int32 iCaretPosition = m_ctrlFormattingTextBox.SelectionStart;
                // Setting Text raises TextChanged, which refreshes the preview and re-syncs every
                // tick.
                m_ctrlFormattingTextBox.Text = m_ctrlFormattingTextBox.Text.Insert( iCaretPosition, currentEntry.shortName );
                m_ctrlFormattingTextBox.SelectionStart = ( iCaretPosition + currentEntry.shortName.Length );
            }
            else
            {
                m_ctrlFormattingTextBox.Text += currentEntry.shortName;
                m_ctrlFormattingTextBox.SelectionStart = m_ctrlFormattingTextBox.Text.Length;
            }

            m_ctrlFormattingTextBox.Focus();
        }

        private void CheckBox_Unchecked( object sender, RoutedEventArgs e )
        {
            if ( m_bInUpdateListViewCheckes )
            {
                return;
            }

            CFilenameParameterListBoxEntry currentEntry = ((CheckBox)sender).DataContext as CFilenameParameterListBoxEntry;
            // The caret goes to the first occurrence, but Replace removes every occurrence. For
            // example, "%T_%D" with %D unticked becomes "%T_" with the caret at 3.
            Int32 iIndex = m_ctrlFormattingTextBox.Text.IndexOf( currentEntry.shortName );
            if ( iIndex == -1 )
            {
                return;
            }

            m_ctrlFormattingTextBox.Text = m_ctrlFormattingTextBox.Text.Replace( currentEntry.shortName, "" );
            m_ctrlFormattingTextBox.SelectionStart = iIndex;
            m_ctrlFormattingTextBox.Focus();
        }

    }

    /// <summary>
    /// Class to hold a filename item with isCheck property
    /// </summary>
    public class CFilenameParameterListBoxEntry : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private Boolean m_bChecked;
        
        /// <summary>
        /// Display label, including the placeholder and its meaning.
        /// </summary>
        public String name { get; internal set; }

        /// <summary>
        /// Short name of the filename specialcharacter
        /// </summary>
        internal String shortName { get; set; }

        /// <summary>
        /// True if the name is in the filename format string, else false
        /// </summary>
        public Boolean isChecked 
        { 
            get
            {
                return m_bChecked;
            }
            // Raises PropertyChanged on every set, even when the value is unchanged, so the bound
            // check box always follows updateListViewChecks.
            set
            {
                m_bChecked = value;

                if ( PropertyChanged != null )
                {
                    PropertyChanged( this, new PropertyChangedEventArgs( "isChecked" ) );
                }
            }
        }
        
        public CFilenameParameterListBoxEntry()
        {
        }
    }

}
