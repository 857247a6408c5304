using System.Linq;
using DrareTo.ViewModel;
using Xunit;

namespace FenroDor.Tests.Signup
{
    /// <summary>
    /// The first window's e-mail rule. SignupController keeps the open window in a static field of
    /// the WPF type Window, so it can't be loaded under Mono; the view model is built without one
    /// (the rule doesn't use it). The routing, the prefix rule and the main domain all run inside
    /// the controller or need it, and are not reachable here.
    /// </summary>
    public class EmailSignUpTests
    {
        private static bool SignUpOffered(string email)
        {
            var viewModel = new EmailSignUpViewModel(null);
            viewModel.SignupEmailId = email;
            return viewModel.SignUpCommand.CanExecute(null);
        }

        [Fact]
        public void SignUpIsOfferedOnlyForAWellFormedAddress()
        {
            Assert.True(SignUpOffered("First.Last+tag@mail.acme.example"));
            Assert.False(SignUpOffered(""));
            Assert.False(SignUpOffered("someone@acme"));
            Assert.False(SignUpOffered("someone.acme.example"));
            Assert.False(SignUpOffered("some one@acme.example"));
        }

        [Fact]
        public void TheLocalPartMayHaveAtMostOneHundredCharacters()
        {
            string hundred = string.Concat(Enumerable.Repeat("a", 100));
            Assert.True(SignUpOffered(hundred + "@acme.example"));
            Assert.False(SignUpOffered(hundred + "a@acme.example"));
        }
    }
}
