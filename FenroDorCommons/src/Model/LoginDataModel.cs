namespace FenroDorCommons.Model
{
    /// <summary>
    /// What the sign-up wizard hands to the main login screen
    /// </summary>
    public class LoginDataModel
    {
        public string LoginEmailId { get; set; }
        public string Password { get; set; }
        public string DomainUrl { get; set; }
    }
}
