using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Depiction.Core.Service
{
    /// <summary>
    /// This class is used to load and save bitmaps to file.
    /// </summary>
    public class BitmapSaveToFileHelper
    {
        private BitmapImage bitmap;

        #region Constructors

        /// <summary>
        /// Constructor which initiates the BitmapSave object with a bitmapsource.
        /// </summary>
        /// <param name="bitmap">The source to initiate the object with.</param>
        public BitmapSaveToFileHelper(BitmapImage bitmap)
        {
            this.bitmap = bitmap;
        }

        /// <summary>
        /// Empty constructor for the BitmapSave object.
        /// </summary>
        public BitmapSaveToFileHelper()
        {
        }

        #endregion

        /// <summary>
        /// Gets the bitmap, whether it has called LoadFromFile or set in the constructor.
        /// </summary>
        public BitmapImage Bitmap
        {
            get { return bitmap; }
        }

        /// <summary>
        /// Loads a bitmap from a file.
        /// </summary>
        /// <param name="fileName">The filename to load the BitmapImage from.</param>
        /// <returns>True while no errors occur.</returns>
        public bool LoadFromFile(string fileName)
        {
            bitmap = new BitmapImage();
            Bitmap.BeginInit();
            Bitmap.CacheOption = BitmapCacheOption.OnLoad;
            Bitmap.UriSource = new Uri(fileName);
            Bitmap.EndInit();
            Bitmap.Freeze();
            return true;
        }

        /// <summary>
        /// 	<para>Will save the bitmap loaded with LoadFromFile or set in the constructor with the name</para>
        /// <para>given.</para>
        /// </summary>
        /// <param name="fileName">The filename to save to.</param>
        /// <returns>True while no errors occur.</returns>
        public bool SaveToFile(string fileName)
        {
            return SaveBitmap(Bitmap, fileName);
        }

        /// <summary>
        /// Saves any bitmapsource object to a file.
        /// </summary>
        /// <param name="bitmap">The bitmapsource to save to the file.</param>
        /// <param name="fileName">The filename to save the bitmapsource to.</param>
        /// <returns>True while no errors occur.</returns>
        public static bool SaveBitmap(BitmapSource bitmap, string fileName)
        {
            if (bitmap != null)
            {
                BitmapEncoder enc = new JpegBitmapEncoder();
                //Set JPG quality to 80
                ((JpegBitmapEncoder) enc).QualityLevel = 80;

                //Set output file extensions
                if (Path.HasExtension(fileName))
                {
                    switch (Path.GetExtension(fileName).ToLower())
                    {
                        case ".gif":
                        case ".giff":
                            {
                                enc = new GifBitmapEncoder();
                                break;
                            }
                        case ".tiff":
                        case ".tif":
                            {
                                enc = new TiffBitmapEncoder();
                                break;
                            }
                        case ".png":
                            {
                                enc = new PngBitmapEncoder();
                                break;
                            }
                    }
                }

                //Encode and save
                var stream = new FileStream(fileName, FileMode.Create);
                try
                {
                    enc.Frames.Add(BitmapFrame.Create(bitmap));
                    enc.Save(stream);
                }
                finally
                {
                    stream.Dispose();
                }
                return true;
            }

            return false;
        }
    }
}
