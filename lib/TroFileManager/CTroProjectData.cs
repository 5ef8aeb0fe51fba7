using System;

namespace IXRIRIO.TroFileManager
{
    /// <summary>
    /// The project data kept in a parameter file.
    /// </summary>
    public class CTroProjectData
    {
        /// <summary>Constructor: created and modified now, texts empty.</summary>
        public CTroProjectData()
        {
            creationTime = DateTime.Now;
            lastModifiedTime = creationTime;
        }

        /// <summary>When the data set was created.</summary>
        public DateTime creationTime { get; set; }

        /// <summary>When the data set was last changed.</summary>
        public DateTime lastModifiedTime { get; set; }

        /// <summary>The project name.</summary>
        public string projectName { get; set; } = "";

        /// <summary>The location of the device.</summary>
        public string location { get; set; } = "";

        /// <summary>The author.</summary>
        public string author { get; set; } = "";

        /// <summary>A free description.</summary>
        public string description { get; set; } = "";

        /// <summary>The data set matches a device completely.</summary>
        public bool consistentDataSet { get; set; }
    }
}
