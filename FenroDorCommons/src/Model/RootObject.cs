namespace FenroDorCommons.Model
{
    /// <summary>
    /// Error reply of the server: {"ms_errors":{"error":{"error_code":..,"message":..}}}
    /// </summary>
    public class RootObject
    {
        public MsErrors ms_errors { get; set; }
    }

    public class MsErrors
    {
        public Error error { get; set; }
    }

    public class Error
    {
        public string message { get; set; }
    }
}
