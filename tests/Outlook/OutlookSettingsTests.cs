using FenroDor.Tests.SeldaTraTests;
using SeldaTra;
using Xunit;

namespace FenroDor.Tests.OutlookAddIn
{
    [Collection(DataFolderCollection.Name)]
    public class OutlookSettingsTests : TempDataFolder
    {
        /// <summary>
        /// The upload window saves the chosen folder as "path‡!name‡!id" and the link flag into the
        /// settings it has read (OutlookUploadAttachmentWindow.saveReplaceAttachmentAsLinkFlagAndUploadLocation);
        /// the next window reads them back to preselect the folder.
        /// </summary>
        [Fact]
        public void TheUploadLocationAndLinkFlagAreReadBackByTheNextWindow()
        {
            OutlookDocumentConfiguration saving = new OutlookDocumentConfiguration();
            OutlookDocument settings = saving.ReadOutlookDocumentConfiguration();
            Assert.Equal(string.Empty, settings.uploadLocation);
            settings.DocumentLinkToOutlook = true;
            settings.uploadLocation = "Acme > Projects > Mail‡!Mail‡!1234";
            Assert.True(saving.SaveOutlookDocConfig(Helper.GetOutlookDocumentConfigFile(false)));

            OutlookDocument read = new OutlookDocumentConfiguration().ReadOutlookDocumentConfiguration();

            Assert.True(read.DocumentLinkToOutlook);
            Assert.Equal("Acme > Projects > Mail‡!Mail‡!1234", read.uploadLocation);
        }
    }
}
