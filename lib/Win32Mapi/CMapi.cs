using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace IXRIRIO.Win32Mapi
{
    /// <summary>
    /// Sends files by e-mail through Simple MAPI: the user's mail program opens a new mail with them.
    /// </summary>
    public class CMapi
    {
        /// <summary>
        /// The field order and types follow Simple MAPI's MapiMessage, because the class is
        /// marshaled sequentially. Being a class, it is passed to MAPISendMail by reference, with
        /// its strings sent as ANSI text.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class CMapiMessage
        {
            public int m_nReserved;
            public string m_strSubject;
            public string m_strNoteText;
            public string m_strMessageType;
            public string m_strDateReceived;
            public string m_strConversationID;
            public int m_nFlags;
            public IntPtr m_originator;
            public int m_nRecipCount;
            public IntPtr m_recips;
            public int m_nFileCount;
            public IntPtr m_files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class CMapiFileDesc
        {
            public int m_nReserved;
            public int m_nFlags;
            /// <summary>
            /// In Simple MAPI, a position of -1 means the attachment is not placed in the message
            /// text.
            /// </summary>
            public int m_nPosition = -1;
            public string m_strPathName;
            public string m_strFileName;
            public IntPtr m_fileType;
        }

        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;
        private const int MAPI_USER_ABORT = 1;

        private static readonly string[] m_strErrors =
        {
            "OK", "User abort", "General MAPI failure", "MAPI login failure", "Disk full", "Insufficient memory",
            "Access denied", "-", "Too many sessions", "Too many files", "Too many recipients", "Attachment not found",
            "Attachment open failure", "Attachment write failure", "Unknown recipient", "Bad recipient type",
            "No messages", "Invalid message", "Text too large", "Invalid session", "Type not supported",
            "Ambiguous recipient", "Message in use", "Network failure", "Invalid edit fields", "Invalid recipients",
            "Not supported"
        };

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr a_session, IntPtr a_hwnd, CMapiMessage a_message, int a_nFlags, int a_nReserved);

        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();

        private List<string> m_strAttachments = new List<string>();
        private string m_strError = "";

        /// <summary>
        /// Adds a file to the mail.
        /// </summary>
        public void Attach(string a_strFilePath)
        {
            m_strAttachments.Add(a_strFilePath);
        }

        /// <summary>
        /// Opens the mail program with a new mail holding the attachments. False on failure, see Error();
        /// a mail the user discards is no failure.
        /// </summary>
        public bool sendAttachmentEMail()
        {
            int nSize = Marshal.SizeOf(typeof(CMapiFileDesc));
            // At least one byte is allocated, so a mail without attachments still gets a valid
            // block for the finally to free. For example, with 3 files the block is 3 * nSize
            // bytes.
            CMapiMessage message = new CMapiMessage { m_nFileCount = m_strAttachments.Count, m_files = Marshal.AllocHGlobal(Math.Max(1, nSize * m_strAttachments.Count)) };
            try
            {
                for (int i = 0; i < m_strAttachments.Count; i++)
                {
                    CMapiFileDesc file = new CMapiFileDesc { m_strPathName = m_strAttachments[i], m_strFileName = Path.GetFileName(m_strAttachments[i]) };
                    // The block from AllocHGlobal holds no earlier structure, hence false. The
                    // strings copied here are released by DestroyStructure in the finally.
                    Marshal.StructureToPtr(file, message.m_files + i * nSize, false);
                }
                // With a zero session and MAPI_LOGON_UI, MAPI logs on itself and may ask the user.
                // MAPI_DIALOG opens the compose window instead of sending.
                int nResult = MAPISendMail(IntPtr.Zero, GetActiveWindow(), message, MAPI_DIALOG | MAPI_LOGON_UI, 0);
                // Codes 0 to 26 index the text table; any other code gives "MAPI error n".
                m_strError = nResult >= 0 && nResult < m_strErrors.Length ? m_strErrors[nResult] : "MAPI error " + nResult;
                return nResult == 0 || nResult == MAPI_USER_ABORT;
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException || e is BadImageFormatException)
            {
                m_strError = e.Message;
                return false;
            }
            finally
            {
                for (int i = 0; i < m_strAttachments.Count; i++)
                {
                    Marshal.DestroyStructure(message.m_files + i * nSize, typeof(CMapiFileDesc));
                }
                Marshal.FreeHGlobal(message.m_files);
            }
        }

        /// <summary>
        /// The text of the last result.
        /// </summary>
        public string Error()
        {
            return m_strError;
        }
    }
}
