/*
 * Draws a right-pointing arrow as a polyline named Arrow, using a stroke brush, a stroke thickness
 * and a barb length as dependency properties. The points are computed from Width and Height only
 * when HandleInitialized runs, so later changes to size or properties do not redraw the arrow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WPFCustomControls.Customization
{
    /// <summary>
    /// Interaction logic for InsertArrow.xaml
    /// </summary>
    public partial class InsertArrow : UserControl
    {
        public static readonly DependencyProperty StrokeThicknessProperty =
        DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(InsertArrow), new PropertyMetadata(2.0));

        public static readonly DependencyProperty PointLengthProperty =
            DependencyProperty.Register(nameof(PointLength), typeof(double), typeof(InsertArrow), new PropertyMetadata(3.0));

        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register(nameof(Stroke), typeof(Brush), typeof(InsertArrow), new PropertyMetadata(Brushes.Black));

        public InsertArrow()
        {
            InitializeComponent();
            // Bindings on Arrow resolve against this control's properties.
            Arrow.DataContext = this;
        }

        public double StrokeThickness
        {
            set { SetValue(StrokeThicknessProperty, value); }
            get { return (double)GetValue(StrokeThicknessProperty); }
        }

        public double PointLength
        {
            set { SetValue(PointLengthProperty, value); }
            get { return (double)GetValue(PointLengthProperty); }
        }

        public Brush Stroke
        {
            set { SetValue(StrokeProperty, value); }
            get { return (Brush)GetValue(StrokeProperty); }
        }

        private void HandleInitialized(object sender, System.EventArgs e)
        {
            BuildPoints();
        }

        private void BuildPoints()
        {
            // Clearing first keeps a repeated call from appending a second arrow.
            Arrow.Points.Clear();
            // Width and Height must be set explicitly; left unset they are NaN and so is every
            // point. Inset by StrokeThickness, the stroke stays inside the bounds. With Width 20,
            // Height 10 and the defaults 2 and 3, the shaft runs from (2,5) to (18,5).
            Arrow.Points.Add(new Point(StrokeThickness, Height / 2));
            Arrow.Points.Add(new Point(Width - StrokeThickness, Height / 2));

            // Each barb is traced out from the tip and back again, giving (15,2), (18,5), (15,8),
            // (18,5). PointLength is the barb's horizontal reach.
            Arrow.Points.Add(new Point(Width - StrokeThickness - PointLength, StrokeThickness));
            Arrow.Points.Add(new Point(Width - StrokeThickness, Height / 2));
            Arrow.Points.Add(new Point(Width - StrokeThickness - PointLength, Height - StrokeThickness));
            Arrow.Points.Add(new Point(Width - StrokeThickness, Height / 2));
        }
    }
}
