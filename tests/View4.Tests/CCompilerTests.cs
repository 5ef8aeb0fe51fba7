using System;
using System.IO;
using System.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroDatabaseCompiler;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;

namespace IXRIRIO.View4.Tests
{
    public class CCompilerTests : IDisposable
    {
        /// <summary>
        /// The quotes in the title check escaping. Node 4 has a view and gets a class. Menu 0 is a
        /// separator, and menu 1's body comes from replacing "BODY".
        /// </summary>
        private const string MODULE = "<Db><Module><key>V</key><fullKey>F\\V</fullKey><title_eng>\"Big\" valve</title_eng></Module>"
            + "<Node><id>1</id><kind>directory</kind></Node><Node><id>4</id><parentId>1</parentId><kind>directory</kind><view>return CViewFunctions.stack();</view></Node>"
            + "<Main><infobarView>return null;</infobarView></Main><Menu><name>A</name><separator>true</separator></Menu><Menu><name>B</name><function>BODY</function></Menu></Db>";

        private static readonly string SAMPLE = Path.Combine(AppContext.BaseDirectory, "Modules", "Sample", "Valve");

        /// <summary>
        /// This loads the sample XML directly through the base database, without any generated
        /// code.
        /// </summary>
        private sealed class CSample : CBaseDatabase
        {
            public override void init()
            {
                loadModule(File.ReadAllText(Path.Combine(SAMPLE, "Sample_Valve.xml")));
            }
        }

        private readonly CTestFolder m_folder = new CTestFolder();

        public void Dispose()
        {
            m_folder.Dispose();
        }

        private string generate(string a_strXmlPath)
        {
            CCompiler tmpCompiler = new CCompiler(CCompiler.TargetPlatform.DotNet);
            tmpCompiler.loadXml(a_strXmlPath);
            string strCs = Path.Combine(m_folder.path, "F_V.cs");
            tmpCompiler.generateSourceCode(strCs, new[] { "TrovisView4Logic", "TV4Interfaces" }, "1.2.3.4", false);
            return File.ReadAllText(strCs);
        }

        [Fact]
        public void theSourceEmbedsTheModuleAndHasTheViewAndMenuMembers()
        {
            string strSource = generate(m_folder.file("F_V.xml", MODULE.Replace("BODY", "loadDefaults();")));
            Assert.Contains("1.2.3.4", strSource);
            Assert.Contains("public class CDatabase : IXRIRIO.TrovisView4Logic.CTV4BaseDatabase", strSource);
            // Quotes are doubled, as a verbatim string literal requires, when the module XML is
            // embedded.
            Assert.Contains("<title_eng>\"\"Big\"\" valve</title_eng>", strSource);
            Assert.Contains("public override void init() { loadModule(MODULE_XML); }", strSource);
            Assert.Contains("public class CDirectory_4 : IXRIRIO.TrovisView4Logic.CTV4Directory", strSource);
            Assert.Contains("case 4: return new CDirectory_4();", strSource);
            // The #line directives name "Element[index].column", so compiler errors point at the
            // module element and not at the generated file.
            Assert.Contains("#line 1 \"Main[0].infobarView\"\nreturn null;", strSource);
            Assert.Contains("case 1: menu_1(); break;", strSource);
            Assert.Contains("#line 1 \"Menu[1].function\"\nloadDefaults();\n#line default", strSource);
            // A separator menu gets no method.
            Assert.DoesNotContain("menu_0", strSource);
            // The generated source of the whole sample module must parse without syntax
            // diagnostics.
            Assert.Empty(CSharpSyntaxTree.ParseText(generate(Path.Combine(SAMPLE, "Sample_Valve.xml"))).GetDiagnostics());
        }

        [Fact]
        public void aBrokenBodyIsReportedAtItsModuleElement()
        {
            CCompiler tmpCompiler = new CCompiler(CCompiler.TargetPlatform.DotNet);
            Assert.Throws<FileNotFoundException>(() => tmpCompiler.loadXml(Path.Combine(m_folder.path, "none.xml")));
            tmpCompiler.loadXml(m_folder.file("F_V.xml", MODULE.Replace("BODY", "int n = 1;\nn = ;")));
            // The output folder "no" does not exist. ThrowsAny also accepts subclasses of
            // IOException.
            Assert.ThrowsAny<IOException>(() => tmpCompiler.generateSourceCode(Path.Combine(m_folder.path, "no", "F_V.cs"), new string[0], "1", false));
            tmpCompiler.generateSourceCode(Path.Combine(m_folder.path, "F_V.cs"), new[] { "TrovisView4Logic" }, "1", false);
            InvalidDataException tmpError = Assert.Throws<InvalidDataException>(() => tmpCompiler.compileToFile(false));
            // The position (2,5) is the ';' in the second body line "n = ;", counted from that
            // body's own #line.
            Assert.Contains("Menu[1].function(2,5): error CS1525", tmpError.Message);
            // A failed compile must leave no DLL behind.
            Assert.False(File.Exists(Path.Combine(m_folder.path, "F_V.dll")));
        }

        [Fact]
        public void theSampleModuleLoadsInBothVersions()
        {
            CSample tmpDb = new CSample();
            tmpDb.init();
            Assert.Equal(new object[] { "Sample\\Valve", "Valve", "Valve", 2 }, new object[] { tmpDb.moduleFullKey, tmpDb.moduleKey, tmpDb.moduleName, tmpDb.versionTable.currentVersionNr });
            Assert.Equal(new[] { "Operator", "Service", "Specialist" }, tmpDb.currentLevelTable.names);
            Assert.True(tmpDb.currentMainTable.addressInfobar);
            Assert.Equal(11, tmpDb.currentMainTable.address.id);
            Assert.Equal("COM1", ((CSdcTable)tmpDb.currentMainTable.sdcProtcolTables.Single()).port);
            CTreeTable tmpTree = tmpDb.currentTreeTable;
            // WRITE on node 3 and READ on node 4 each resolve to parameter 5.
            Assert.Equal(new[] { tmpTree.getParameter(5) }, tmpTree.getDependentParameters("WRITE", 3, TDependencyResolveFlags.DRF_NONE));
            Assert.Equal(new[] { tmpTree.getParameter(5) }, tmpTree.getDependentParameters("READ", 4, TDependencyResolveFlags.DRF_NONE));
            Assert.Equal("50.0", tmpTree.getParameter(3).getProcessed());
            Assert.True(tmpDb.versionTable.isVersionCompatible(0));
            // Icons 0 to 2 and the two button images must exist in the sample folder.
            Assert.All(new[] { 0, 1, 2 }.Select(tmpDb.currentMainTable.getIconFilename).Concat(new[] { "CloseValve.png", "OpenValve.png" }), s => Assert.True(File.Exists(Path.Combine(SAMPLE, s))));

            bool bReset, bUpdated, bChanged;
            // Version 1 has no node 15, and parameter 3 keeps its value through the conversion.
            tmpDb.convertVersion(1, out bReset, out bUpdated, out bChanged);
            Assert.Null(tmpDb.currentTreeTable.getNode(15));
            Assert.Equal("50.0", tmpDb.currentTreeTable.getParameter(3).getProcessed());
            Assert.True(tmpDb.versionTable.isVersionCompatible(1));
            tmpDb.convertVersion(2, out bReset, out bUpdated, out bChanged);
            // Converting back reports an update without a reset or change, and node 15 then reads
            // "4.00".
            Assert.Equal(new[] { false, true, false }, new[] { bReset, bUpdated, bChanged });
            Assert.Equal("4.00", tmpDb.currentTreeTable.getParameter(15).getProcessed());
        }
    }
}
