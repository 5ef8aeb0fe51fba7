/*
 * Draws a flashing rounded outline, with an optional translucent fill, around an adorned WPF
 * element. The static constructor builds two shared gradient brushes. It starts animations on
 * three of each brush's gradient stops that repeat forever, so a bright band keeps sweeping across
 * the outline and fill. Because the brushes are static, every instance flashes in the same phase.
 * The extend properties grow the drawn rectangle outward past the element's desired size, and
 * isFilled chooses whether the fill brush is used. Hit testing is turned off, so mouse input
 * reaches the element underneath.
 */
using System;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media.Animation;

namespace IXRIRIO.View4
{
    public class CFlashGuiElementAdorner : Adorner
    {
        /// <summary>
        /// Static brushes are shared by every instance, so any change to their stops or animations
        /// affects all adorners at once.
        /// </summary>
        static LinearGradientBrush m_PenBrush;
        static LinearGradientBrush m_fillBrush;


        static CFlashGuiElementAdorner()
        {
            // Stops 1–3 (-0.2, -0.1, 0.0) form the moving band: orange, then light yellow, then
            // orange. Stops 0 and 4 are never animated and stay at -0.2 and 1.2. The band starts
            // just before the start edge of the brush's default diagonal, so the outline first
            // shows plain orange.
            m_PenBrush = new LinearGradientBrush(new GradientStopCollection(new GradientStop[] { new GradientStop(Colors.Orange  , -0.2),
                                                                                                new GradientStop(Colors.Orange   ,-0.2),
                                                                                                new GradientStop(Colors.LightYellow , -0.1),
                                                                                                new GradientStop(Colors.Orange   ,0.0),
                                                                                                new GradientStop(Colors.Orange ,1.2)}));

            // The fill uses the same stop layout, but it is transparent except for a half-opaque
            // white band (alpha 150) at stop 2. Its last stop sits at 1.0 rather than 1.2.
            m_fillBrush = new LinearGradientBrush(new GradientStopCollection(new GradientStop[] { new GradientStop(Colors.Transparent  , -0.2),
                                                                                                  new GradientStop(Colors.Transparent, -0.2),
                                                                                                  new GradientStop(Color.FromArgb(150,255,255,255) , -0.1),
                                                                                                  new GradientStop(Colors.Transparent   ,0.0),
                                                                                                  new GradientStop(Colors.Transparent ,1.0)}));


            // With AffectsRender, any change to these values invalidates the visual, so OnRender
            // reruns with the new sizes. The extend values default to 0.0 and isFilled defaults to
            // true.
            extendProperty = DependencyProperty.Register("extend", typeof(double), typeof(CFlashGuiElementAdorner), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
            leftExtendProperty   = DependencyProperty.Register("leftExtend", typeof(double), typeof(CFlashGuiElementAdorner), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
            topExtendProperty    = DependencyProperty.Register("topExtend", typeof(double), typeof(CFlashGuiElementAdorner), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
            rightExtendProperty  = DependencyProperty.Register("rightExtend", typeof(double), typeof(CFlashGuiElementAdorner), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
            bottomExtendProperty = DependencyProperty.Register("bottomExtend", typeof(double), typeof(CFlashGuiElementAdorner), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
            isFilledProperty     = DependencyProperty.Register("isFilled", typeof(bool), typeof(CFlashGuiElementAdorner), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

            // Each animation shifts its stop by 1.5 over 2 s and then restarts. With
            // AccelerationRatio 1, progress grows as (t/2s)², starting slowly and speeding up. For
            // example, at t = 1 s stop 2 is at -0.1 + 1.5 × 0.25 = 0.275, and at 2 s it reaches
            // 1.4, past the far edge. The animations start when the type is first used, not per
            // instance.
            DoubleAnimation animationPen_1 = new DoubleAnimation { By = 1.5, RepeatBehavior = RepeatBehavior.Forever, Duration = new TimeSpan(0, 0, 2), AccelerationRatio = 1 };
            DoubleAnimation animationPen_2 = new DoubleAnimation { By = 1.5, RepeatBehavior = RepeatBehavior.Forever, Duration = new TimeSpan(0, 0, 2), AccelerationRatio = 1 };
            DoubleAnimation animationPen_3 = new DoubleAnimation { By = 1.5, RepeatBehavior = RepeatBehavior.Forever, Duration = new TimeSpan(0, 0, 2), AccelerationRatio = 1 };
            // Stops 1–3 move together, so the band keeps its width of 0.2 while stops 0 and 4 stay
            // fixed.
            m_PenBrush.GradientStops[1].BeginAnimation(GradientStop.OffsetProperty, animationPen_1);
            m_PenBrush.GradientStops[2].BeginAnimation(GradientStop.OffsetProperty, animationPen_2);
            m_PenBrush.GradientStops[3].BeginAnimation(GradientStop.OffsetProperty, animationPen_3);

            DoubleAnimation animationFill_1 = new DoubleAnimation { By = 1.5, RepeatBehavior = RepeatBehavior.Forever, Duration = new TimeSpan(0, 0, 2), AccelerationRatio = 1 };
            DoubleAnimation animationFill_2 = new DoubleAnimation { By = 1.5, RepeatBehavior = RepeatBehavior.Forever, Duration = new TimeSpan(0, 0, 2), AccelerationRatio = 1 };
            DoubleAnimation animationFill_3 = new DoubleAnimation { By = 1.5, RepeatBehavior = RepeatBehavior.Forever, Duration = new TimeSpan(0, 0, 2), AccelerationRatio = 1 };
            m_fillBrush.GradientStops[1].BeginAnimation(GradientStop.OffsetProperty, animationFill_1);
            m_fillBrush.GradientStops[2].BeginAnimation(GradientStop.OffsetProperty, animationFill_2);
            m_fillBrush.GradientStops[3].BeginAnimation(GradientStop.OffsetProperty, animationFill_3);
        }
        #region DependencyProperties
        /// <summary>
        /// When false, OnRender draws only the outline and no fill.
        /// </summary>
        public bool isFilled
        {
            get { return (bool)GetValue(isFilledProperty); }
            set { SetValue(isFilledProperty, value); }
        }

        /// <summary>
        /// A uniform outward margin on all four sides, added to the per-side values below.
        /// </summary>
        public double extend
        {
            get { return (double)GetValue(extendProperty); }
            set { SetValue(extendProperty, value); }
        }

        public double leftExtend
        {
            get { return (double)GetValue(leftExtendProperty); }
            set { SetValue(leftExtendProperty, value); }
        }

        public double topExtend
        {
            get { return (double)GetValue(topExtendProperty); }
            set { SetValue(topExtendProperty, value); }
        }

        public double rightExtend
        {
            get { return (double)GetValue(rightExtendProperty); }
            set { SetValue(rightExtendProperty, value); }
        }

        public double bottomExtend
        {
            get { return (double)GetValue(bottomExtendProperty); }
            set { SetValue(bottomExtendProperty, value); }
        }

        public static readonly DependencyProperty extendProperty;
        public static readonly DependencyProperty leftExtendProperty;
        public static readonly DependencyProperty topExtendProperty;
        public static readonly DependencyProperty rightExtendProperty;
        public static readonly DependencyProperty bottomExtendProperty;
        public static readonly DependencyProperty isFilledProperty;
        #endregion
        /// <summary>
        /// Turning off hit testing lets clicks and hover pass through the flashing frame to the
        /// adorned element.
        /// </summary>
        public CFlashGuiElementAdorner(UIElement a_element)
            : base(a_element)
        {
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            // Coordinates are relative to the adorned element's origin, so negative values reach
            // left and up. Example: extend 2, leftExtend 3, others 0, desired size 100×20 gives x
            // = -5, y = -2, width 100 + 4 + 3 = 107, height 20 + 4 = 24. The size comes from
            // DesiredSize, not the arranged size.
            Rect adornedElementRect = new Rect(-extend - leftExtend, -extend - topExtend, AdornedElement.DesiredSize.Width + extend * 2.0 + leftExtend + rightExtend , AdornedElement.DesiredSize.Height + extend * 2.0 + topExtend + bottomExtend);
            // The 4.5-wide stroke is centred on the rectangle's edge, so about half of it lies
            // outside the computed rectangle.
            Pen renderPen = new Pen(m_PenBrush, 4.5 );


            if (isFilled)
            {
                // Corner radius is 3 in both directions for either branch.
                a_drawingContext.DrawRoundedRectangle(m_fillBrush, renderPen, adornedElementRect , 3, 3);
            }
            else
            {
                a_drawingContext.DrawRoundedRectangle(null, renderPen, adornedElementRect , 3, 3);
            }
        }                
    }
}
