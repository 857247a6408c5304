/*
 * Keeps an external PreviewSlider matched to the zoom of a DocumentViewer. It steps zoom by 50
 * between 50 and 1600 on the zoom commands. PreviewSlider must be set before any wheel or zoom
 * input.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeConnectUI.UserControls
{
    public class DocumentViewerExtension : DocumentViewer
    {
        public Slider PreviewSlider { get; set; }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            PreviewSlider.Value = Zoom;
        }

        protected override void OnIncreaseZoomCommand()
        {
            // Any value below 1600 still gains 50, so 1580 becomes 1630; the next press snaps it
            // to 1600.
            if (Zoom >= 1600)
            {
                Zoom = 1600;
                PreviewSlider.Value = 1600;
            }
            else
            {
                Zoom += 50;
                PreviewSlider.Value = Zoom;
            }
        }

        protected override void OnDecreaseZoomCommand()
        {
            // Mirrors the upper bound: 60 drops to 10, and the next press sets it to 50.
            if (Zoom <= 50)
            {
                Zoom = 50;
                PreviewSlider.Value = 50;
            }
            else
            {
                Zoom -= 50;
                PreviewSlider.Value = Zoom;
            }
        }
    }
}
