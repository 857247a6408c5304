namespace DorteVan
{
    public partial class MainFrame
    {
        /// <summary>
        /// The upsell for a feature the plan lacks, as a colleague's profile shows it (activate or
        /// deactivate a user): the Business plan message.
        /// </summary>
        public void showUpgradeToEnterpriserVersionMessage(object windowObject)
        {
            showUpgradeToEnterpriserVersionMessage(windowObject, 4);
        }
    }
}
