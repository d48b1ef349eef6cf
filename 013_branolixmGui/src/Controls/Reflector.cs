using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace branolix.m.Gui.Controls
{
    /// <summary>
    /// A control to contain content, such as an Image, that requires a reflection.
    /// </summary>
    public class Reflector : Decorator
    {
        /// <summary>
        /// One brush is reused on every render; its Visual is reassigned each time.
        /// </summary>
        private VisualBrush reflectionBrush;

        private LinearGradientBrush reflectionOpacityMask;

        #region Constructors
        /// <summary>
        /// Creates a new instance of the Reflector class.
        /// </summary>
        public Reflector() : base()
        {
            VerticalAlignment = VerticalAlignment.Center;
            HorizontalAlignment = HorizontalAlignment.Center;
            reflectionOpacityMask = new LinearGradientBrush();
            reflectionOpacityMask.StartPoint = new Point(0, 0);
            reflectionOpacityMask.EndPoint = new Point(0, 1);
            // The reflection is opaque over its top half, fades out by 0.8 and stays clear to the
            // bottom. For an 80px reflection, it is solid to 40px and gone by 64px.
            reflectionOpacityMask.GradientStops.Add(new GradientStop(Colors.White, 0.0));
            reflectionOpacityMask.GradientStops.Add(new GradientStop(Colors.White, 0.5));
            reflectionOpacityMask.GradientStops.Add(new GradientStop(Colors.Transparent, 0.8));
            reflectionOpacityMask.GradientStops.Add(new GradientStop(Colors.Transparent, 1.0));

            reflectionBrush = new VisualBrush();
            // None keeps the child at its own size rather than stretching it over the rectangle.
            reflectionBrush.Stretch = Stretch.None;
            reflectionBrush.TileMode = TileMode.None;
            // A ScaleY of -1 flips the child vertically to form the mirror image.
            reflectionBrush.RelativeTransform = new ScaleTransform { ScaleX = 1, ScaleY = -1 };
        }
        #endregion

        #region Methods

        #region Measure/Arrange/Render
        /// <summary>
        /// Measures the Control using the width of the child and twice the height of the child for the reflection.
        /// </summary>
        /// <param name="constraint">size constraint.</param>
        /// <returns>desired size.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            if (Child == null)
            {
                return new Size(0, 0);
            }

            // A child wanting 120x80 makes this report 120x160, leaving room for the reflection.
            Child.Measure(constraint);
            Size childSize = Child.DesiredSize;
            double desiredWidth = childSize.Width;
            double desiredHeight = childSize.Height;
            return new Size(desiredWidth, desiredHeight * 2.0);
        }

        /// <summary>
        /// Arranges the child in the upper half of the Control, leaving the lower half for the reflection.
        /// </summary>
        /// <param name="arrangeBounds">bounds to arrange in.</param>
        /// <returns>actual size.</returns>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (Child == null)
            {
                return new Size(0, 0);
            }

            // For bounds of 120x160 the child gets (0,0,120,80); returning the full bounds keeps
            // the lower half for the reflection.
            Child.Arrange(new Rect(0, 0, arrangeBounds.Width, arrangeBounds.Height / 2.0));
            return arrangeBounds;
        }

        /// <summary>
        /// Renders the children and the children reversed using a VisualBrush source for the reflection effect.
        /// </summary>
        /// <param name="drawingContext">drawing context.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Combined with the 0.3 opacity, the brightest part of the reflection is 30% visible.
            drawingContext.PushOpacityMask(reflectionOpacityMask);
            drawingContext.PushOpacity(0.3);
            // Assigning the brush here picks up a replaced Child.
            reflectionBrush.Visual = Child;
            // A relative transform works in the brush's unit square, so the flip centre is its
            // middle.
            ((ScaleTransform)reflectionBrush.RelativeTransform).CenterX = 0.5;
            ((ScaleTransform)reflectionBrush.RelativeTransform).CenterY = 0.5;
            drawingContext.DrawRectangle(
                reflectionBrush,
                null,
                new Rect(0, ActualHeight / 2.0, ActualWidth, ActualHeight / 2.0));
            // Two pops match the two pushes; an unmatched push would carry the mask and opacity
            // into later drawing.
            drawingContext.Pop();
            drawingContext.Pop();
        }
        #endregion
        #endregion
    }
}
