/*
 * Converts objects to and from JSON with DataContractJsonSerializer, and turns timestamps into
 * short display texts that depend on how far the date is from today. Every method catches its own
 * exceptions, logs the message through Helper.WriteToLogFile and returns a fallback value instead
 * of throwing. The two GetTime overloads apply the same date rules. The string overload first
 * turns epoch-style milliseconds into a DateTime through Helper.GetDateTime.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using System.Runtime.Serialization.Json;
using SeldaTra;
using System.IO;

namespace DorteVan.HelperClasses
{
    public class MangoHelper
    {
        /// <summary>
        /// Returns default(T) when the text is empty or only whitespace, and also when any step
        /// throws. A null json throws at Trim and so also ends in default(T).
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            Object obj = null;
            try
            {
                if (!string.IsNullOrEmpty(json.Trim()))
                {
                    // The instance is created only so its runtime type can be passed to the
                    // serializer. T must therefore have a parameterless constructor, or the call
                    // throws and default(T) is returned.
                    T instance = Activator.CreateInstance<T>();

                    // The text is encoded as UTF-16, not UTF-8, before the serializer reads it
                    // from the stream.
                    byte[] bytes = Encoding.Unicode.GetBytes(json);
                    MemoryStream ms = new MemoryStream(bytes);
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(instance.GetType());
                    obj = (T)serializer.ReadObject(ms);
                    ms.Close();
                    return (T)obj; 
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Error, null);
            }

            return default(T);
        }


        /// <summary>
        /// The serializer is built from obj.GetType(), so a derived object is written with its
        /// runtime type's contract, not T's. A null object or a failed write returns null.
        /// </summary>
        public static string Serialize<T>(T obj)
        {
            try
            {
                if (obj != null)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
                    MemoryStream ms = new MemoryStream();
                    serializer.WriteObject(ms, obj);
                    // The serializer writes UTF-8 bytes, so they are decoded with UTF-8 here.
                    string retVal = Encoding.UTF8.GetString(ms.ToArray());
                    return retVal;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Error, null);
            }
            return null;
        }
        
        /// <summary>
        /// Returns a short display text for a time given in milliseconds
        /// </summary>
        /// <param name="timeMilisecond"></param>
        /// <returns></returns>
        public static string GetTime(string timeMilisecond)
        {
            string strTimeToBeReturned;
            try
            {
                // Empty or whitespace input is returned unchanged. A null input throws at Trim, is
                // logged, and null is returned.
                if (!string.IsNullOrEmpty(timeMilisecond.Trim()))
                {
                    // Int64.Parse throws on non-numeric text. The catch then returns the input as
                    // it was given.
                    DateTime convertedDate = Helper.GetDateTime(Int64.Parse(timeMilisecond));

                    // Get the date of "today"
                    if (convertedDate.Date.Equals(DateTime.Today.Date))
                    {
                        // A time from today gives hour, minutes and AM/PM, for example "3:05 PM".
                        strTimeToBeReturned = convertedDate.ToString("h:mm tt");
                    }
                    else if (convertedDate.Date.CompareTo(DateTime.Today.AddDays(-1)) >= 0) // Within the last two days
                    {
                        strTimeToBeReturned = "Yest, " + convertedDate.ToString("h:mm tt");
                    }
                    else if (convertedDate.Date.CompareTo(DateTime.Today.AddDays(-7)) > 0) // Within the last 7 days
                    {
                        // Format like "Mon", "Tue", "Wed"
                        strTimeToBeReturned = convertedDate.ToString("ddd");
                    }
                    else
                    {
                        // Older dates show the abbreviated month and the day of the month.
                        strTimeToBeReturned = convertedDate.ToString("MMM d");
                    }
                }
                else
                {
                    return timeMilisecond;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Error, null);
                return timeMilisecond;
            }


            return strTimeToBeReturned;
        }
        /// <summary>
        /// Returns a short display text for the given time
        /// </summary>
        /// <param name="formatedTime"></param>
        /// <returns></returns>
        public static string GetTime(DateTime formatedTime)
        {
            string timeInHour=string.Empty;
            try
            {
                // Get the date of "today"
                if (formatedTime.Date.Equals(DateTime.Today.Date))
                {
                    timeInHour = formatedTime.ToString("h:mm tt");
                }
                else if (formatedTime.Date.CompareTo(DateTime.Today.AddDays(-1)) >= 0) // Within the last two days
                {
                    timeInHour = "Yest, " + formatedTime.ToString("h:mm tt");
                }
                else if (formatedTime.Date.CompareTo(DateTime.Today.AddDays(-7)) > 0) // Within the last 7 days
                {
                    // Format like "Mon", "Tue", "Wed"
                    timeInHour = formatedTime.ToString("ddd");
                }
                else
                {
                    timeInHour = formatedTime.ToString("MMM d");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Error, null);
                return timeInHour;
            }


            return timeInHour;
        }
      
    }
}
