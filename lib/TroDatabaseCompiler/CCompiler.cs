using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;

namespace IXRIRIO.TroDatabaseCompiler
{
    /// <summary>
    /// Turns a module XML into the C# source of the class IXRIRIO.CompiledDatabase.CDatabase and
    /// compiles that source with Roslyn into the module's database assembly.
    /// </summary>
    public class CCompiler
    {
        /// <summary>The kinds of output the compiler makes.</summary>
        public enum TargetPlatform
        {
            /// <summary>A .NET assembly.</summary>
            DotNet
        }

        /// <summary>
        /// These libraries are always referenced from the application folder when present,
        /// replacing any platform assembly of the same name.
        /// </summary>
        private static readonly string[] LIBRARIES = { "TrovisView4Logic", "TV4Interfaces", "CoreDatabaseLogic", "CoreObjects", "PureBaseTools",
            "BaseResourceManager", "TurboDataSet", "CommonWPFControls", "TroFileManager", "TrovisView4SettingsManager" };

        private TargetPlatform m_platform;
        private XElement m_module;
        private string m_strSourcePath;
        private string m_strSource;
        private string[] m_referenceNames = new string[0];

        /// <summary>Creates a compiler for that platform.</summary>
        public CCompiler(TargetPlatform a_platform)
        {
            m_platform = a_platform;
        }

        /// <summary>Reads the module XML; a missing file throws FileNotFoundException.</summary>
        public void loadXml(string a_strXmlPath)
        {
            if (!File.Exists(a_strXmlPath))
            {
                throw new FileNotFoundException("The module database '" + a_strXmlPath + "' does not exist.", a_strXmlPath);
            }
            m_module = XDocument.Load(a_strXmlPath).Root;
        }

        /// <summary>
        /// Writes the C# source of the loaded module to a_strCsPath (IOException when it cannot be
        /// written). Each view and menu body is marked with a #line directive naming its module
        /// element ("Node[3].view", "Main[0].infobarView", "Menu[2].function"), so compile errors
        /// point at the module XML.
        /// </summary>
        public void generateSourceCode(string a_strCsPath, string[] a_referenceAssemblyNames, string a_strCompilerVersion, bool a_bFlag)
        {
            Func<string, int, string, string> body = (t, i, c) => "#line 1 \"" + t + "[" + i + "]." + c + "\"\n"
                + cell(rows(t)[i], c) + "\n#line default\n";
            StringBuilder sb = new StringBuilder();
            sb.Append("// The compiled database of module ").Append(cell(rows("Module").FirstOrDefault(), "fullKey")).Append(", generated for ").Append(m_platform)
                .Append(" by the database compiler ").AppendLine(a_strCompilerVersion);
            sb.Append("using System;\nusing System.Windows;\nusing IXRIRIO.CoreDatabaseLogic;\nusing IXRIRIO.TrovisView4Logic;\nusing IXRIRIO.TrovisView4Logic.ViewFunctions;\n\n");
            sb.Append("namespace IXRIRIO.CompiledDatabase\n{\n    public class CDatabase : IXRIRIO.TrovisView4Logic.CTV4BaseDatabase\n    {\n");
            // In a verbatim string, doubling each quote is the only escaping needed. The whole
            // module XML is embedded so that init can load it at run time.
            sb.Append("        const string MODULE_XML = @\"").Append(m_module.ToString().Replace("\"", "\"\"")).Append("\";\n");
            sb.Append("        public override void init() { loadModule(MODULE_XML); }\n");
            StringBuilder cases = new StringBuilder();
            List<XElement> nodes = rows("Node");
            for (int i = 0; i < nodes.Count; i++)
            {
                // The id goes unchanged into both a class name and an int case label, so it has to
                // be a number. Duplicate ids make duplicate cases, and the generated source then
                // fails to compile.
                if (cell(nodes[i], "kind") == "directory" && cell(nodes[i], "view").Trim() != "")
                {
                    string strId = cell(nodes[i], "id");
                    sb.Append("        public class CDirectory_").Append(strId).Append(" : IXRIRIO.TrovisView4Logic.CTV4Directory\n        { public System.Windows.FrameworkElement view() {\n")
                        .Append(body("Node", i, "view")).Append("} }\n");
                    cases.Append(" case ").Append(strId).Append(": return new CDirectory_").Append(strId).Append("();");
                }
            }
            // With no directory views, createDirectory is not overridden and the base version
            // applies.
            if (cases.Length > 0)
            {
                sb.Append("        protected override IXRIRIO.CoreDatabaseLogic.CDirectory createDirectory(int a_nId)\n        { switch (a_nId) {")
                    .Append(cases).Append(" } return base.createDirectory(a_nId); }\n");
            }
            // Without a Main row, cell returns "", so no main table class is generated.
            if (cell(rows("Main").FirstOrDefault(), "infobarView").Trim() != "")
            {
                sb.Append("        public class CMainTableView : IXRIRIO.CoreDatabaseLogic.CMainTable\n        { private CDatabase database; public CMainTableView(CDatabase a_database) { database = a_database; }\n")
                    .Append("          public System.Windows.FrameworkElement infobarView() {\n").Append(body("Main", 0, "infobarView")).Append("} }\n");
                sb.Append("        protected override IXRIRIO.CoreDatabaseLogic.CMainTable createMainTable() { return new CMainTableView(this); }\n");
            }
            // The builder is reused for the menu switch.
            cases.Clear();
            StringBuilder methods = new StringBuilder();
            List<XElement> menu = rows("Menu");
            // The case number is the row's position among all Menu rows, including rows with no
            // function; those indexes match no case and do nothing.
            for (int i = 0; i < menu.Count; i++)
            {
                if (cell(menu[i], "function").Trim() != "")
                {
                    cases.Append(" case ").Append(i).Append(": menu_").Append(i).Append("(); break;");
                    methods.Append("        private void menu_").Append(i).Append("() {\n").Append(body("Menu", i, "function")).Append("}\n");
                }
            }
            // This override is always emitted; an empty switch is valid C#.
            sb.Append("        public override void executeMenuFunction(int a_nIndex) { switch (a_nIndex) {").Append(cases).Append(" } }\n").Append(methods);
            sb.Append("    }\n}\n");
            try
            {
                // Only UnauthorizedAccessException is wrapped; other IOExceptions propagate
                // unchanged.
                File.WriteAllText(a_strCsPath, sb.ToString(), Encoding.UTF8);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new IOException("The source file '" + a_strCsPath + "' cannot be written.", e);
            }
            // The state is kept only after a successful write, so compileToFile always compiles
            // the last source written.
            m_strSourcePath = a_strCsPath;
            m_strSource = sb.ToString();
            m_referenceNames = a_referenceAssemblyNames ?? new string[0];
        }

        /// <summary>
        /// Compiles the last generated source into the .dll beside it, whose assembly name is the
        /// file's base name; a_bDebug builds without optimization and with a PDB. Compile errors
        /// throw an InvalidDataException listing each error at its module element.
        /// </summary>
        public void compileToFile(bool a_bDebug)
        {
            string strDll = Path.ChangeExtension(m_strSourcePath, ".dll");
            SyntaxTree tree = CSharpSyntaxTree.ParseText(m_strSource, new CSharpParseOptions(LanguageVersion.Latest), m_strSourcePath, Encoding.UTF8);
            CSharpCompilation compilation = CSharpCompilation.Create(Path.GetFileNameWithoutExtension(strDll), new[] { tree }, getReferences(),
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: a_bDebug ? OptimizationLevel.Debug : OptimizationLevel.Release));
            using (MemoryStream dll = new MemoryStream(), pdb = new MemoryStream())
            {
                EmitResult result = compilation.Emit(dll, a_bDebug ? pdb : null, options: a_bDebug ? new EmitOptions(debugInformationFormat: DebugInformationFormat.PortablePdb) : null);
                if (!result.Success)
                {
                    // OrderBy on a bool puts false first. Errors mapped to module elements
                    // therefore come before errors in the generated code, and the sort keeps the
                    // order within each group.
                    IEnumerable<Diagnostic> errors = result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error)
                        .OrderBy(d => d.Location.GetMappedLineSpan().Path == m_strSourcePath);
                    throw new InvalidDataException("The module database " + compilation.AssemblyName + " does not compile:\n" + string.Join("\n", errors.Select(d => d.ToString())));
                }
                // Files are written only after a successful emit, so a failed compile leaves any
                // earlier .dll in place.
                File.WriteAllBytes(strDll, dll.ToArray());
                if (a_bDebug)
                {
                    File.WriteAllBytes(Path.ChangeExtension(strDll, ".pdb"), pdb.ToArray());
                }
            }
        }

        private List<MetadataReference> getReferences()
        {
            Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Without the trusted platform assembly list, only the libraries in the application
            // folder are referenced.
            foreach (string strFile in ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") ?? "").Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries))
            {
                files[Path.GetFileNameWithoutExtension(strFile)] = strFile;
            }
            // Names without a .dll in the application folder are skipped silently.
            foreach (string strName in m_referenceNames.Concat(LIBRARIES))
            {
                string strFile = Path.Combine(AppContext.BaseDirectory, strName + ".dll");
                if (File.Exists(strFile))
                {
                    files[strName] = strFile;
                }
            }
            return files.Values.Select(s => (MetadataReference)MetadataReference.CreateFromFile(s)).ToList();
        }

        private List<XElement> rows(string a_strTable)
        {
            return m_module.Elements(a_strTable).ToList();
        }

        private static string cell(XElement a_row, string a_strColumn)
        {
            XElement tmpCell = a_row == null ? null : a_row.Element(a_strColumn);
            return tmpCell == null ? "" : tmpCell.Value;
        }
    }
}
