/*
 * Indexer that turns a resource path into an image, preferring the second, 32-pixel frame. It
 * applies the same light-theme path rewrite on every lookup and returns null when loading fails.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.Aec.UI.Ribbon.Data
{
    public class ThemedLImageSource
    {
        public ThemedLImageSource()
        {
        }

        public ImageSource this[string value]
        {
            get
            {
                ImageSource source;
                GetImageSource(value, out source);
                return source;
            }
        }
        /// <summary>
        /// The path must contain ".dll" while the light theme is active. The rewrite runs before
        /// the try block, so an exception from it reaches the caller.
        /// </summary>
        private void GetImageSource(string str, out System.Windows.Media.ImageSource source)
        {
            if (ActiveThemeColor.CurrentTheme == ColorThemeEnum.Light)
            {
                // insert '_light' before '.dll' in the existing path parameter 
                // str = "C:\temp.dll\Image.bmp" 
                // change required = "C:\temp_light.dll\Image.bmp"
                str = str.Insert(str.IndexOf(".dll"), "_light");
            }

            IconBitmapDecoder bitmapDecoder = null;
            source = null;
            try
            {
                Uri imageTocheck = new Uri(str);
                bitmapDecoder = new IconBitmapDecoder(imageTocheck, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                source = bitmapDecoder.Frames[1];
                // Frame 1 is replaced only when neither side is 32: a 16x16 second frame falls
                // back to frame 0, while a 32x16 one is kept.
                if (source.Width != 32 && source.Height != 32)
                {
                    source = bitmapDecoder.Frames[0];
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                source = null;
            }
        }

    }
}
