using System;

namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// Records the source code revision an assembly was built from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class SourceCodeRevisionAttribute : Attribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SourceCodeRevisionAttribute(string a_strSourceCodeRevInfo)
        {
            sourceCodeRevInfo = a_strSourceCodeRevInfo;
        }

        /// <summary>
        /// The revision text.
        /// </summary>
        public string sourceCodeRevInfo { get; private set; }
    }
}
