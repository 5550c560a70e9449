using System;
using System.IO;
using System.Windows.Media.Imaging;
using Depiction.Core.Service;
using Depiction.UI.Core;

namespace Depiction.Core.Utility
{
    public static class RasterImageElementProcessor
    {
        #region ImageProcessing

        /// <summary>
        /// Adds an image from the disk as a bitmap resource to the current story
        /// </summary>
        /// <param name="imageFilename"> </param>
        /// <param name="imageKey"> </param>
        /// <returns>True if the image was successfully added to the bitmapresources, false if image file can't be read</returns>
        public static bool AddBitmapResourceToStory(string imageFilename, string imageKey)
        {
            //If the image has already been cached, then return
            if (CommonData.Story.BitmapResources.Contains(imageKey))
                return true;

            BitmapImage bitmap = GetIconBitmap(imageFilename);
            if (bitmap == null)
                return false;

            CommonData.Story.BitmapResources.Add(imageKey, bitmap);
            return true;
        }

        public static bool AddBitmapResourceToStory (System.Uri imagePath)
        {
            String imageFilename = imagePath.AbsoluteUri;
            
            //If the image has already been cached, then return
            if (CommonData.Story.BitmapResources.Contains(imageFilename))
                return true;

            BitmapImage bitmap = GetIconBitmap(imagePath);
            if (bitmap == null)
                return false;

            CommonData.Story.BitmapResources.Add(imageFilename, bitmap);
            return true;
        }

        /// <summary>
        /// Adds an image from the disk as a bitmap resource to the current story
        /// </summary>
        /// <param name="imageFilename"></param>
        /// <returns>True if the image was successfully added to the bitmapresources, false if image file can't be read</returns>
        public static bool AddReplaceBitmapResourceToStory(string imageFilename, string imageKey)
        {
            if(CommonData.Story.BitmapResources.Contains(imageKey))
                CommonData.Story.BitmapResources.Remove(imageKey);

            BitmapImage bitmap = GetIconBitmap(imageFilename);
            if (bitmap == null)
                return false;

            CommonData.Story.BitmapResources.Add(imageKey, bitmap);
            return true;
        }

        /// <summary>
        /// Retrieves the bitmap for an element's icon
        /// </summary>
        /// <param name="iconPath"></param>
        /// <returns>The bitmap from the filesystem, or null if the file can't be read or is not a supported image type</returns>
        private static BitmapImage GetIconBitmap(string iconPath)
        {
            try
            {
                var img = new BitmapImage();

                using (Stream filStream = new FileStream(iconPath, FileMode.Open, FileAccess.Read))
                {
                    img.BeginInit();
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.StreamSource = filStream;
                    img.EndInit();
                    img.Freeze();
                }
                return img;
            }
            catch (Exception exception) when (exception is NotSupportedException || exception is IOException || exception is UnauthorizedAccessException || exception is FileFormatException)
            {
                //File is missing, unreadable or not a supported image type
                return null;
            }
        }

        public static bool IsImagePNG(string fileName)
        {
            var source = new Uri(fileName);

            try
            {
                var dummy = new PngBitmapDecoder(source, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                return true;
            }
            catch { }

            return false;
        }

        private static BitmapImage GetIconBitmap(Uri iconPath)
        {
            try
            {
                var img = new BitmapImage(iconPath);
                return img;
            }
            catch (Exception exception) when (exception is NotSupportedException || exception is IOException || exception is UnauthorizedAccessException || exception is FileFormatException)
            {
                //File is missing, unreadable or not a supported image type
                return null;
            }
        }

        #endregion
    }
}
