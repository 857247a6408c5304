using Newtonsoft.Json;

namespace DorteVan.JSON
{
    /// <summary>
    /// Writes an object as JSON text (for the log).
    /// </summary>
    public static class JSONWriter
    {
        public static string ConvertObjectToJSON(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
