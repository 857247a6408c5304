/*
 * Shapes the JSON reply to a domain sign-up: ms_response carries the outcome code in success_type,
 * along with the domain's URL, key, a message and suggestions.
 */
namespace FenroDorCommons.Model.SignUp.CreateAccount
{
    /// <summary>
    /// Reply of /api/domain/signup.json
    /// </summary>
    public class RootObject
    {
        public MsResponse ms_response { get; set; }
    }

    public class MsResponse
    {
        /// <summary>
        /// DOMAIN_CREATED, DOMAIN_ALREADY_EXISTING or USER_ALREADY_PRESENT
        /// </summary>
        public string success_type { get; set; }
        public string domain_url { get; set; }
        public string domain_key { get; set; }
        public string message { get; set; }
        public string domain_suggestions { get; set; }
    }
}
