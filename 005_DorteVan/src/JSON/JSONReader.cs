using System;
using Newtonsoft.Json;
using SeldaTra;

namespace DorteVan.JSON
{
    /// <summary>
    /// Turns a JSON text into an object of the given type. Text that is not valid JSON for the type gives
    /// null (default), which the callers skip.
    /// </summary>
    public static class JSONReader
    {
        public static T ConvertJSONToObject<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("JSONReader.ConvertJSONToObject " + ex.Message, LoggingLevel.Error);
                return default(T);
            }
        }
    }
}
