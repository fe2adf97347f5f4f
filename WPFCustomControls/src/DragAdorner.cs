using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WPFCustomControls
{
    /// <summary>
    /// A see-through ghost of a dragged element, drawn over its window, that follows the mouse
    /// until it is disposed.
    /// </summary>
    public class DragAdorner : UIElementAdorner, IDisposable
    {
        #region Fields
        private readonly AdornerLayer mLayer;

        /// <summary>
        /// Where the mouse is on the ghost.
        /// </summary>
        private readonly Point mGrabOffset;
        #endregion

        private DragAdorner(UIElement root, UIElement ghost, Point grabOffset) : base(root, ghost)
        {
            mGrabOffset = grabOffset;
            UseTransform = true;
            IsHitTestVisible = false;
            mLayer = AdornerLayer.GetAdornerLayer(root);
            if (mLayer != null)
            {
                mLayer.Add(this);
            }
            // The drag source raises GiveFeedback all through the drag, and it reaches the window
            // content on its way up.
            root.AddHandler(DragDrop.GiveFeedbackEvent, new GiveFeedbackEventHandler(HandleGiveFeedback), true);
            FollowMouse();
        }

        /// <summary>
        /// When true, the ghost also takes the render transform of the element it is drawn over.
        /// </summary>
        public bool UseTransform { get; set; }

        /// <summary>
        /// Shows a ghost of the element at the given opacity. With keepGrabOffset the ghost keeps
        /// the spot of the element that the mouse grabbed under the mouse; otherwise its corner
        /// follows the mouse.
        /// </summary>
        public static DragAdorner AttachDragAdorner(UIElement element, double opacity, bool keepGrabOffset)
        {
            Window window = Window.GetWindow(element);
            UIElement root = (window != null ? window.Content as UIElement : null) ?? element;

            Rectangle ghost = new Rectangle()
            {
                Width = element.RenderSize.Width,
                Height = element.RenderSize.Height,
                Fill = new VisualBrush(element),
                Opacity = opacity,
                IsHitTestVisible = false
            };
            Point grabOffset = keepGrabOffset ? System.Windows.Input.Mouse.GetPosition(element) : new Point();
            return new DragAdorner(root, ghost, grabOffset);
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            return UseTransform ? base.GetDesiredTransform(transform) : new TranslateTransform(Location.X, Location.Y);
        }

        public void Dispose()
        {
            AdornedElement.RemoveHandler(DragDrop.GiveFeedbackEvent, new GiveFeedbackEventHandler(HandleGiveFeedback));
            if (mLayer != null)
            {
                mLayer.Remove(this);
            }
        }

        private void HandleGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            FollowMouse();
        }

        /// <summary>
        /// The mouse is read from the screen, as the drag keeps mouse events from the window.
        /// </summary>
        private void FollowMouse()
        {
            Point mouse = AdornedElement.PointFromScreen(ManagedServices.Mouse.GetCursorPos());
            Location = new Point(mouse.X - mGrabOffset.X, mouse.Y - mGrabOffset.Y);
            if (mLayer != null)
            {
                mLayer.Update(AdornedElement);
            }
        }
    }
}
