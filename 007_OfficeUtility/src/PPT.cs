/*
 * Merges another presentation file into an open PowerPoint presentation through Office interop.
 * Merge refuses while a merge is pending and, unless a review is wanted, accepts all changes and
 * ends the review; PreviewMerge only merges.
 */
using System;
using Microsoft.Office.Interop.PowerPoint;
using System.Diagnostics;
using System.Windows.Forms;
using SeldaTra;
using Document = Microsoft.Office.Interop.PowerPoint.Presentation;

namespace OfficeUtility
{
    public class PPT
    {
        public PPT()
        {

        }

        public static bool Merge(Document pobjDocument, string pstrFileToMerge, bool pblnIsReview)
        {
            try
            {
                // A pending merge blocks a new one; the user is warned and false returned.
                if (pobjDocument.InMergeMode)
                {
                    MessageBox.Show("'" + pobjDocument.Name + "' is presently in merge mode. Please exit merge mode and select 'Update Document' to get new changes.", "Merge",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                pobjDocument.Merge(pstrFileToMerge);
                if (!pblnIsReview)
                {
                    // Failures while accepting or ending review are ignored, so a completed merge
                    // still returns true.
                    try
                    {
                        pobjDocument.AcceptAll();
                        pobjDocument.EndReview();
                    }
                    catch { }
                }
                return true;
            }
            catch (Exception err)
            {
                // Errors are logged, not thrown, and reported as false.
                SeldaTra.Helper.WriteToLogFile("PPT.cs - Merge " + err.Message, SeldaTra.LoggingLevel.Error, null, true);
                SeldaTra.Helper.WriteToLogFile("PPT.cs - Merge " + err.StackTrace, SeldaTra.LoggingLevel.Error, null, true);
                return false;
            }
        }

        public static Document PreviewMerge(Document pobjDocument, string pstrFileToMerge)
        {
            try
            {
                pobjDocument.Merge(pstrFileToMerge);
            }
            catch (Exception err)
            {
                SeldaTra.Helper.WriteToLogFile("PPT.cs - PreviewMerge " + err.Message, SeldaTra.LoggingLevel.Error, null, true);
                SeldaTra.Helper.WriteToLogFile("PPT.cs - PreviewMerge " + err.StackTrace, SeldaTra.LoggingLevel.Error, null, true);
            }
            // The passed-in presentation is returned whether or not the merge succeeded; failures
            // appear only in the log.
            return pobjDocument;
        }
    }
}
