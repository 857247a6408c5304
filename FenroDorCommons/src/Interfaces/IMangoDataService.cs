namespace FenroDorCommons.Interfaces
{
    /// <summary>
    /// Server calls of the sign-up wizard
    /// </summary>
    public interface IMangoDataService
    {
        /// <summary>
        /// Asks the server whether the domain of the email is public, free, or already linked
        /// </summary>
        Model.SignUp.DomainAvailability.RootObject CheckDomainAvailability(string signupEmailId);

        /// <summary>
        /// Creates the account; an empty domain asks for the email's own domain
        /// </summary>
        Model.SignUp.CreateAccount.RootObject SignUpWithEmailId(string signupEmailId, string signupDomain = "");
    }
}
