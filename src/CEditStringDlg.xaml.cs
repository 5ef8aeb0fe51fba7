/*
 * Lets the user edit a string parameter while keeping the text within the parameter's character
 * set and byte limit. For ASCII parameters the constructor builds a 256-entry table of allowed
 * codes, and both input handlers consult it. Non-ASCII parameters skip all character filtering.
 * Window_Loaded shows the allowed range and the current value. PreviewTextInput rejects disallowed
 * keystrokes. TextChanged then re-filters the whole text and trims it to the byte limit, which
 * also covers pasted text. OK writes the text back through setProcessed.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Interaction logic for CEditStringDlg.xaml
    /// </summary>
    public partial class CEditStringDlg : Window
    {
        /// <summary>
        /// The parameter being edited; it is read for type, range and limit, and written on OK.
        /// </summary>
        private CStringParameter m_parameter;
        /// <summary>
        /// Indexed by character code 0..255. It is only allocated for ASCII parameters and stays
        /// null otherwise, which is why every reader first checks stringType.
        /// </summary>
        private Boolean[] m_bAllowedChars;

        #region Constructors

        public CEditStringDlg ( CStringParameter a_parameter )
        {
            m_parameter = a_parameter;
            // Built before the window loads, since Window_Loaded and the input handlers read the
            // table.
            buildAllowedCharsArray();
            InitializeComponent();
            CGUIResourceManager.resourceManager.translateControl( this );
        }

        #endregion

        #region Methods

        /// <summary>
        /// Marks a code allowed only when the parameter accepts it and it lies in 32..126. Control
        /// codes and codes above 126 are rejected even if isCharInRange accepts them.
        /// </summary>
        private void buildAllowedCharsArray ()
        {
            if ( m_parameter.stringType == StringType.ASCII )
            {
                m_bAllowedChars = new Boolean[ 256 ];

                for ( int i = 0; i < 256; i++ )
                {
                    Boolean bIsAllowed = false;
                    if ( m_parameter.isCharInRange( (Char) i ) )
                    {
                        bIsAllowed = true;
                    }

                    if ( i < 32 )
                    {
                        bIsAllowed = false;
                    }
                    if ( i > 126 )
                    {
                        bIsAllowed = false;
                    }
                    m_bAllowedChars[ i ] = bIsAllowed;
                }
            }
        }

        #endregion


        #region Event callbacks

        private void Window_Loaded ( object sender, RoutedEventArgs e )
        {
            m_ctrlNameTextBox.Text = m_parameter.name;

            // Lists every allowed character in code order, then folds full runs into short forms.
            // With digits and capitals allowed, "0123456789ABC…Z" becomes "0..9ABC…Z" and then
            // "A..Z0..9", because each fold is prepended.
            String strRange = "";
            if ( m_parameter.stringType == StringType.ASCII )
            {
                for ( int i = 0; i < 256; i++ )
                {
                    if ( m_bAllowedChars[ i ] )
                    {
                        strRange += ( (Char) i ).ToString();
                    }
                }
                if ( strRange.Contains( @"0123456789" ) )
                {
                    strRange = @"0..9" + strRange.Replace( @"0123456789", @"" );
                }
                if ( strRange.Contains( @"ABCDEFGHIJKLMNOPQRSTUVWXYZ" ) )
                {
                    strRange = @"A..Z" + strRange.Replace( @"ABCDEFGHIJKLMNOPQRSTUVWXYZ", @"" );
                }
                if ( strRange.Contains( @"abcdefghijklmnopqrstuvwxyz" ) )
                {
                    strRange = @"a..z" + strRange.Replace( @"abcdefghijklmnopqrstuvwxyz", @"" );
                }

            }
            else
            {
                strRange = CGUIResourceManager.resourceManager.getString( "strUnicodeRange" );
            }
            m_ctrlRangeTextBox.Text = strRange;

            // MaxLength counts characters, not bytes; the exact byte limit is enforced in the
            // TextChanged handler.
            m_ctrlValueTextBox.MaxLength = m_parameter.maxStringByteLength;
            m_ctrlValueTextBox.Text = m_parameter.getProcessed();
            updateCharsLeft();


            m_ctrlValueTextBox.SelectAll();
            m_ctrlValueTextBox.Focus();
        }

        private void COKButton_Click ( object sender, RoutedEventArgs e )
        {
            m_parameter.setProcessed( m_ctrlValueTextBox.Text );
        }

        /// <summary>
        /// Rejects the whole input on the first bad character, with a beep. A character that is not
        /// allowed is still accepted when its other-case form is allowed. The TextChanged handler
        /// then swaps in that form.
        /// </summary>
        private void m_ctrlValueTextBox_PreviewTextInput ( object sender, TextCompositionEventArgs e )
        {
            if ( m_parameter.stringType != StringType.ASCII )
            {
                return;
            }

            if ( !e.Handled )
            {
                for ( int i = 0; i < e.Text.Length; i++ )
                {
                	Int32 iCharacter = e.Text[ i ];
                	Boolean bIsAllowed = false;
                	// Codes above 0xff would index past the 256-entry table, so they are refused
                	// before lookup.
                	if ( iCharacter > 0xff )
                	{
                		bIsAllowed = false;
                	}
                	else
                	{
                        if ( m_bAllowedChars[ iCharacter ] )
                        {
                            bIsAllowed = true;
                        }
                        else
                        {
                            if ( Char.IsLower( e.Text[ i ] ) )
                            {
                                iCharacter = Char.ToUpper( e.Text[ i ] );
                            }
                            else if ( Char.IsUpper( e.Text[ i ] ) )
                            {
                                iCharacter = Char.ToLower( e.Text[ i ] );
                            }

                            if ( iCharacter > 0xff )
                            {
                            	bIsAllowed = false;
                            }
                            else
                            {
                	            bIsAllowed = m_bAllowedChars[ iCharacter ];
                            }
                        }
                    }

                    if ( !bIsAllowed )
                    {
                        e.Handled = true;
                        System.Media.SystemSounds.Beep.Play();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the text character by character. For ASCII parameters it drops disallowed
        /// characters and replaces case-swapped ones with the allowed form. For example, if only
        /// capitals are allowed, typing "a" yields "A". After each append it checks the encoded
        /// byte count, and on overflow it removes the last character and stops. For example, with
        /// UTF-8 and a 3-byte limit, "aé€" becomes "aé".
        /// </summary>
        private void m_ctrlValueTextBox_TextChanged ( object sender, TextChangedEventArgs e )
        {
            Encoding encoding = getEncoding();

            // The caret is saved because assigning Text resets it; it is restored after the
            // rewrite.
            Int32 iCaretIndex = m_ctrlValueTextBox.SelectionStart;
            String strText = m_ctrlValueTextBox.Text;
            String strNewText = "";
            for ( int i = 0; i < strText.Length; i++ )
            {
                if ( m_parameter.stringType == StringType.ASCII )
                {
	                Int32 iCharacter = strText[ i ];
	                Boolean bIsAllowed = false;
	                if ( iCharacter > 0xff )
	                {
	                	bIsAllowed = false;
	                }
	                else
	                {
                        if ( m_bAllowedChars[ iCharacter ] )
                        {
                            bIsAllowed = true;
                        }
                        else
                        {
	                        if ( Char.IsLower( strText[ i ] ) )
	                        {
	                            iCharacter = Char.ToUpper( strText[ i ] );
	                        }
	                        else if ( Char.IsUpper( strText[ i ] ) )
	                        {
	                            iCharacter = Char.ToLower( strText[ i ] );
	                        }

	                        if ( iCharacter > 0xff )
	                        {
	                        	bIsAllowed = false;
	                        }
	                        else
	                        {
	                            bIsAllowed = m_bAllowedChars[iCharacter];
	                        }
                        }
                    }
	                if ( bIsAllowed )
	                {
	                    // iCharacter holds either the original code or its case-swapped form,
	                    // whichever passed the check.
	                    strNewText += ( (char) iCharacter ).ToString();
	                }
                }
                else
                {
                    strNewText += strText[ i ].ToString();
                }

                if ( encoding.GetByteCount( strNewText ) > m_parameter.maxStringByteLength )
                {
                    strNewText = strNewText.Substring( 0, strNewText.Length - 1 );
                    break;
                }
            }
            m_ctrlValueTextBox.Text = strNewText;


            updateCharsLeft();
            m_ctrlValueTextBox.SelectionStart = iCaretIndex;
        }

        /// <summary>
        /// Shows the remaining bytes in the current encoding. A limit of Int32.MaxValue leaves the
        /// label untouched.
        /// </summary>
        private void updateCharsLeft ()
        {
            if ( m_parameter.maxStringByteLength < Int32.MaxValue )
            {
                m_ctrlCharsLeftTextBlock.Text = "(" + ( m_parameter.maxStringByteLength - getEncoding().GetByteCount( m_ctrlValueTextBox.Text ) ) + ")";
            }
        }

        /// <summary>
        /// UTF16 maps to Encoding.Unicode, which is UTF-16 little-endian. Any other type throws, so
        /// TextChanged and updateCharsLeft fail for it.
        /// </summary>
        private Encoding getEncoding ()
        {
            switch ( m_parameter.stringType )
            {
                case StringType.ASCII:
                    return Encoding.ASCII;
                case StringType.UTF8:
                    return Encoding.UTF8;
                case StringType.UTF16:
                    return Encoding.Unicode;
                default:
                    throw new Exception( "Unknown stringType!" );
            }
        }

        #endregion
    }
}
