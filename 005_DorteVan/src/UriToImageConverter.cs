using System;
using System.Windows.Data;
using System.Globalization;
using SeldaTra;
using System.Windows.Media.Imaging;

namespace DorteVan
{
    /// <summary>
    /// Converter class to convert string to image.
    /// </summary>
    public class UriToImageConverter : IValueConverter
    {
        /// <summary>
        /// Convert method
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return GetBitmapImage(value);
        }

        /// <summary>
        /// Converting the value back to an image
        /// </summary>
        /// <param name="targetType"></param>
        /// <param name="value"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GetBitmapImage(value);
        }


        /// <summary>
        /// This method returns BitmapImage object for respective value uri or path. if uri is null default image uri/path is set. if value is string then path with respective mode is set
        /// </summary>
        /// <param name="value">value can be uri or string rep of path</param>
        /// <returns>BitmapImage object</returns>
        public BitmapImage GetBitmapImage(object value)
        {
            try
            {
                if (value == null)
                {
                    return Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                }
                else
                {
                    // An empty string skips conversion and falls through to the default image. new
                    // Uri(string) needs an absolute URI, so a relative path throws and is caught
                    // below.
                    if (value is string && value!=string.Empty)
                    {
                        value = new Uri((string)value);
                    }
                    // Any value that is neither a string nor a Uri, such as a ready image, also
                    // gets the default image.
                    if (value is Uri)
                    {
                       return  Helper.GetBitmapImageUsingUri((Uri)value);
                    }
                    else
                    {
                        return Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                    }
                }
            }
            catch (Exception)
            {
                return Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
            }
    
        }
    }
}
