using System;
using System.Collections.Generic;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A problem of the online mode.
    /// </summary>
    public class COnlineProblemEventArgs : EventArgs
    {
        public enum OnlineModeProblemType
        {
            connectionLost,
            error
        }

        public COnlineProblemEventArgs(OnlineModeProblemType a_problem)
        {
            onlineModeProblem = a_problem;
        }

        public OnlineModeProblemType onlineModeProblem { get; private set; }
    }

    /// <summary>
    /// The program is about to close; a handler may cancel it.
    /// </summary>
    public class CAppClosingEventArgs : EventArgs
    {
        public bool cancelClosing { get; set; }
    }

    /// <summary>
    /// The GUI elements to be highlighted, by "owner type.element name"; none clears them.
    /// </summary>
    public class CFlashGUIElementsEventArgs : EventArgs
    {
        public CFlashGUIElementsEventArgs(IList<string> a_elements)
        {
            flashGUIElements = new List<string>(a_elements);
        }

        public List<string> flashGUIElements { get; private set; }
    }

    /// <summary>
    /// Everything shown must be built again.
    /// </summary>
    public class CRebuildAllEventArgs : EventArgs
    {
    }
}
