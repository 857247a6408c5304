using SeldaTra;
using Xunit;

namespace FenroDor.Tests.DorteVanFeeds
{
    /// <summary>
    /// The plan gates of a colleague's profile (activate or deactivate a user) and of the upgrade menus:
    /// a free or unknown plan gets no paid feature and keeps its upgrade offer.
    /// </summary>
    public class PlanGateTests
    {
        [Theory]
        [InlineData("basic", false)]
        [InlineData("free", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        [InlineData("Premium", true)]
        [InlineData("enterprise", true)]
        public void ActivatingAUserNeedsAPaidPlan(string domainPlan, bool allowed)
        {
            Assert.Equal(allowed, Helper.CheckFeatureIsSupportedByDomainPlan(domainPlan, "ActivateUser"));
        }

        [Theory]
        [InlineData("basic", false)]
        [InlineData("premium", false)]
        [InlineData("Enterprise", true)]
        public void OnlyTheEnterprisePlanHidesTheUpgradeOffer(string domainPlan, bool enterprise)
        {
            Assert.Equal(enterprise, Helper.IsEnterpriseAccount(domainPlan));
        }
    }
}
