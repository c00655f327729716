/*
 * Indexer that turns a resource path into an image, preferring a 16-pixel frame. It rewrites the
 * path for the light color theme on every lookup and returns null when the image cannot be loaded.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.Aec.UI.Ribbon.Data
{
    public class ThemedImageSource
    {
        public ThemedImageSource()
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
                source = bitmapDecoder.Frames[0];
                // Frame 0 is replaced only when neither side is 16: a 32x32 first frame switches
                // to frame 1, while a 16x32 one is kept.
                if (source.Width != 16 && source.Height != 16)
                {
                    source = bitmapDecoder.Frames[1];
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
