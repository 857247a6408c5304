/*
 * Writes a PowerPoint startup file with XmlSerializer and checks that SolnoTo's
 * ThisAddIn.ReadDocumentProperties returns its fields and removes the file.
 */
using System.IO;
using System.Xml.Serialization;
using OfficeConnectUI;
using Xunit;

namespace FenroDor.Tests.Addins
{
    /// <summary>
    /// A document opened from the desktop client reaches the add-in through "&lt;type&gt;_StartupProps.xml",
    /// written as UC_OtherFilesInFolder writes it; the add-in reads it at start-up and deletes it.
    /// </summary>
    public class StartupHandoverTests
    {
        [Fact]
        public void TheHandedOverDocumentIsReadOnceFromItsStartupFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "PowerPoint_StartupProps.xml");
            DocumentProperties written = new DocumentProperties { ID = "42", FileName = "deck.pptx", LocalFileURL = Path.Combine(Path.GetTempPath(), "deck.pptx"), VersionNo = "3", Isonline = true };
            using (TextWriter writer = new StreamWriter(new FileStream(file, FileMode.Create, FileAccess.ReadWrite, FileShare.Read)))
            {
                // Passing empty XmlSerializerNamespaces keeps the xsi and xsd declarations off the
                // root element.
                new XmlSerializer(typeof(DocumentProperties)).Serialize(writer, written, new XmlSerializerNamespaces());
            }

            SolnoTo.ThisAddIn addIn = new SolnoTo.ThisAddIn(new Microsoft.Office.Tools.Factory());
            DocumentProperties read = addIn.ReadDocumentProperties(file);

            Assert.Equal("42", read.ID);
            Assert.Equal(written.LocalFileURL, read.LocalFileURL);
            Assert.Equal("3", read.VersionNo);
            Assert.True(read.Isonline);
            // The read consumes the file, so it is gone afterwards.
            Assert.False(File.Exists(file));
            // With the file gone, a second read returns null instead of a stale document.
            Assert.Null(addIn.ReadDocumentProperties(file));
        }
    }
}
