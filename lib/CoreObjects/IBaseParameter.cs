using System;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A parameter of a device.
    /// </summary>
    public interface IBaseParameter
    {
        /// <summary>The id of the parameter, unique in its module.</summary>
        int id { get; }

        /// <summary>The name in the current language.</summary>
        string name { get; }

        /// <summary>The unit in the current language.</summary>
        string unit { get; }

        /// <summary>The value as shown; also updates <see cref="iconIndex"/>.</summary>
        string getProcessed();

        /// <summary>Sets the value from its shown form.</summary>
        void setProcessed(string a_strValue);

        /// <summary>Raised on every change of the value.</summary>
        event TParameterValueChangedDelegate parameterValueChangedEvent;

        bool actionFlag { get; }

        bool executeFlag { get; }

        bool infoFlag { get; }

        /// <summary>The value stands at its upper limit.</summary>
        bool upperLimitFlag { get; }

        /// <summary>The value stands at its lower limit.</summary>
        bool lowerLimitFlag { get; }

        /// <summary>The icon of the current value; negative for none.</summary>
        int iconIndex { get; }

        /// <summary>Where the current value came from.</summary>
        TParameterDataSource parameterSource { get; }
    }

    /// <summary>
    /// A communication protocol of a module.
    /// </summary>
    public interface IBaseSdcTable
    {
        /// <summary>Not offered to the user.</summary>
        bool hidden { get; }

        string protocolName { get; }
    }

    /// <summary>
    /// The table of entries a combo parameter links to.
    /// </summary>
    public interface IBaseUserTable
    {
        /// <summary>The entry names of the key, in the current language; rows outside the range give "".</summary>
        string[] getCurrentNameColumn(int a_nKey, string a_strValueColumn, string a_strNameColumn, string a_strRangeString);

        /// <summary>The icon index of each entry of the key, or null.</summary>
        int[] getAllIcons(int a_nKey);

        /// <summary>The value of an entry of the key.</summary>
        double getValueForIndex(int a_nKey, string a_strValueColumn, int a_nRowIndex);
    }
}
