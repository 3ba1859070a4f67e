/*
 * Flows visible children left to right and wraps to a new row when the next child would pass the
 * width. Measuring and laying out run the same Arrange pass, which places children only when
 * asked, so the measured size always matches the layout. Spacing goes both between children in a
 * row and between rows.
 */
using System;
using Xamarin.Forms;

namespace SyveNo.ClientApp.Controls
{
    /// <summary>
    /// Lays its children out left to right and starts a new row when the next child does not fit.
    /// </summary>
    public class WrapLayout : Layout<View>
    {
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(WrapLayout), 0.0,
            propertyChanged: (bindable, oldvalue, newvalue) => ((WrapLayout)bindable).InvalidateLayout());

        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(Arrange(widthConstraint, false));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            Arrange(width, true, x, y);
        }

        private Size Arrange(double width, bool place, double x = 0, double y = 0)
        {
            double left = 0, top = 0, rowHeight = 0, widest = 0;
            foreach (var child in Children)
            {
                if (!child.IsVisible)
                    continue;
                var size = child.Measure(width, double.PositiveInfinity).Request;
                // The left > 0 test stops a child wider than the whole width from leaving an empty
                // row above it. Example: width 100, spacing 10, children 60x20 then 50x30. The
                // second child would end at 120, so it starts a new row at top 30, and the result
                // is 60 wide (trailing spacing is not counted) and 60 high.
                if (left > 0 && left + size.Width > width)
                {
                    left = 0;
                    top += rowHeight + Spacing;
                    rowHeight = 0;
                }
                if (place)
                    LayoutChildIntoBoundingRegion(child, new Rectangle(x + left, y + top, size.Width, size.Height));
                left += size.Width + Spacing;
                rowHeight = Math.Max(rowHeight, size.Height);
                widest = Math.Max(widest, left - Spacing);
            }
            return new Size(widest, top + rowHeight);
        }
    }
}
