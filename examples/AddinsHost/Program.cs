// Example host for the Office add-ins: does what PowerPoint and Word do with an add-in and no more.
// It creates each ThisAddIn with a stand-in host application (stubs/Office), runs its start-up, asks
// the ribbon for its XML, loads the ribbon (onLoad) and calls a few of the callbacks the XML names,
// by name, as the host does. Then it shuts the add-in down.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;

namespace AddinsHost
{
    /// <summary>The host's ribbon: records what the add-in asks it to redraw.</summary>
    public class HostRibbonUI : IRibbonUI
    {
        public readonly List<string> Invalidated = new List<string>();

        public void Invalidate()
        {
            Invalidated.Add("*");
        }

        public void InvalidateControl(string ControlID)
        {
            Invalidated.Add(ControlID);
        }
    }

    /// <summary>The control the host hands to a callback.</summary>
    public class HostRibbonControl : IRibbonControl
    {
        public HostRibbonControl(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            int failures = 0;
            failures += Run("PowerPoint", () => new SolnoTo.ThisAddIn(new Factory()), new Microsoft.Office.Interop.PowerPoint.Application(), "Microsoft.PowerPoint.Presentation");
            failures += Run("Word", () => new MilaLio.ThisAddIn(new Factory()), new Microsoft.Office.Interop.Word.Application(), "Microsoft.Word.Document");
            return failures;
        }

        private static int Run(string hostName, Func<AddInBase> createAddIn, object application, string ribbonId)
        {
            Console.WriteLine("== " + hostName);
            try
            {
                AddInBase addIn = createAddIn();
                IRibbonExtensibility ribbon = AddInHost.Load(addIn, application);
                Console.WriteLine("add-in started: " + addIn.GetType().FullName);

                XDocument customUI = XDocument.Parse(ribbon.GetCustomUI(ribbonId));
                XNamespace ns = customUI.Root.Name.Namespace;
                Console.WriteLine("ribbon XML: " + customUI.Root.Attribute("onLoad").Value + ", " + CountControls(customUI) + " controls");

                HostRibbonUI ribbonUI = new HostRibbonUI();
                Call(ribbon, customUI.Root.Attribute("onLoad").Value, ribbonUI);

                // A few of the state callbacks the host asks for when it draws the tab.
                foreach (XElement control in customUI.Descendants())
                {
                    XAttribute id = control.Attribute("id");
                    if (id == null)
                    {
                        continue;
                    }
                    foreach (string callback in new[] { "getLabel", "getEnabled", "getVisible" })
                    {
                        XAttribute name = control.Attribute(callback);
                        if (name != null && (id.Value == "tabFenroDor" || id.Value == "btnOpen" || id.Value == "btnOpenDraft" || id.Value == "menuOnLineOffLine" || id.Value == "btnLockDocument"))
                        {
                            object result = Call(ribbon, name.Value, new HostRibbonControl(id.Value));
                            Console.WriteLine("  " + id.Value + "." + callback + " (" + name.Value + ") = " + result);
                        }
                    }
                }

                AddInHost.Unload(addIn);
                Console.WriteLine("add-in shut down");
                return 0;
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                Console.WriteLine("stopped: " + inner.GetType().Name + ": " + inner.Message);
                return 1;
            }
        }

        private static int CountControls(XDocument customUI)
        {
            int count = 0;
            foreach (XElement element in customUI.Descendants())
            {
                if (element.Attribute("id") != null)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>Calls a ribbon callback by its name, as the host does through IDispatch.</summary>
        private static object Call(object ribbon, string callback, params object[] arguments)
        {
            return ribbon.GetType().GetMethod(callback).Invoke(ribbon, arguments);
        }
    }
}
