namespace DorteVan
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.CompilerServices;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;
    using SeldaTra;
    using System.Windows.Controls;


    /// <summary>
    /// Converts Uri to Image.
    /// Converter shall work as a value converter.
    /// </summary>
    public class BadgeUriToImageConverter : IValueConverter
    {
        /// <summary>
        /// convers an Uri to ImageSource
        /// </summary>
        /// <param name="value">Uri as string</param>
        /// <param name="targetType">Bitmap Image</param>
        /// <param name="parameter">To be passed over</param>
        /// <param name="culture">culture</param>
        /// <returns>ImageSource as object</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only string values are resolved; any other input, including a Uri object, yields
            // null and the binding shows no image.
            if (value is string)
            {
                return GetBitmapImage((string)value);
            }

            return null;
        }

        /// <summary>
        /// converts an Uri to ImageSource, same as Convert
        /// </summary>
        /// <param name="value">Uri as string</param>
        /// <param name="targetType">Bitmap Image</param>
        /// <param name="parameter">To be passed over</param>
        /// <param name="culture">culture</param>
        /// <returns>ImageSource as object</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Mirrors Convert, so a two-way binding gets a BitmapImage back rather than the
            // original string.
            if (value is string)
            {
                return GetBitmapImage((string)value);
            }

            return null;
        }

        /// <summary>
        /// Parameter value (URI of the file)
        /// </summary>
        /// <returns> Cached badge image. </returns>
        public BitmapImage GetBitmapImage(string value)
        {
            try
            {
                if (value == null)
                {
                    return null;
                }

                // An empty string returns null without touching the cache folder.
                if (!string.IsNullOrEmpty(value))
                {
                    // This only looks in the local cache and never downloads; on a cache miss it
                    // returns an empty string, new Uri throws, and the catch logs it and returns
                    // null.
                    string strValue = this.GetDownloadBadgeImages(value);
                    return Helper.GetBitmapImageUsingUri(new System.Uri(strValue));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetBitmapImage Ex_" + ex.Message, LoggingLevel.Error);
            }

            return null;
        }

        /// <summary>
        /// loading image from Fenrodor data path if it exists already
        /// </summary>
        /// <param name="strURL">Parameter strURL - File data need to be downloaded.</param>
        private string GetDownloadBadgeImages(string strURL)
        {
            // The cache lives under the data path in Temp\badges and is created on first use, so
            // both the lookup and the download agree on one folder.
            string strBadgeimagesPath = string.Format(@"{0}\Temp\badges", Helper.GetFenroDorDataPath());

            if (!Directory.Exists(strBadgeimagesPath))
            {
                Directory.CreateDirectory(strBadgeimagesPath);
            }

            // Files are keyed by the last URL segment only, so two badge URLs ending in the same
            // file name share one cached file.
            string strFileNameInCache = string.Format(@"{0}\{1}", strBadgeimagesPath, Path.GetFileName(strURL));
            if (File.Exists(strFileNameInCache))
            {
                return strFileNameInCache;
            }

            return string.Empty;
        }

        /// <summary>
        /// Downloads the IM badge image icons.
        /// </summary>
        /// <param name="strUrl">URL of the image in string format</param>
        /// <returns>downloaded image path</returns>
        public string DownloadBadgeImages(string strUrl)
        {
            string strBadgeimagesPath = string.Format(@"{0}\Temp\badges", Helper.GetFenroDorDataPath());

            if (!Directory.Exists(strBadgeimagesPath))
            {
                Directory.CreateDirectory(strBadgeimagesPath);
            }

            // Same key as the lookup method, so an image saved here is what GetDownloadBadgeImages
            // finds later.
            string strFileNameInCache = string.Format(@"{0}\{1}", strBadgeimagesPath, Path.GetFileName(strUrl));
            if (File.Exists(strFileNameInCache))
            {
                return strFileNameInCache;
            }

            WebClient webClient = new WebClient();

            // An empty URL skips the download and returns an empty string, which callers must
            // treat as "no image".
            if (strUrl != string.Empty)
            {
                webClient.Proxy = Helper.CreateProxyFromSettings();
                byte[] data = webClient.DownloadData(strUrl);
                if (data != null)
                {
                    MemoryStream ms = new MemoryStream(data);
                    // Decoding through System.Drawing and saving again rewrites the file; the
                    // saved format follows what Image.Save picks from the decoded image, not the
                    // URL's extension.
                    System.Drawing.Image bimg = System.Drawing.Image.FromStream(ms);
                    bimg.Save(strFileNameInCache);
                    
                    return strFileNameInCache;
                }
            }

            return string.Empty;
        }
    }
}
