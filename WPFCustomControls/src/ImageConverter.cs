/*
 * Turns a path string or Uri into a frozen BitmapImage. ConvertFrom picks an absolute Uri, or
 * resolves a relative path against the caller's IUriContext base, and passes it to CreateBitmap;
 * no Uri or any exception yields null.
 */
namespace WPFCustomControls
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Windows.Markup;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Convert a string (file path) to a BitmapSource image.
    /// </summary>
    internal class ImageConverter : TypeConverter
    {
        #region Inner methods

        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            BitmapImage Image = null;

            try
            {
                var Path           = value as string;
                var ImageSourceUri = default( Uri );

                if ( ( Path != null ) && System.IO.Path.IsPathRooted( Path ) )
                {
                    // PATH IS ABSOLUTE

                    ImageSourceUri = new Uri( value as string, UriKind.Absolute );
                }
                else if ( ( Path != null ) && !System.IO.Path.IsPathRooted( Path ) )
                {
                    // PATH IS RELATIVE

                    var UriContext =
                        (IUriContext) context.GetService( typeof( IUriContext ) );

                    // Without a base Uri a relative path cannot be resolved, so ImageSourceUri
                    // stays null and null is returned.
                    if ( ( UriContext != null ) && ( UriContext.BaseUri != null ) )
                    {
                        ImageSourceUri = new Uri( UriContext.BaseUri, Path );
                    }
                }
                else
                {
                    // PATH IS AN URI

                    ImageSourceUri = value as Uri;
                }

                if ( ImageSourceUri != null )
                {
                    Image = CreateBitmap( ImageSourceUri );
                }
            }
            catch ( Exception )
            {
                if ( value != null )
                {
                    value.ToString();
                }
            }

            return Image;
        }

        private BitmapImage CreateBitmap( Uri aUri )
        {
            var Image = new BitmapImage();

            Image.BeginInit();
            Image.CacheOption    = BitmapCacheOption.None;
            // DelayCreation defers decoding until the image is first used, so a bad file may not
            // throw inside ConvertFrom's try block.
            Image.CreateOptions  = BitmapCreateOptions.DelayCreation;
            Image.UriSource      = aUri;
            Image.EndInit();

            // Freeze throws on objects that cannot be frozen, hence the check; a frozen image is
            // immutable and shareable across threads.
            if ( Image.CanFreeze )
            {
                Image.Freeze();
            }

            return Image;
        }

        #endregion
    }
}
