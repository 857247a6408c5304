/*
 * These tests read a "fenrodorsync=" packet body with JSONReader.ConvertJSONToObject into a
 * FileSyncProgress, the same way FenroDorSyncHandler reads it. They check that each field the
 * handler uses is filled, including numeric codes that come out as enum members. A truncated
 * packet gives null, which the handler takes as a packet to skip.
 */
using DorteVan.HelperClasses;
using DorteVan.JSON;
using Xunit;

namespace FenroDor.Tests.DorteVanFiles
{
    /// <summary>
    /// The JSON of a "fenrodorsync=" packet from the sync engine, read as FenroDorSyncHandler reads it.
    /// </summary>
    public class SyncPacketTests
    {
        [Fact]
        public void AProgressReportFillsTheFieldsTheHandlerReads()
        {
            // The numbers here are read back through the assertions: CSYNC_INSTRUCTION 256 comes
            // out as CSYNC_INSTRUCTION_ERROR, FileStatus 2 as Status.NormalError, and
            // FileDirection 1 as Direction.Up. RenameTarget and IsDirectory are in the packet but
            // are not checked.
            string packet = "{\"fenrodorsync\" : \"SyncStatus\", \"Folder_ID\" : \"4711\", \"OriginalFileName\" : \"Plans/Q1.docx\", "
                + "\"RenameTarget\" : \"\", \"IsDirectory\" : false, \"CSYNC_INSTRUCTION\" : 256, \"FileStatus\" : 2, \"FileDirection\" : 1, "
                + "\"HttpErrorCode\" : 403, \"ErrorString\" : \"Forbidden\", \"CompletedFileCount\" : 3, \"TotalFileCount\" : 10, "
                + "\"CompletedSize\" : 2048, \"TotalSize\" : 8192, \"TotalTimeEstimate\" : \"00:01:10\"}";

            FileSyncProgress progress = JSONReader.ConvertJSONToObject<FileSyncProgress>(packet);

            Assert.Equal("SyncStatus", progress.fenrodorsync);
            Assert.Equal("4711", progress.Folder_ID);
            Assert.Equal("Plans/Q1.docx", progress.OriginalFileName);
            Assert.Equal(csync_instructions_e.CSYNC_INSTRUCTION_ERROR, progress.CSYNC_INSTRUCTION);
            Assert.Equal(Status.NormalError, progress.FileStatus);
            Assert.Equal(Direction.Up, progress.FileDirection);
            Assert.Equal(403, progress.HttpErrorCode);
            Assert.Equal("Forbidden", progress.ErrorString);
            Assert.Equal(3, progress.CompletedFileCount);
            Assert.Equal(8192, progress.TotalSize);
            Assert.Equal("00:01:10", progress.TotalTimeEstimate);
        }

        [Fact]
        public void ABrokenPacketGivesNothingSoTheHandlerSkipsIt()
        {
            // The JSON stops after a key with no value, and the reader returns null for it rather
            // than throwing.
            Assert.Null(JSONReader.ConvertJSONToObject<FileSyncProgress>("{\"fenrodorsync\" : \"SyncStatus\", \"Folder_ID\""));
        }
    }
}
