using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WPFCustomControls.Presentations
{
    /// <summary>
    /// Shows a front face and turns over to its back face, and back again, when clicked. The faces
    /// are the template parts PART_Front and PART_Back.
    /// </summary>
    [TemplatePart(Name = "PART_Front", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_Back", Type = typeof(FrameworkElement))]
    public class FlippingControl : Control
    {
        #region Fields

        /// <summary>
        /// Each half of the turn, folding the shown face away and unfolding the other, takes this
        /// long.
        /// </summary>
        private static readonly Duration HalfTurnDuration = new Duration(TimeSpan.FromMilliseconds(250));

        private readonly ScaleTransform mTurn = new ScaleTransform();
        private FrameworkElement mFront;
        private FrameworkElement mBack;
        private bool mIsShowingBack;
        private bool mIsTurning;

        #endregion

        #region Constructors

        static FlippingControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FlippingControl), new FrameworkPropertyMetadata(typeof(FlippingControl)));
        }

        public FlippingControl()
        {
            // The turn folds the control around its vertical centre line.
            RenderTransform = mTurn;
            RenderTransformOrigin = new Point(0.5, 0.5);
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            mFront = GetTemplateChild("PART_Front") as FrameworkElement;
            mBack = GetTemplateChild("PART_Back") as FrameworkElement;
            ShowFace();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Flip();
        }

        #endregion

        #region Turning

        /// <summary>
        /// Folds the shown face to nothing, swaps the faces, and unfolds the other one. A click while
        /// a turn runs is ignored.
        /// </summary>
        private void Flip()
        {
            if (mIsTurning)
            {
                return;
            }

            mIsTurning = true;
            DoubleAnimation fold = new DoubleAnimation(1.0, 0.0, HalfTurnDuration);
            fold.Completed += HandleFolded;
            mTurn.BeginAnimation(ScaleTransform.ScaleXProperty, fold);
        }

        private void HandleFolded(object sender, EventArgs e)
        {
            mIsShowingBack = !mIsShowingBack;
            ShowFace();

            DoubleAnimation unfold = new DoubleAnimation(0.0, 1.0, HalfTurnDuration);
            unfold.Completed += HandleUnfolded;
            mTurn.BeginAnimation(ScaleTransform.ScaleXProperty, unfold);
        }

        private void HandleUnfolded(object sender, EventArgs e)
        {
            mIsTurning = false;
        }

        private void ShowFace()
        {
            if (mFront != null)
            {
                mFront.Visibility = mIsShowingBack ? Visibility.Hidden : Visibility.Visible;
            }
            if (mBack != null)
            {
                mBack.Visibility = mIsShowingBack ? Visibility.Visible : Visibility.Hidden;
            }
        }

        #endregion
    }
}
