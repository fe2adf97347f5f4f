/*
 * Shows one UI element over a target element by hosting it as the adorner's only visual child.
 * Setting AdornerElement swaps the hosted child, layout measures that child and arranges it at its
 * own desired size, and the render transform shifts it by Location.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace WPFCustomControls
{
	public class UIElementAdorner : Adorner
    {
		/// <summary>
		/// Each change runs OnAdornerElementChanged, which keeps the visual tree in step with the
		/// value. The default of null means no child is hosted.
		/// </summary>
		public static readonly DependencyProperty AdornerElementProperty = DependencyProperty.Register("AdornerElement", typeof(UIElement), typeof(UIElementAdorner), new PropertyMetadata(null, OnAdornerElementChanged));

		public UIElementAdorner(UIElement target) : base(target)
		{
		}

        public UIElementAdorner(UIElement target, UIElement display) : base(target)
		{
			AdornerElement = display;
		}


        public UIElement AdornerElement
		{
			get
			{
				return (UIElement)GetValue(AdornerElementProperty);
			}
			set
			{
				SetValue(AdornerElementProperty, value);
			}
		}

		/// <summary>
		/// The shown element is this adorner's visual child, so it is measured and drawn with it.
		/// </summary>
		private static void OnAdornerElementChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			UIElementAdorner adorner = (UIElementAdorner)sender;
			// The old child is detached before the new one is added, so the tree matches
			// VisualChildrenCount, which reports at most one child.
			if (e.OldValue != null)
				adorner.RemoveVisualChild((Visual)e.OldValue);
			if (e.NewValue != null)
			{
				// An element that an earlier adorner showed, like a reused marker, moves to this one.
				UIElementAdorner previous = VisualTreeHelper.GetParent((Visual)e.NewValue) as UIElementAdorner;
				if (previous != null)
					previous.RemoveVisualChild((Visual)e.NewValue);
				adorner.AddVisualChild((Visual)e.NewValue);
			}
		}

		/// <summary>
		/// This is the offset used by GetDesiredTransform. For example, (10, 5) moves the element
		/// 10 right and 5 down.
		/// </summary>
		public Point Location
		{
			get;
			set;
		}

		protected override Visual GetVisualChild(int index)
		{
			// The index is ignored because 0 is the only valid index.
			return AdornerElement;
		}

		protected override int VisualChildrenCount
		{
			get
			{
				// With no element shown there is no child to hand out.
				return AdornerElement != null ? 1 : 0;
			}
		}

		protected override Size MeasureOverride(Size constraint)
		{
			if (AdornerElement != null)
				AdornerElement.Measure(constraint);
			return base.MeasureOverride(constraint);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			if (AdornerElement != null)
				AdornerElement.Arrange(new Rect(0, 0, AdornerElement.DesiredSize.Width, AdornerElement.DesiredSize.Height));
			return base.ArrangeOverride(finalSize);
		}

		public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
		{
			// The base transform is applied first, and then the Location shift.
			return new GeneralTransformGroup()
			{
				Children = { base.GetDesiredTransform(transform), new TranslateTransform(Location.X, Location.Y) }
			};
		}
    }
}
