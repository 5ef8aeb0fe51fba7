/*
 * A split container that re-raises WPF's visual-child notifications as a public event. Subscribers
 * receive the added and removed visuals in CVisualAddRemovEventArgs, letting outside code react
 * when panes are inserted or taken out.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using IXRIRIO.TrovisView4Logic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic.ViewFunctions;
using Divelements.SandDock;
using System.Windows.Automation.Peers;


namespace IXRIRIO.View4
{
    /// <summary>
    /// Following WPF's notification, either property may be null when only an addition or only a
    /// removal took place.
    /// </summary>
    public class CVisualAddRemovEventArgs : EventArgs
    {
        public DependencyObject visualAdded { get; set; }
        public DependencyObject visualRemoved { get; set; }
    }

    public class CMySplitContainer : SplitContainer
    {

        /// <summary>
        /// The base call runs first, so the container's own handling is complete before subscribers
        /// see the change.
        /// </summary>
        protected override void OnVisualChildrenChanged(DependencyObject a_visualAdded, DependencyObject a_visualRemoved)
        {
            // Call base class
            base.OnVisualChildrenChanged(a_visualAdded, a_visualRemoved);

            // Raise event
            if (visualChildrenChangedEvent != null)
            {
                // Raised only when there are subscribers. Both visuals are passed unchanged.
                visualChildrenChangedEvent(this, new CVisualAddRemovEventArgs() { visualAdded = a_visualAdded, visualRemoved = a_visualRemoved });
            }
        }

        public event EventHandler<CVisualAddRemovEventArgs> visualChildrenChangedEvent;
    }


}
