/*
 * Turns one click into a one-time shatter. The surface is rendered to a bitmap and hidden, then
 * replaced by a 6 by 6 grid of rectangles, each painting its own slice of that bitmap. Each piece
 * runs its own translate, rotate and fade animations. Every fade counts down a shared counter that
 * is set before any piece starts, and the last fade to finish empties the canvas and raises
 * Finished. Nothing resets the shattered flag, so the surface stays hidden afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace WPFCustomControls.Presentations
{
    /// <summary>
    /// When clicked, breaks its surface (the template part PART_Surface) into pieces that fly
    /// apart on PART_Pieces and fade, then raises Finished. It shatters only once.
    /// </summary>
    [TemplatePart(Name = "PART_Surface", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_Pieces", Type = typeof(Canvas))]
    public class ShatteringControl : Control
    {
        #region Fields

        /// <summary>
        /// There are thirty-six pieces in all. The counter in Shatter is set from these two
        /// constants, so it matches the number of pieces the loops launch.
        /// </summary>
        private const int PieceRows = 6;
        private const int PieceColumns = 6;

        /// <summary>
        /// How far a piece flies, as a multiple of its distance from the centre of the surface.
        /// </summary>
        private const double Spread = 3.0;

        private static readonly Duration FlightDuration = new Duration(TimeSpan.FromMilliseconds(900));
        /// <summary>
        /// Shared by every instance; it only scatters each piece's path and spin.
        /// </summary>
        private static readonly Random sRandom = new Random();

        private FrameworkElement mSurface;
        private Canvas mPieces;
        private bool mIsShattered;
        /// <summary>
        /// Counts the pieces whose fade has not yet completed; Finished is raised when it falls
        /// back to zero.
        /// </summary>
        private int mPiecesInFlight;

        #endregion

        #region Constructors

        static ShatteringControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ShatteringControl), new FrameworkPropertyMetadata(typeof(ShatteringControl)));
        }

        #endregion

        #region Finished Event

        public static readonly RoutedEvent FinishedEvent = EventManager.RegisterRoutedEvent(
            "Finished", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ShatteringControl));

        /// <summary>
        /// Raised once, when the last piece has faded.
        /// </summary>
        public event RoutedEventHandler Finished
        {
            add { AddHandler(FinishedEvent, value); }
            remove { RemoveHandler(FinishedEvent, value); }
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            mSurface = GetTemplateChild("PART_Surface") as FrameworkElement;
            mPieces = GetTemplateChild("PART_Pieces") as Canvas;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Shatter();
        }

        #endregion

        #region Shattering

        private void Shatter()
        {
            // A click does nothing when either template part is missing, or before layout has
            // given the surface at least one unit of width and height; in those cases the control
            // can still shatter on a later click.
            if (mIsShattered || mSurface == null || mPieces == null || mSurface.ActualWidth < 1 || mSurface.ActualHeight < 1)
            {
                return;
            }

            // Set before any animation starts, so clicks during the flight are ignored.
            mIsShattered = true;
            double width = mSurface.ActualWidth;
            double height = mSurface.ActualHeight;
            // The picture is taken before the surface is hidden, so the pieces carry its current
            // look.
            BitmapSource picture = TakePicture(mSurface, width, height);
            mSurface.Visibility = Visibility.Hidden;

            // Example: a 300 by 120 surface gives pieces of 50 by 20.
            double pieceWidth = width / PieceColumns;
            double pieceHeight = height / PieceRows;
            // Set to the full count before launching, because each fade completes later and
            // decrements it.
            mPiecesInFlight = PieceRows * PieceColumns;
            for (int row = 0; row < PieceRows; row++)
            {
                for (int column = 0; column < PieceColumns; column++)
                {
                    Rect area = new Rect(column * pieceWidth, row * pieceHeight, pieceWidth, pieceHeight);
                    LaunchPiece(picture, area, width, height);
                }
            }
        }

        /// <summary>
        /// Drawn through a VisualBrush so the picture starts at the surface's own corner, whatever
        /// its offset in the template.
        /// </summary>
        private static BitmapSource TakePicture(Visual surface, double width, double height)
        {
            DrawingVisual drawing = new DrawingVisual();
            using (DrawingContext context = drawing.RenderOpen())
            {
                context.DrawRectangle(new VisualBrush(surface), null, new Rect(0, 0, width, height));
            }

            // The size is rounded up to whole pixels. At 96 DPI one device-independent unit is one
            // pixel, so a piece's area in units is also its area in the bitmap.
            RenderTargetBitmap picture = new RenderTargetBitmap((int)Math.Ceiling(width), (int)Math.Ceiling(height), 96, 96, PixelFormats.Pbgra32);
            picture.Render(drawing);
            // Frozen because one bitmap backs the brush of every piece and is not changed again.
            picture.Freeze();
            return picture;
        }

        /// <summary>
        /// A piece shows its area of the picture and flies away from the centre, turning and
        /// fading as it goes.
        /// </summary>
        private void LaunchPiece(BitmapSource picture, Rect area, double width, double height)
        {
            TranslateTransform flight = new TranslateTransform();
            RotateTransform spin = new RotateTransform();
            // The group applies spin before flight, both about the piece's centre, so the piece
            // turns in place while the translation moves it in a straight line.
            Rectangle piece = new Rectangle()
            {
                Width = area.Width,
                Height = area.Height,
                Fill = new ImageBrush(picture) { Viewbox = area, ViewboxUnits = BrushMappingMode.Absolute },
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = new TransformGroup() { Children = { spin, flight } }
            };
            // Each piece starts at its area's offset on the canvas, so at first the pieces sit in
            // the grid of the picture.
            Canvas.SetLeft(piece, area.X);
            Canvas.SetTop(piece, area.Y);
            mPieces.Children.Add(piece);

            // The piece flies to Spread times the offset of its centre from the surface's centre,
            // plus up to half a piece either way. Example: with width 300, a column 0 piece has
            // its centre at 25, an offset of -125, and a target of -375 give or take 25.
            double awayX = (area.X + area.Width / 2 - width / 2) * Spread + Jitter(area.Width);
            double awayY = (area.Y + area.Height / 2 - height / 2) * Spread + Jitter(area.Height);
            flight.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(0.0, awayX, FlightDuration));
            flight.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(0.0, awayY, FlightDuration));
            // Ends at a random angle between -360 and 360 degrees.
            spin.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(0.0, Jitter(720.0), FlightDuration));

            DoubleAnimation fade = new DoubleAnimation(1.0, 0.0, FlightDuration);
            fade.Completed += HandlePieceFaded;
            piece.BeginAnimation(UIElement.OpacityProperty, fade);
        }

        private static double Jitter(double range)
        {
            // Returns a value in [-range/2, range/2), since NextDouble is in [0, 1).
            return (sRandom.NextDouble() - 0.5) * range;
        }

        private void HandlePieceFaded(object sender, EventArgs e)
        {
            mPiecesInFlight--;
            // The canvas is cleared only after the last fade, so no piece disappears early.
            if (mPiecesInFlight == 0)
            {
                mPieces.Children.Clear();
                RaiseEvent(new RoutedEventArgs(FinishedEvent, this));
            }
        }

        #endregion
    }
}
