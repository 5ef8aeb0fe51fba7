/*
 * Turns a bool into either a shared, animated brush or null, so any element bound with this
 * converter gets the same moving highlight. The static constructor starts endless offset
 * animations on the middle gradient stops of the single brush. Every element that receives the
 * brush therefore shows the same sweep in step.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Converter from bool to flash brush.
    /// </summary>
    public class CBoolToFlashBrushConverter : IValueConverter
    {
        // To reduce memory usage and improve performance, all objects in the XAML reference a central
        // brush.
        private static LinearGradientBrush m_FlashBrush = new LinearGradientBrush(
                                  new GradientStopCollection(new GradientStop[]
					{ 
						new GradientStop(Color.FromArgb(50, 255,165,0),-0.2),
						new GradientStop(Color.FromArgb(50, 255,165,0),-0.2),
						new GradientStop(Color.FromArgb(50, 255,255,224),-0.1),
						new GradientStop(Color.FromArgb(50, 255,165,0),0),
						new GradientStop(Color.FromArgb(50, 255,165,0),1.2) 
					}));
 
        /// <summary>
        /// Stops 1 to 3 each move by 1.5 over two seconds, so stop 1 goes from -0.2 to 1.3, stop 2
        /// from -0.1 to 1.4, and stop 3 from 0 to 1.5. The light band at stop 2 passes across the
        /// whole brush. Stops 0 and 4 stay fixed. AccelerationRatio 1 starts each pass slowly and
        /// ends it fast. Each repeat restarts from the stops' base offsets.
        /// </summary>
        static CBoolToFlashBrushConverter()
        {
            DoubleAnimation moveWhite = new DoubleAnimation
            {
                By = 1.5,
                RepeatBehavior = RepeatBehavior.Forever,
                Duration = new TimeSpan(0, 0, 2),
                AccelerationRatio = 1
            };
            DoubleAnimation moveOffWhiteUp = new DoubleAnimation
            {
                By = 1.5,
                RepeatBehavior = RepeatBehavior.Forever,
                Duration = new TimeSpan(0, 0, 2),
                AccelerationRatio = 1
            };
            DoubleAnimation moveOffWhiteDown = new DoubleAnimation
            {
                By = 1.5,
                RepeatBehavior = RepeatBehavior.Forever,
                Duration = new TimeSpan(0, 0, 2),
                AccelerationRatio = 1
            };
            m_FlashBrush.GradientStops[1].BeginAnimation(GradientStop.OffsetProperty, moveWhite);
            m_FlashBrush.GradientStops[2].BeginAnimation(GradientStop.OffsetProperty, moveOffWhiteUp);
            m_FlashBrush.GradientStops[3].BeginAnimation(GradientStop.OffsetProperty, moveOffWhiteDown);
        }
 
        /// <summary>
        /// The value is cast to bool, so it must be a bool. False gives null, which means no brush
        /// at all.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Convert from bool to GradientBrush.
            if ((bool)value == true)
                return m_FlashBrush;
            else
                return null; 
        }
 
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack is not supported for a OneWay binding.
            throw new NotSupportedException();
        }
    }
}
