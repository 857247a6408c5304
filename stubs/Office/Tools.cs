// Stand-in for the Office add-in runtime (VSTO): Microsoft.Office.Tools (AddInBase, Factory, custom
// task panes), Microsoft.Office.Tools.Ribbon and Microsoft.VisualStudio.Tools.Applications.Runtime.
// The runtime is part of the Office host and can't be had here. AddInHost plays the host's part: it
// hands the add-in its application object and runs its start-up and shut-down sequence.
using System;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools
{
    public abstract partial class AddInBase
    {
        private readonly Dictionary<string, object> hostItems = new Dictionary<string, object>();
        private readonly CachedDataHost dataHost = new CachedDataHost();

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected CachedDataHost DataHost { get { return dataHost; } }

        protected virtual void Initialize() { }
        protected virtual void FinishInitialization() { }
        protected virtual void InitializeDataBindings() { }

        protected virtual void OnStartup()
        {
            if (Startup != null) Startup(this, EventArgs.Empty);
        }

        protected virtual void OnShutdown()
        {
            if (Shutdown != null) Shutdown(this, EventArgs.Empty);
        }

        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return null;
        }

        protected T GetHostItem<T>(Type type, string name)
        {
            return (T)hostItems[name];
        }

        public void BeginInit() { }
        public void EndInit() { }

        internal IRibbonExtensibility Start(string hostItemName, object hostItem)
        {
            hostItems[hostItemName] = hostItem;
            Initialize();
            InitializeDataBindings();
            IRibbonExtensibility ribbon = CreateRibbonExtensibilityObject();
            FinishInitialization();
            return ribbon;
        }

        internal void Stop()
        {
            OnShutdown();
        }
    }

    /// <summary>The host side: loads an add-in into a (stand-in) Office application.</summary>
    public static partial class AddInHost
    {
        /// <summary>Starts the add-in and returns its ribbon object, if it has one.</summary>
        public static IRibbonExtensibility Load(AddInBase addIn, object application)
        {
            return addIn.Start("Application", application);
        }

        public static void Unload(AddInBase addIn)
        {
            addIn.Stop();
        }
    }

    /// <summary>Keeps the names of the add-in members whose data is cached in the document.</summary>
    public partial class CachedDataHost
    {
        private readonly HashSet<string> cached = new HashSet<string>();

        public bool IsCacheInitialized { get { return false; } }
        public void FillCachedData(object hostItem) { }
        public void StartCaching(object hostItem, string memberName) { cached.Add(memberName); }
        public void StopCaching(object hostItem, string memberName) { cached.Remove(memberName); }
        public bool IsCached(object hostItem, string memberName) { return cached.Contains(memberName); }
        public bool NeedsFill(object hostItem, string memberName) { return false; }
    }

    public partial class Factory
    {
        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItem, string primaryCookie, string identifier, object containerComponent)
        {
            return new CustomTaskPaneCollection();
        }

        public Ribbon.RibbonFactory GetRibbonFactory()
        {
            return new Ribbon.RibbonFactory();
        }
    }

    public partial class CustomTaskPaneCollection : IDisposable
    {
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() { }
    }

    public partial class CustomTaskPane
    {
        public int Width { get; set; }
        public bool Visible { get; set; }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public partial class RibbonFactory
    {
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int number)
        {
            Number = number;
        }

        public int Number { get; private set; }
    }
}
