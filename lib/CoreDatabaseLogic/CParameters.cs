using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A parameter of the module. Files and the device use its invariant value; the user sees the
    /// processed value.
    /// </summary>
    public abstract class CBaseParameter : IBaseParameter
    {
        internal Dictionary<string, string> m_names;

        /// <summary>The owning database.</summary>
        public CBaseDatabase database { get; internal set; }

        /// <summary>The parameter id (the id of its node).</summary>
        public int id { get; internal set; }

        /// <summary>The name in the current language.</summary>
        public string name
        {
            get { return database.getText(m_names); }
        }

        /// <summary>The unit.</summary>
        public string unit { get; internal set; }

        /// <summary>The device address; -1 when the parameter is not on the device.</summary>
        public int deviceAddress { get; internal set; } = -1;

        /// <summary>The device allows reading.</summary>
        public bool readFlag { get; internal set; }

        /// <summary>The device allows writing.</summary>
        public bool writeFlag { get; internal set; }

        /// <summary>Written live to the device while it is edited.</summary>
        public bool directFlag { get; internal set; }

        /// <summary>An action parameter.</summary>
        public bool actionFlag { get; internal set; }

        /// <summary>An execute parameter.</summary>
        public bool executeFlag { get; internal set; }

        /// <summary>An info-only parameter.</summary>
        public bool infoFlag { get; internal set; }

        /// <summary>The invariant default value.</summary>
        public string defaultValue { get; internal set; }

        /// <summary>The error of the last device access; null or empty when it succeeded.</summary>
        public string errorMessage { get; set; }

        /// <summary>Where the current value came from.</summary>
        public TParameterDataSource parameterSource { get; set; }

        /// <summary>The time of the last device access.</summary>
        public DateTime lastDeviceTime { get; set; }

        /// <summary>The icon of the current value, set by getProcessed; negative for none.</summary>
        public int iconIndex { get; protected set; } = -1;

        /// <summary>The value stands at its upper limit.</summary>
        public virtual bool upperLimitFlag
        {
            get { return false; }
        }

        /// <summary>The value stands at its lower limit.</summary>
        public virtual bool lowerLimitFlag
        {
            get { return false; }
        }

        /// <summary>The value is outside what the parameter allows.</summary>
        public virtual bool isValueInvalid
        {
            get { return false; }
        }

        /// <summary>Raised on every change of the value.</summary>
        public event TParameterValueChangedDelegate parameterValueChangedEvent;

        /// <summary>The language-independent value used by files and the device.</summary>
        public abstract string getInvariantValue();

        /// <summary>The value as shown.</summary>
        public abstract string getProcessed();

        /// <summary>A user edit: sets the value from its shown form, source HAND.</summary>
        public abstract void setProcessed(string a_strValue);

        /// <summary>Sets the invariant value with its source and raises the change event.</summary>
        public void setInvariantValue(string a_strValue, TParameterDataSource a_source)
        {
            assignInvariantValue(a_strValue);
            valueChanged(a_source);
        }

        /// <summary>Stores an invariant value without raising events.</summary>
        protected internal abstract void assignInvariantValue(string a_strValue);

        /// <summary>Sets the source and raises parameterValueChangedEvent.</summary>
        protected void valueChanged(TParameterDataSource a_source)
        {
            parameterSource = a_source;
            database.raiseEvent(parameterValueChangedEvent, this, EventArgs.Empty);
        }
    }

    /// <summary>A number: raw value on the device and in files, processed = raw * factor for the user.</summary>
    public class CValueParameter : CBaseParameter
    {
        private double m_fRaw;
        internal int m_nDecimals;
        internal double m_fFactor = 1;

        /// <summary>The raw lower limit; double.MinValue for none.</summary>
        public double minValue { get; internal set; } = double.MinValue;

        /// <summary>The raw upper limit; double.MaxValue for none.</summary>
        public double maxValue { get; internal set; } = double.MaxValue;

        /// <summary>The processed step width, greater than 0.</summary>
        public double stepWidth { get; internal set; } = 1;

        /// <summary>The decimal places of the processed value.</summary>
        public int getDecimalPlaces()
        {
            return m_nDecimals;
        }

        /// <inheritdoc/>
        public override string getInvariantValue()
        {
            return CBaseDatabase.format(m_fRaw);
        }

        /// <inheritdoc/>
        public override string getProcessed()
        {
            return toProcessed(m_fRaw);
        }

        /// <summary>Sets a processed number: rounded to the step and decimals, then held in the limits.</summary>
        public override void setProcessed(string a_strValue)
        {
            double fValue;
            if (!CMathHelper.tryParseDouble(a_strValue, out fValue))
            {
                throw new FormatException("'" + a_strValue + "' is no number.");
            }
            fValue = Math.Round(Math.Round(fValue / stepWidth, 9), MidpointRounding.AwayFromZero) * stepWidth;
            fValue = Math.Round(fValue, m_nDecimals, MidpointRounding.AwayFromZero) / m_fFactor;
            fValue = CBaseDatabase.parse(fValue.ToString("G15", CultureInfo.InvariantCulture));
            m_fRaw = Math.Min(maxValue, Math.Max(minValue, fValue));
            valueChanged(TParameterDataSource.PARAMETER_DATA_HAND);
        }

        /// <summary>The processed form of a raw value ("r" format, invariant or in the user's culture).</summary>
        public string getProcessedFromRaw(string a_strRaw)
        {
            double fRaw;
            if (!CMathHelper.tryParseDouble(a_strRaw, out fRaw))
            {
                throw new FormatException("'" + a_strRaw + "' is no number.");
            }
            return toProcessed(fRaw);
        }

        /// <summary>"min ... max" processed, an unlimited side left out; "" when unlimited.</summary>
        public string getProcessedRangeString()
        {
            string strRange = (minValue == double.MinValue ? "" : toProcessed(minValue)) + " ... " + (maxValue == double.MaxValue ? "" : toProcessed(maxValue));
            return strRange.Trim() == "..." ? "" : strRange.Trim();
        }

        /// <inheritdoc/>
        public override bool upperLimitFlag
        {
            get { return maxValue < double.MaxValue && m_fRaw >= maxValue; }
        }

        /// <inheritdoc/>
        public override bool lowerLimitFlag
        {
            get { return minValue > double.MinValue && m_fRaw <= minValue; }
        }

        /// <inheritdoc/>
        public override bool isValueInvalid
        {
            get { return m_fRaw < minValue || m_fRaw > maxValue; }
        }

        /// <inheritdoc/>
        protected internal override void assignInvariantValue(string a_strValue)
        {
            m_fRaw = CBaseDatabase.parse(a_strValue);
        }

        private string toProcessed(double a_fRaw)
        {
            return Math.Round(a_fRaw * m_fFactor, m_nDecimals, MidpointRounding.AwayFromZero).ToString("F" + m_nDecimals, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A text, limited in bytes in its encoding and, for ASCII, to the allowed characters.</summary>
    public class CStringParameter : CBaseParameter
    {
        private string m_strValue = "";
        private List<int[]> m_ranges = new List<int[]>();

        /// <summary>The encoding on the device.</summary>
        public StringType stringType { get; internal set; }

        /// <summary>The byte limit in the encoding; int.MaxValue for none.</summary>
        public int maxStringByteLength { get; internal set; } = int.MaxValue;

        /// <summary>The character is allowed (used for ASCII).</summary>
        public bool isCharInRange(char a_char)
        {
            return m_ranges.Any(r => a_char >= r[0] && a_char <= r[1]);
        }

        /// <inheritdoc/>
        public override string getInvariantValue()
        {
            return m_strValue;
        }

        /// <inheritdoc/>
        public override string getProcessed()
        {
            return m_strValue;
        }

        /// <inheritdoc/>
        public override void setProcessed(string a_strValue)
        {
            assignInvariantValue(a_strValue);
            valueChanged(TParameterDataSource.PARAMETER_DATA_HAND);
        }

        /// <inheritdoc/>
        protected internal override void assignInvariantValue(string a_strValue)
        {
            Encoding tmpEncoding = stringType == StringType.UTF8 ? Encoding.UTF8 : stringType == StringType.UTF16 ? Encoding.Unicode : Encoding.ASCII;
            StringBuilder tmpText = new StringBuilder();
            TextElementEnumerator tmpElements = StringInfo.GetTextElementEnumerator(a_strValue ?? "");
            while (tmpElements.MoveNext())
            {
                string strElement = tmpElements.GetTextElement();
                if (stringType == StringType.ASCII && !strElement.All(isCharInRange))
                {
                    continue;
                }
                if (tmpEncoding.GetByteCount(tmpText.ToString() + strElement) > maxStringByteLength)
                {
                    break;
                }
                tmpText.Append(strElement);
            }
            m_strValue = tmpText.ToString();
        }

        internal void setCharRange(string a_strRange)
        {
            foreach (string strPart in CBaseDatabase.splitList(a_strRange))
            {
                string[] tmpBounds = strPart.Split('-');
                m_ranges.Add(new[] { int.Parse(tmpBounds[0], CultureInfo.InvariantCulture), int.Parse(tmpBounds[tmpBounds.Length - 1], CultureInfo.InvariantCulture) });
            }
        }
    }

    /// <summary>A choice among the entries of the user table with the parameter's id.</summary>
    public class CComboParameter : CBaseParameter
    {
        private double m_fValue;

        /// <summary>The entry values offered (";"-separated); "" offers all.</summary>
        public string rangeString { get; internal set; } = "";

        /// <summary>A two-state parameter that a click flips.</summary>
        public bool isToggle { get; internal set; }

        /// <summary>The value of the current entry; setting it is a user edit.</summary>
        public double doubleValue
        {
            get { return m_fValue; }
            set
            {
                m_fValue = value;
                valueChanged(TParameterDataSource.PARAMETER_DATA_HAND);
            }
        }

        /// <summary>The table of the entries.</summary>
        public IBaseUserTable getLinkedTable()
        {
            return database.userTable;
        }

        /// <summary>The name column of the linked table.</summary>
        public string getNameColumn()
        {
            return "name";
        }

        /// <summary>The value column of the linked table.</summary>
        public string getValueColumn()
        {
            return "value";
        }

        /// <inheritdoc/>
        public override string getInvariantValue()
        {
            return CBaseDatabase.format(m_fValue);
        }

        /// <summary>The name of the current entry in the current language (the value when there is none); sets iconIndex.</summary>
        public override string getProcessed()
        {
            CUserTable.CEntry tmpEntry = entries.FirstOrDefault(e => e.m_fValue == m_fValue);
            iconIndex = tmpEntry == null ? -1 : tmpEntry.m_nIcon;
            return tmpEntry == null ? getInvariantValue() : database.getText(tmpEntry.m_names);
        }

        /// <summary>Sets the entry by its name in the current language, or by its value.</summary>
        public override void setProcessed(string a_strValue)
        {
            CUserTable.CEntry tmpEntry = entries.FirstOrDefault(e => database.getText(e.m_names) == a_strValue);
            double fValue = 0;
            if (tmpEntry == null && !CMathHelper.tryParseDouble(a_strValue, out fValue))
            {
                throw new FormatException("'" + a_strValue + "' is no entry of " + name + ".");
            }
            doubleValue = tmpEntry == null ? fValue : tmpEntry.m_fValue;
        }

        /// <inheritdoc/>
        public override bool isValueInvalid
        {
            get
            {
                string[] tmpRange = CBaseDatabase.splitList(rangeString);
                return !entries.Any(e => e.m_fValue == m_fValue)
                    || (tmpRange.Length > 0 && !CBaseDatabase.containsValue(tmpRange, getInvariantValue()));
            }
        }

        /// <inheritdoc/>
        protected internal override void assignInvariantValue(string a_strValue)
        {
            m_fValue = CBaseDatabase.parse(a_strValue);
        }

        private List<CUserTable.CEntry> entries
        {
            get { return database.userTable.getEntries(id); }
        }
    }
}
