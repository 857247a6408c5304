using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BrisaTix;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace FenroDor.Tests.OutlookAddIn
{
    public class AddInStartTests
    {
        /// <summary>
        /// Outlook loads the add-in, asks its ribbon for the XML of the main window and of a mail
        /// opened for reading, then calls the callbacks the XML names, by name. A callback the
        /// ribbon class lacks is skipped by Outlook without a word, so the button would do nothing.
        /// </summary>
        [Theory]
        [InlineData("Microsoft.Outlook.Explorer")]
        [InlineData("Microsoft.Outlook.Mail.Read")]
        public void EachRibbonNamesCallbacksTheRibbonHas(string ribbonID)
        {
            IRibbonExtensibility ribbon = AddInHost.Load(new ThisAddIn(), Outlook.Application.Running());

            XDocument customUI = XDocument.Parse(ribbon.GetCustomUI(ribbonID));
            string[] callbacks = customUI.Descendants().Attributes()
                .Where(a => a.Name.LocalName == "onAction" || a.Name.LocalName == "getImage")
                .Select(a => a.Value).ToArray();

            Assert.Contains(customUI.Descendants(), e => e.Name.LocalName == "button" && e.Attribute("onAction") != null);
            foreach (string callback in callbacks)
            {
                MethodInfo method = ribbon.GetType().GetMethod(callback, new[] { typeof(IRibbonControl) });
                Assert.True(method != null, ribbonID + " names " + callback + ", which the ribbon lacks");
            }
        }
    }
}
