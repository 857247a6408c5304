/*
 * Draws a half-transparent watermark over a control as an adorner that ignores hit testing, so
 * input still reaches the control beneath. Its single ContentPresenter child is sized to the
 * control's rendered size and is shown or hidden along with the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace DorteVan.HelperClasses
{
    public class WatermarkAdorner : Adorner
    {
        private readonly ContentPresenter contentPresenter;

        /// <summary>
        /// The adorned element must be a Control, because the margin below casts it and any other
        /// UIElement fails here. Margin plus padding places the watermark where the content starts:
        /// a left margin of 2 and a left padding of 3 give a left offset of 5.
        /// </summary>
        public WatermarkAdorner(UIElement adornedElement, object watermark)
              : base(adornedElement)
        {
            this.IsHitTestVisible = false;

            this.contentPresenter = new ContentPresenter
            {
                Content = watermark,
                Opacity = 0.5,
                Margin = new Thickness(Control.Margin.Left + Control.Padding.Left, Control.Margin.Top + Control.Padding.Top, 0, 0),
            };

            // Items controls other than combo boxes get the watermark centred rather than placed
            // at the top-left.
            if (this.Control is ItemsControl && !(this.Control is ComboBox))
            {
                this.contentPresenter.VerticalAlignment = VerticalAlignment.Center;
                this.contentPresenter.HorizontalAlignment = HorizontalAlignment.Center;
            }

            var visibiltyBinding = new Binding("IsVisible")
            {
                Source = this.AdornedElement,
                Converter = new BooleanToVisibilityConverter()
            };
            this.SetBinding(VisibilityProperty, visibiltyBinding);  // Watermark gets Visibility from the Adorner Property
        }
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        private Control Control
        {
            get { return (Control)this.AdornedElement; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return this.contentPresenter;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            this.contentPresenter.Measure(this.Control.RenderSize);
            return this.Control.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            this.contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
