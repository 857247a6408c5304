using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;

namespace SeldaTra
{
    /// <summary>
    /// The program's localised strings. The program names the namespace its resources live under
    /// (LocaleRoot) and the resource files to use; GetString reads a key from a named file, or
    /// from the added files in turn when that one does not hold it.
    /// </summary>
    public class ResourceBundle
    {
        private static ResourceBundle mobjInstance;
        private static readonly object LOCK = new object();
        private readonly Dictionary<string, ResourceManager> mobjManagers = new Dictionary<string, ResourceManager>();
        private readonly List<string> mobjFiles = new List<string>();

        private ResourceBundle()
        {
            LocaleRoot = string.Empty;
            resourceBundleName = string.Empty;
        }

        public static ResourceBundle GetInstance()
        {
            lock (LOCK)
            {
                if (mobjInstance == null)
                {
                    mobjInstance = new ResourceBundle();
                }
                return mobjInstance;
            }
        }

        /// <summary>Namespace of the resource files, e.g. "DorteVan.Resources".</summary>
        public string LocaleRoot { get; set; }

        /// <summary>File used when GetString names none.</summary>
        public string resourceBundleName { get; set; }

        /// <summary>The assembly holding the resources; the program's own by default.</summary>
        public Assembly ResourceAssembly { get; set; }

        public void AddResourceFile(string pstrFileName)
        {
            lock (LOCK)
            {
                if (!mobjFiles.Contains(pstrFileName))
                {
                    mobjFiles.Add(pstrFileName);
                }
            }
        }

        public string GetString(string pstrBundleName, string pstrKey)
        {
            List<string> files = new List<string>();
            if (!string.IsNullOrEmpty(pstrBundleName))
            {
                files.Add(pstrBundleName);
            }
            else if (!string.IsNullOrEmpty(resourceBundleName))
            {
                files.Add(resourceBundleName);
            }
            lock (LOCK)
            {
                files.AddRange(mobjFiles);
            }
            foreach (string file in files)
            {
                try
                {
                    string value = GetManager(file).GetString(pstrKey);
                    if (value != null)
                    {
                        return value;
                    }
                }
                catch (MissingManifestResourceException)
                {
                }
            }
            Helper.WriteToLogFile("ResourceBundle: no string " + pstrKey + " in " + string.Join(", ", files.ToArray()), LoggingLevel.Warn);
            return string.Empty;
        }

        private ResourceManager GetManager(string pstrFileName)
        {
            lock (LOCK)
            {
                ResourceManager manager;
                if (!mobjManagers.TryGetValue(pstrFileName, out manager))
                {
                    Assembly assembly = ResourceAssembly ?? Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                    string baseName = string.IsNullOrEmpty(LocaleRoot) ? pstrFileName : LocaleRoot + "." + pstrFileName;
                    manager = new ResourceManager(baseName, assembly);
                    mobjManagers[pstrFileName] = manager;
                }
                return manager;
            }
        }
    }
}
