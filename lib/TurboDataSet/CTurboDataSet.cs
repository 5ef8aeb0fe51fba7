using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace IXRIRIO.TurboDataSet
{
    /// <summary>
    /// A set of tables read from a DataSet XML file: each element below the root is one row of
    /// the table named like the element, and each element below a row is one cell.
    /// </summary>
    public class CTurboDataSet
    {
        private DataSet m_dataSet = new DataSet();

        /// <summary>
        /// Reads all tables of the file.
        /// </summary>
        public void readXml(string a_strPath)
        {
            m_dataSet.ReadXml(a_strPath);
        }

        /// <summary>
        /// Reads all tables from XML text.
        /// </summary>
        public void readXmlText(string a_strXml)
        {
            using (XmlReader tmpReader = XmlReader.Create(new System.IO.StringReader(a_strXml)))
            {
                m_dataSet.ReadXml(tmpReader);
            }
        }

        /// <summary>
        /// The table of that name, or null.
        /// </summary>
        public CTurboDataTable getTable(string a_strName)
        {
            DataTable tmpTable = m_dataSet.Tables[a_strName];
            return tmpTable == null ? null : new CTurboDataTable(tmpTable);
        }
    }

    /// <summary>
    /// One table of a <see cref="CTurboDataSet"/>.
    /// </summary>
    public class CTurboDataTable
    {
        private static string[] m_isoCodes;
        private DataTable m_table;

        internal CTurboDataTable(DataTable a_table)
        {
            m_table = a_table;
        }

        public bool containsColumn(string a_strColumn)
        {
            return m_table.Columns.Contains(a_strColumn);
        }

        /// <summary>
        /// The three-letter ISO language codes for which the table has a column named prefix + code.
        /// </summary>
        public string[] getLanguageColumns(string a_strPrefix)
        {
            if (m_isoCodes == null)
            {
                m_isoCodes = CultureInfo.GetCultures(CultureTypes.NeutralCultures).Select(c => c.ThreeLetterISOLanguageName).Where(s => s.Length == 3).Distinct().ToArray();
            }
            return m_isoCodes.Where(s => containsColumn(a_strPrefix + s)).ToArray();
        }

        public int rowCount
        {
            get { return m_table.Rows.Count; }
        }

        /// <summary>
        /// The text of a cell; "" for an empty cell or a missing column.
        /// </summary>
        public string getItem(string a_strColumn, int a_nRow)
        {
            if (!m_table.Columns.Contains(a_strColumn))
            {
                return "";
            }
            object tmpValue = m_table.Rows[a_nRow][a_strColumn];
            return tmpValue == null || tmpValue == DBNull.Value ? "" : tmpValue.ToString();
        }
    }
}
