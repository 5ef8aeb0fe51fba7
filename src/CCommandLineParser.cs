/*
 * Parses the program's command-line arguments into a dictionary of switches and a single file
 * name. Each property then reads from that dictionary. Switches start with "/" and are matched in
 * lower case. Some take the next argument as their value, and the rest are flags stored with a
 * null value. Any argument not starting with "/" becomes the file name. Several properties split a
 * value at its first colon. For "/db ABC:1.2", moduleKey is "ABC" and version is "1.2".
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace IXRIRIO.View4
{
    internal class CCommandLineParser
    {
        
        private string[] m_strArgs;
        private string m_strFileName;

        private Dictionary<string, string> m_argDict = new Dictionary<string, string>();


        public CCommandLineParser(string[] a_strArgs)
        {
            m_strArgs = a_strArgs;
 
            for (int n = 0; n < a_strArgs.Length; n++)
            {
                // Only the switch is lowercased and trimmed. The value that follows keeps its
                // original text and casing.
                string Arg = a_strArgs[n].ToLowerInvariant().Trim();

                if (Arg.StartsWith("/"))
                {
                    switch (Arg)
                    {
                        case "/db":
                        case "/u":
                        case "/export":
                        case "/save":
                        case "/a":
                        case "/cdkey":
                        case "/l":
                        case "/waitforprocessexit":
                        {
                            // A value switch given as the last argument has no value and is not
                            // recorded, so hasArgument and getArgument treat it as absent.
                            if (n+1==a_strArgs.Length)
                            { 
                                break;
                            }
                            // The next argument is used as the value even if it starts with "/",
                            // and n++ skips it. If a switch appears twice, the later value wins.
                            m_argDict[a_strArgs[n].ToLowerInvariant().Trim()] = a_strArgs[n+1];
                            n++;
                            break;
                        }
                        case "/r":
                        case "/w":  
                        case "/p":
                        case "/pdlg":
                        case "/s":
                        case "/e":
                        case "/compiledatabaseinmain":
                        case "/deleteloadedfile":
                        case "/exception":
                        case "/nosplash":
                        case "/removedatabaseinmain":
                        case "/forcesoftwarerendering":
                        {
                            // Flags map to null, so code must test them with hasArgument, not
                            // getArgument.
                            m_argDict[a_strArgs[n].ToLowerInvariant().Trim()] = null;
                            break;
                        }

                    }
                }
                else
                {
                    // Each non-switch argument overwrites the previous one, so the last one
                    // becomes the file name.
                    m_strFileName = a_strArgs[n];
                }


            }
        }

        public string moduleKey
        {
            get
            {
                string tmpArg = getArgument("/db");

                if (tmpArg == null)
                {
                    return null;
                }

                if (tmpArg.Contains(':'))
                {
                    return tmpArg.Substring(0, tmpArg.IndexOf(':'));
                }
                else
                {
                    return tmpArg;
                }
            }
        }

        public string version
        {
            get
            {
                string tmpArg = getArgument("/db");

                if (tmpArg == null)
                {
                    return null;
                }

                if (tmpArg.Contains(':'))
                {
                    // Without a colon, the whole /db value is the module key and version is null.
                    return tmpArg.Substring(tmpArg.IndexOf(':') + 1);
                }

                return null;
            }
        }



        public bool invisible
        {
            get { return hasArgument("/s") || hasArgument("/e"); }
        }

        public bool read
        {
            get {  return hasArgument("/r"); }
        }

        public bool exception
        {
            get { return hasArgument("/exception"); }
        }

        public bool write
        {
            get { return hasArgument("/w"); }
        }

        public string userLevel
        {
            get
            {
                String tmpUL = getArgument("/u");
                if (tmpUL == null)
                {
                    return null;
                }

                if (tmpUL.Contains(':'))
                {
                    return tmpUL.Substring(0, tmpUL.IndexOf(':'));
                }
                else
                {
                    return tmpUL;
                }
            }
        }

        public string userLevelPassword
        {
            get
            {
                String tmpUL = getArgument("/u");
                if (tmpUL == null)
                {
                    return null;
                }

                if (tmpUL.Contains(':'))
                {
                    // The password is everything after the first colon, so it may contain colons
                    // itself. For "/u admin:p:w" it is "p:w".
                    return tmpUL.Substring(tmpUL.IndexOf(':')+1);
                }
                else
                {
                    return null;
                }
            }
        }


        public string exportFileName
        {
            get { return getArgument("/export"); }
        }

        public string saveFileName
        {
            get { return getArgument("/save"); }
        }

        public string language
        {
            get { return getArgument("/l"); }

        }

        public bool print
        {
            // /pdlg also counts as printing. printWithDialog then tells the two apart.
            get { return hasArgument("/p") || hasArgument("/pdlg"); }

        }

        public bool printWithDialog
        {
            get { return hasArgument("/pdlg"); }
        }

        public bool compileDatabaseInMain
        {
            get { return hasArgument("/compiledatabaseinmain"); }
        }

        public bool noSplash
        {
            get { return hasArgument("/nosplash"); }
        }

        public bool deleteLoadedFile
        {
            get { return hasArgument("/deleteloadedfile"); }
        }

        public bool removeDatabaseInMain
        {
            get { return hasArgument("/removedatabaseinmain"); }
        }

        public bool forceSoftwareRendering
        {
            get { return hasArgument("/forcesoftwarerendering"); }
        }


        public string waitForProcessExit
        {
            get { return getArgument("/waitforprocessexit"); }

        }

        public string cdkey
        {
            get { return getArgument("/cdkey"); }
        }

        public bool deleteAll
        {
            get
            {
                // The value is kept as given, so this comparison is case-sensitive and only
                // "deleteAll" exactly matches.
                return getArgument("/a") == "deleteAll";
            }
        }

        public string fileName
        {
            get { return m_strFileName; }
        } 

        /// <summary>
        /// Returns null both for a missing switch and for a flag switch.
        /// </summary>
        private string getArgument(string a_strParameterName)
        {
            if (m_argDict.ContainsKey(a_strParameterName))
            {
                return m_argDict[a_strParameterName];
            }
            else
            {
                return null;
            }
        }

        private bool hasArgument(string a_strParameterName)
        {
            return m_argDict.ContainsKey(a_strParameterName);
        }


    }
}
