using System.ComponentModel;
using System.Windows.Media;
using Autodesk.Internal.Windows;
using Autodesk.Windows;

namespace WPFCustomControls
{
    /// <summary>
    /// The toggle button that action items are shown with. Image shows AlternateImage while the
    /// button is checked and OriginalImage otherwise; OriginalImage is the image that is saved,
    /// and setting Image keeps it in step.
    /// </summary>
    public class MaxRibbonToggleButton : RibbonToggleButton
    {
        #region Constants
        public static readonly string AlternateImagePropertyName = "AlternateImage";
        public static readonly string TextMaxscriptCallbackPropertyName = "TextMaxscriptCallback";
        public static readonly string OriginalImagePropertyName = "OriginalImage";
        #endregion

        #region Fields
        private ImageSource mOriginalImage;
        private ImageSource mAlternateImage;
        private string mTextMaxscriptCallback;

        /// <summary>
        /// Set while Image is switched to the image of the check state, so that switch is not
        /// taken for a new original image.
        /// </summary>
        private bool mIsShowingCheckState;
        #endregion

        public MaxRibbonToggleButton()
        {
            this.PropertyChanged += HandlePropertyChanged;
            this.HostEvent += HandleHostEvent;
        }

        #region Properties
        [DefaultValue(null)]
        public ImageSource OriginalImage
        {
            get
            {
                return mOriginalImage;
            }
            set
            {
                if (value == mOriginalImage)
                {
                    return;
                }
                mOriginalImage = value;
                ShowCheckState();
                NotifyPropertyChanged(OriginalImagePropertyName);
            }
        }

        [DefaultValue(null)]
        public ImageSource AlternateImage
        {
            get
            {
                return mAlternateImage;
            }
            set
            {
                if (value == mAlternateImage)
                {
                    return;
                }
                mAlternateImage = value;
                ShowCheckState();
                NotifyPropertyChanged(AlternateImagePropertyName);
            }
        }

        /// <summary>
        /// A script whose answer becomes Text when the host asks items to read their property
        /// callbacks again.
        /// </summary>
        [DefaultValue(null)]
        public string TextMaxscriptCallback
        {
            get
            {
                return mTextMaxscriptCallback;
            }
            set
            {
                if (value == mTextMaxscriptCallback)
                {
                    return;
                }
                mTextMaxscriptCallback = value;
                NotifyPropertyChanged(TextMaxscriptCallbackPropertyName);
            }
        }
        #endregion

        public override void CopyFrom(RibbonItem source)
        {
            // The base copy also copies Image, which may be the alternate image; the original
            // image copied after it puts the right one back.
            base.CopyFrom(source);

            MaxRibbonToggleButton sourceButton = source as MaxRibbonToggleButton;
            if (sourceButton == null)
            {
                return;
            }
            OriginalImage = sourceButton.OriginalImage;
            AlternateImage = sourceButton.AlternateImage;
            TextMaxscriptCallback = sourceButton.TextMaxscriptCallback;
        }

        #region Event Handling
        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ImagePropertyName && !mIsShowingCheckState)
            {
                OriginalImage = Image;
            }
            else if (e.PropertyName == nameof(CheckState))
            {
                ShowCheckState();
            }
        }

        private void ShowCheckState()
        {
            try
            {
                mIsShowingCheckState = true;
                Image = (CheckState == true && AlternateImage != null) ? AlternateImage : OriginalImage;
            }
            finally
            {
                mIsShowingCheckState = false;
            }
        }

        private void HandleHostEvent(object sender, HostEventArgs e)
        {
            string newText = MaxHostEventArgs.QueryPropertyCallback(e, TextMaxscriptCallback);
            if (newText != null)
            {
                Text = newText;
            }
        }
        #endregion
    }

    /// <summary>
    /// A command item of a menu.
    /// </summary>
    public class MaxRibbonMenuItem : RibbonMenuItem
    {
    }

    /// <summary>
    /// A panel source whose TitleCallback script supplies the title when the host asks items to
    /// read their property callbacks again.
    /// </summary>
    public class MaxRibbonPanelSource : RibbonPanelSource
    {
        public static readonly string TitleCallbackPropertyName = "TitleCallback";

        private string mTitleCallback;

        public MaxRibbonPanelSource()
        {
            this.HostEvent += HandleHostEvent;
        }

        [DefaultValue(null)]
        public string TitleCallback
        {
            get
            {
                return mTitleCallback;
            }
            set
            {
                if (value == mTitleCallback)
                {
                    return;
                }
                mTitleCallback = value;
                NotifyPropertyChanged(TitleCallbackPropertyName);
            }
        }

        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);

            MaxRibbonPanelSource sourcePanel = source as MaxRibbonPanelSource;
            if (sourcePanel != null)
            {
                TitleCallback = sourcePanel.TitleCallback;
            }
        }

        private void HandleHostEvent(object sender, HostEventArgs e)
        {
            string newTitle = MaxHostEventArgs.QueryPropertyCallback(e, TitleCallback);
            if (newTitle != null)
            {
                Title = newTitle;
            }
        }
    }
}
