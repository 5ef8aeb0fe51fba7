/*
 * Turns a module's XML database into a compiled assembly and returns an initialized database
 * object created from it, reusing earlier build output where it is still current. compile first
 * tries a copy next to the running executable, then a per-user folder under local application
 * data, and regenerates source and DLL only when checkInfoFile reports the recorded state as
 * stale. After each build a ".info" file stores three lines: the compiler assembly version, the
 * XML file's last-write time and the debug flag. checkInfoFile reads them back in that same order,
 * so the writer and the reader must change together.
 */
using System;
using IXRIRIO.TrovisView4Logic;
using System.Reflection;
using System.IO;
using System.Reflection.Emit;
using System.Xml.XPath;
using System.Globalization;
using System.Diagnostics;
using IXRIRIO.TroDatabaseCompiler;
using IXRIRIO.TrovisView4SettingsManager;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Compiles the database for the selected module.
    /// </summary>
    internal static class CTV4DatabaseCompiler
    {

        /// <summary>
        /// Compiles the module database and returns an instance of it.
        /// </summary>
        /// <param name="a_strFullModulePath">Module path string.</param>
        /// <param name="a_bCreateInMainPath">Path of the compiled module database. Especially used for module developers: Create the compiled Database file in the TV4 main directory.</param>
        internal static CTV4BaseDatabase compile(string a_strFullModulePath, bool a_bCreateInMainPath)
        {
            bool bLoadedFromMain = false;
            Assembly assembly;

            //Compiler.Version property changed to [Assembly Version] for *.info Compatibility
            string strCompilerVersion = typeof(IXRIRIO.TroDatabaseCompiler.CCompiler).Assembly.GetName().Version.ToString();

            // The XML file is the module database name plus ".xml", inside the directory
            // CSettingsManager returns for the module; the second argument passed is the negation
            // of a_bCreateInMainPath.
            string strXmlDatabasePath = Path.Combine(CSettingsManager.getModuleDirectory(a_strFullModulePath,!a_bCreateInMainPath), CSettingsManager.getModuleDatabaseName(a_strFullModulePath) + ".xml");
			
			
            //In TV4 Main path:
            string strCompiledCodeMainPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            // The base path has no extension; ".info", ".cs" and ".dll" are appended to it later.
            strCompiledCodeMainPath = Path.Combine(strCompiledCodeMainPath, CSettingsManager.getModuleDatabaseName(a_strFullModulePath));            
			
			
            // The copy in the main directory is used only when its info file matches and no
            // main-path rebuild was requested; Assembly.Load resolves it by assembly name, not by
            // file path.
            if(checkInfoFile(strXmlDatabasePath, strCompiledCodeMainPath) && a_bCreateInMainPath == false)
            {//Database is up to date in main directory
                assembly = Assembly.Load(CSettingsManager.getModuleDatabaseName(a_strFullModulePath));
                bLoadedFromMain = true;
            }
            else
            {//Check if in AppData\local directory its up to date:
                // Default output folder for compiled databases when not building into the main
                // directory.
                string strCompiledCodePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IXRIRIO AG\\TROVIS-VIEW 4");
                //Update Database in MainPath
                if (a_bCreateInMainPath == true)
                {
                    // In main-path mode the output goes next to the executable instead of into the
                    // per-user folder.
                    strCompiledCodePath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                }
				
                //Create AppData path
                if (Directory.Exists(strCompiledCodePath) == false)
                {
                    Directory.CreateDirectory(strCompiledCodePath);
                }
                strCompiledCodePath = Path.Combine(strCompiledCodePath, CSettingsManager.getModuleDatabaseName(a_strFullModulePath));
				
				
                // Main-path mode always recompiles, even when the info file says the output is
                // current.
                if (checkInfoFile(strXmlDatabasePath, strCompiledCodePath) == false || a_bCreateInMainPath == true)
                {//File is not up to date
                    //Compile code    
                    CCompiler compiler = new CCompiler(CCompiler.TargetPlatform.DotNet);
                    compiler.loadXml(strXmlDatabasePath);

                    //Generating source file
                    try
                    {
                        compiler.generateSourceCode(strCompiledCodePath + ".cs", new string[] { "TrovisView4Logic", "TV4Interfaces" },
                            strCompilerVersion, false);
                    }
                    catch (IOException e)
                    {
                        // Wraps the IOException so the user sees a message about other running
                        // instances, while the original exception is kept as the inner exception.
                        throw new IOException("Unable to compile the database. Maybe an other instance of TROVIS-VIEW 4 is running. Please close all instances and try again.", e);
                    }
                    // The info file is written only after compileToFile returns, so if compiling
                    // throws, the new XML timestamp is never recorded.
                    compiler.compileToFile(CApplicationConfig.debug);
                    StreamWriter infoFile = File.CreateText(strCompiledCodePath + ".info");
                    try
                    {
                        infoFile.WriteLine(strCompilerVersion);
                        DateTime xmlDate = File.GetLastWriteTime(strXmlDatabasePath);
                        // The round-trip "o" format keeps the full tick precision and the DateTime
                        // kind, so ParseExact in checkInfoFile can return a value equal to the
                        // file time.
                        infoFile.WriteLine(xmlDate.ToString("o", CultureInfo.InvariantCulture));
                        infoFile.WriteLine(CApplicationConfig.debug.ToString());
                    }
                    finally
                    {
                        infoFile.Close();
                    }

                    // In main-path mode the generated source is removed and null is returned, so
                    // the caller gets no database instance; in the per-user folder the ".cs" file
                    // is left in place.
                    if (a_bCreateInMainPath == true)
                    {//Delete generated .cs file
                        File.Delete(strCompiledCodePath + ".cs");
                        return null;
                    }
                }
                //Load generated dll binary
                assembly = System.Reflection.Assembly.LoadFile(strCompiledCodePath + ".dll");
            }

            //Initialize database
            CTV4BaseDatabase dbInstance = (CTV4BaseDatabase)assembly.CreateInstance("IXRIRIO.CompiledDatabase.CDatabase");
            // loadedFromMainPath is true only when the assembly came from the first branch by
            // name.
            dbInstance.init();
            dbInstance.loadedFromMainPath = bLoadedFromMain;
            dbInstance.setXMLFileName(strXmlDatabasePath);
            return dbInstance;
        }

        /// <summary>
        /// Returns true only when the ".info" file exists, can be read and parsed, and all three
        /// stored values match the current ones; every other case returns false.
        /// </summary>
        private static bool checkInfoFile(string a_strDatabasePath, string a_strCompiledCodePath)
        {
            //Compiler.Version property changed to [Assembly Version] for *.info Compatibility
            string strCompilerVersion = typeof(IXRIRIO.TroDatabaseCompiler.CCompiler).Assembly.GetName().Version.ToString();
            bool bCodeUpToDate = false;
            if (File.Exists(a_strCompiledCodePath + ".info"))
            {
                StreamReader infoFile = File.OpenText(a_strCompiledCodePath + ".info");

                try
                {
                    string strVersion = infoFile.ReadLine();
                    string strXmlDate = infoFile.ReadLine();
                    string strDebugFlag = infoFile.ReadLine();
                    // A missing line yields null, and ParseExact or Boolean.Parse then throw; the
                    // catch below turns that into false.
                    DateTime xmlDateSaved = DateTime.ParseExact(strXmlDate, "o", CultureInfo.InvariantCulture);
                    DateTime xmlDate = File.GetLastWriteTime(a_strDatabasePath);
                    bool bDebugFlag = Boolean.Parse(strDebugFlag);
                    // For example, if the XML file is saved again, its last-write time no longer
                    // equals the stored one, the method returns false, and compile rebuilds the
                    // DLL.
                    if (strVersion == strCompilerVersion && xmlDate == xmlDateSaved && bDebugFlag == CApplicationConfig.debug)
                    {
                        bCodeUpToDate = true;
                    }
                    else
                    {
                        bCodeUpToDate = false;
                    }
                }
                catch (Exception)
                {
                    bCodeUpToDate = false;
                }
                finally
                {
                    infoFile.Close();
                }
            }

            return bCodeUpToDate;
        }
    }
}
