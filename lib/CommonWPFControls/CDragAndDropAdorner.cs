using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Draws a picture of the dragged objects over an element, at the pointer.
    /// </summary>
    public class CDragAndDropAdorner : Adorner
    {
        private VisualBrush m_brush;
        private Size m_size;
        private Point m_position;

        /// <summary>
        /// Constructor: a_dragVisual is drawn over a_adornedElement.
        /// </summary>
        public CDragAndDropAdorner(UIElement a_dragVisual, UIElement a_adornedElement)
            : base(a_adornedElement)
        {
            a_dragVisual.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            a_dragVisual.Arrange(new Rect(a_dragVisual.DesiredSize));
            m_size = a_dragVisual.DesiredSize;
            m_brush = new VisualBrush(a_dragVisual) { Opacity = 0.8 };
            IsHitTestVisible = false;
        }

        /// <summary>
        /// The pointer position relative to the adorned element.
        /// </summary>
        public Point position
        {
            set { m_position = value; InvalidateVisual(); }
        }

        /// <summary>
        /// Draws the picture at the position.
        /// </summary>
        protected override void OnRender(DrawingContext a_context)
        {
            a_context.DrawRectangle(m_brush, null, new Rect(m_position, m_size));
        }
    }
}
