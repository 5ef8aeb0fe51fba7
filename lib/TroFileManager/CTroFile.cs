using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TroFileManager
{
    /// <summary>
    /// Reads and writes parameter files (*.tro: XML with the module key, the version, the project
    /// data and the invariant value of each parameter) and writes the XML export.
    /// </summary>
    public static class CTroFile
    {
        /// <summary>Writes every parameter below the node with the module key, the current version and the project data.</summary>
        public static void write(string a_strPath, CBaseDatabase a_database, IBaseDirectoryTreeNode a_node, CTroProjectData a_data)
        {
            new XElement("TroFile",
                new XAttribute("moduleFullKey", a_database.moduleFullKey),
                new XAttribute("version", a_database.versionTable.currentVersionNr),
                new XElement("ProjectData",
                    new XAttribute("creationTime", a_data.creationTime),
                    new XAttribute("lastModifiedTime", a_data.lastModifiedTime),
                    new XAttribute("projectName", a_data.projectName ?? ""),
                    new XAttribute("location", a_data.location ?? ""),
                    new XAttribute("author", a_data.author ?? ""),
                    new XAttribute("description", a_data.description ?? ""),
                    new XAttribute("consistentDataSet", a_data.consistentDataSet)),
                a_node.getAllTreeNodesInDirectory(true).Select(n => n.treeItemParameter as CBaseParameter).Where(p => p != null)
                    .Select(p => new XElement("Parameter", new XAttribute("id", p.id), p.getInvariantValue()))).Save(a_strPath);
        }

        /// <summary>Reads the module key and version number of a file; throws InvalidDataException on a damaged file.</summary>
        public static void readHeader(string a_strPath, out string a_strModuleFullKey, out int a_nVersionNr)
        {
            load(a_strPath, out a_strModuleFullKey, out a_nVersionNr);
        }

        /// <summary>
        /// Sets each parameter of the current tree found in the file (source FILE) and returns the
        /// project data. A file of another module or a damaged file throws InvalidDataException.
        /// a_bCheckOnly reads the whole file into a new tree of the file's version instead, so a
        /// damaged file throws before anything of the database is changed.
        /// </summary>
        public static CTroProjectData read(string a_strPath, CBaseDatabase a_database, bool a_bCheckOnly = false)
        {
            string strKey;
            int nVersion;
            XElement tmpRoot = load(a_strPath, out strKey, out nVersion);
            if (!string.Equals(strKey, a_database.moduleFullKey, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("The file " + a_strPath + " belongs to the module " + strKey + ", not to " + a_database.moduleFullKey + ".");
            }
            try
            {
                XElement tmpData = tmpRoot.Element("ProjectData") ?? new XElement("ProjectData");
                CTroProjectData tmpProject = new CTroProjectData
                {
                    creationTime = (DateTime?)tmpData.Attribute("creationTime") ?? DateTime.Now,
                    lastModifiedTime = (DateTime?)tmpData.Attribute("lastModifiedTime") ?? DateTime.Now,
                    projectName = (string)tmpData.Attribute("projectName") ?? "",
                    location = (string)tmpData.Attribute("location") ?? "",
                    author = (string)tmpData.Attribute("author") ?? "",
                    description = (string)tmpData.Attribute("description") ?? "",
                    consistentDataSet = (bool?)tmpData.Attribute("consistentDataSet") ?? false
                };
                CTreeTable tmpTree = a_bCheckOnly ? a_database.buildTree(nVersion) : a_database.currentTreeTable;
                foreach (XElement tmpElement in tmpRoot.Elements("Parameter"))
                {
                    CBaseParameter tmpParameter = tmpTree.getParameter((int)tmpElement.Attribute("id"));
                    if (tmpParameter != null)
                    {
                        tmpParameter.setInvariantValue(tmpElement.Value, TParameterDataSource.PARAMETER_DATA_FILE);
                    }
                }
                return tmpProject;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentNullException)
            {
                throw new InvalidDataException("The file " + a_strPath + " is damaged: " + e.Message, e);
            }
        }

        /// <summary>Writes the visible directories and parameters below the node with their shown values.</summary>
        public static void exportXml(string a_strPath, CBaseDatabase a_database, IBaseDirectoryTreeNode a_node)
        {
            new XElement("Export",
                new XAttribute("module", a_database.moduleFullKey),
                new XAttribute("version", a_database.versionTable.currentVersionName),
                exportDirectory(a_node)).Save(a_strPath);
        }

        private static XElement exportDirectory(IBaseDirectoryTreeNode a_node)
        {
            return new XElement("Directory", new XAttribute("name", a_node.treeItemDirectory.name),
                a_node.getAllTreeNodesInDirectory(false).Where(n => n.isItemVisible).Select(n =>
                    n is IBaseDirectoryTreeNode ? exportDirectory((IBaseDirectoryTreeNode)n)
                    : n.treeItemParameter == null ? null
                    : new XElement("Parameter", new XAttribute("name", n.treeItemParameter.name),
                        new XAttribute("value", n.treeItemParameter.getProcessed()), new XAttribute("unit", n.treeItemParameter.unit ?? ""))));
        }

        private static XElement load(string a_strPath, out string a_strModuleFullKey, out int a_nVersionNr)
        {
            XElement tmpRoot;
            try
            {
                tmpRoot = XElement.Load(a_strPath, LoadOptions.PreserveWhitespace);
            }
            catch (XmlException e)
            {
                throw new InvalidDataException("The file " + a_strPath + " is damaged: " + e.Message, e);
            }
            a_strModuleFullKey = (string)tmpRoot.Attribute("moduleFullKey");
            if (tmpRoot.Name != "TroFile" || a_strModuleFullKey == null
                || !int.TryParse((string)tmpRoot.Attribute("version"), NumberStyles.Integer, CultureInfo.InvariantCulture, out a_nVersionNr))
            {
                throw new InvalidDataException("The file " + a_strPath + " is no parameter file or is damaged.");
            }
            return tmpRoot;
        }
    }
}
