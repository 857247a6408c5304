/*
 * Checks two Office add-in ribbons against their ribbon XML and their resources. The first test
 * reads the XML from the add-in assembly's manifest resource and the ribbon class from the same
 * file through Cecil. It then matches every callback attribute to exactly one public instance
 * method with the parameter and return types that Shape gives for that element and attribute. The
 * second test scans the IL of the ribbon class for calls to bitmap getters on the assembly's
 * Properties.Resources class, and checks that each such name resolves to a Bitmap through a
 * ResourceManager. Both tests take their cases from Ribbons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Xunit;

namespace FenroDor.Tests.Addins
{
    /// <summary>
    /// The host loads each add-in's ribbon XML (GetCustomUI returns a manifest resource) and then calls
    /// the callbacks it names, by name, with the arguments RibbonX fixes for each attribute. The ribbon
    /// classes hold WPF windows in their fields, so Mono can't load them: their metadata is read with Cecil.
    /// </summary>
    public class RibbonTests
    {
        /// <summary>
        /// Each case gives the assembly name, which is also the namespace of its Resources class,
        /// then the ribbon class's full name, then the manifest resource name of its ribbon XML.
        /// </summary>
        public static IEnumerable<object[]> Ribbons()
        {
            yield return new object[] { "SolnoTo", "SolnoTo.PPTRibbon", "SolnoTo.PPTRibbon.xml" };
            yield return new object[] { "MilaLio", "MilaLio.WordRibbon", "MilaLio.WordRibbon.xml" };
        }

        private static string AssemblyPath(string assemblyName)
        {
            // The path is resolved against the test's base directory, so "SolnoTo" becomes
            // SolnoTo.dll there, and the add-in assemblies must sit beside the test binary.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyName + ".dll");
        }

        /// <summary>
        /// Cecil reports parameter types as full-name strings, so the control type is compared as
        /// text and is never loaded.
        /// </summary>
        private const string Control = "Microsoft.Office.Core.IRibbonControl";

        /// <summary>The parameters and return type RibbonX gives a callback attribute on an element; null return: any non-void.</summary>
        private static string[] Shape(string element, string attribute)
        {
            // Slot 0 is the return type and the rest are the parameter types in order. For
            // example, onAction on a toggleButton gives System.Void(IRibbonControl,
            // System.Boolean).
            switch (attribute)
            {
                case "onLoad":
                    return new[] { "System.Void", "Microsoft.Office.Core.IRibbonUI" };
                case "onAction":
                    if (element == "toggleButton" || element == "checkBox")
                        return new[] { "System.Void", Control, "System.Boolean" };
                    if (element == "gallery" || element == "dropDown")
                        return new[] { "System.Void", Control, "System.String", "System.Int32" };
                    return new[] { "System.Void", Control };
                case "getEnabled":
                case "getVisible":
                case "getPressed":
                    return new[] { "System.Boolean", Control };
                case "getItemCount":
                    return new[] { "System.Int32", Control };
                case "getItemLabel":
                    return new[] { "System.String", Control, "System.Int32" };
                case "getImage":
                    // A null in slot 0 is read at the signature check as "anything but
                    // System.Void".
                    return new[] { null, Control };
                case "getItemImage":
                    return new[] { null, Control, "System.Int32" };
                // Every get* attribute not listed above lands here, so any new one is expected to
                // be string(IRibbonControl).
                default:
                    // getLabel, getSupertip, getSelectedItemID
                    return new[] { "System.String", Control };
            }
        }

        [Theory]
        [MemberData(nameof(Ribbons))]
        public void EveryCallbackTheRibbonXmlNamesExistsOnTheRibbonClassWithItsShape(string assemblyName, string ribbonClass, string resourceName)
        {
            XDocument customUI;
            // Reflection is used only for the resource stream; the ribbon type itself is read
            // below through Cecil.
            using (Stream stream = Assembly.LoadFrom(AssemblyPath(assemblyName)).GetManifestResourceStream(resourceName))
            {
                // A wrong resource name gives a null stream, so the test fails here rather than
                // inside XDocument.Load.
                Assert.NotNull(stream);
                customUI = XDocument.Load(stream);
            }
            TypeDefinition ribbon = ModuleDefinition.ReadModule(AssemblyPath(assemblyName)).GetType(ribbonClass);

            List<string> faults = new List<string>();
            int callbacks = 0;
            // XDocument.Descendants includes the root element, so a customUI onLoad is checked
            // too.
            foreach (XElement element in customUI.Descendants())
            {
                // Any attribute whose name starts with "get" counts as a callback, along with
                // onLoad and onAction.
                foreach (XAttribute attribute in element.Attributes().Where(a => a.Name.LocalName == "onLoad" || a.Name.LocalName == "onAction" || a.Name.LocalName.StartsWith("get")))
                {
                    callbacks++;
                    string[] shape = Shape(element.Name.LocalName, attribute.Name.LocalName);
                    // Cecil's Methods holds only the class's own methods, so inherited callbacks
                    // are not found, and overloads give a count above one.
                    List<MethodDefinition> methods = ribbon.Methods.Where(m => m.Name == attribute.Value && m.IsPublic && !m.IsStatic).ToList();
                    string where = element.Name.LocalName + " " + (string)element.Attribute("id") + " " + attribute.Name.LocalName + "=" + attribute.Value;
                    // Both a missing method and several methods of that name are faults, and
                    // continue skips the signature check for them.
                    if (methods.Count != 1)
                    {
                        faults.Add(where + ": " + methods.Count + " public methods of that name");
                        continue;
                    }
                    MethodDefinition method = methods[0];
                    string[] parameters = method.Parameters.Select(p => p.ParameterType.FullName).ToArray();
                    string returns = method.ReturnType.FullName;
                    // The parameter list must match exactly; the return type must equal slot 0, or
                    // for image callbacks be any non-void type.
                    if (!parameters.SequenceEqual(shape.Skip(1)) || (shape[0] == null ? returns == "System.Void" : returns != shape[0]))
                    {
                        faults.Add(where + ": is " + returns + "(" + string.Join(", ", parameters) + ")");
                    }
                }
            }
            // The floor stops the test passing with nothing checked, as when the XML yields no
            // callbacks.
            Assert.True(callbacks > 60);
            // Faults are collected rather than asserted one by one, so a single run lists every
            // mismatch.
            Assert.Empty(faults);
        }

        [Theory]
        [MemberData(nameof(Ribbons))]
        public void EveryImageTheRibbonAsksForIsInTheResources(string assemblyName, string ribbonClass, string resourceName)
        {
            ModuleDefinition module = ModuleDefinition.ReadModule(AssemblyPath(assemblyName));
            string resourcesClass = assemblyName + ".Properties.Resources";
            HashSet<string> images = new HashSet<string>();
            // Methods without a body, such as abstract ones, have no IL to scan.
            foreach (MethodDefinition method in module.GetType(ribbonClass).Methods.Where(m => m.HasBody))
            {
                foreach (Instruction instruction in method.Body.Instructions)
                {
                    MethodReference called = instruction.Operand as MethodReference;
                    // A Resources property read compiles to a call of its static get_ getter; only
                    // that opcode is counted, not callvirt.
                    if (instruction.OpCode == OpCodes.Call && called != null && called.DeclaringType.FullName == resourcesClass && called.Name.StartsWith("get_") && called.ReturnType.FullName == "System.Drawing.Bitmap")
                    {
                        // Stripping "get_" leaves the resource key, for example get_Save gives
                        // Save.
                        images.Add(called.Name.Substring(4));
                    }
                }
            }
            // The floor stops the test passing if the IL scan matches nothing.
            Assert.True(images.Count > 40);

            // The base name is the Resources class's full name, which is the name its embedded
            // resources are looked up under.
            ResourceManager resources = new ResourceManager(resourcesClass, Assembly.LoadFrom(AssemblyPath(assemblyName)));
            // The is-test fails both for a missing key (null) and for a key that holds something
            // other than a Bitmap.
            List<string> missing = images.Where(name => !(resources.GetObject(name) is System.Drawing.Bitmap)).ToList();
            Assert.Empty(missing);
        }
    }
}
