namespace SolnoTo
{
    using System;
    using Microsoft.Office.Tools.Ribbon;
    
    
    /// <summary>
    ///   Represents the global variables available in your add-in code.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class Globals
    {
        
        private Globals()
        {
        }
        
        private static ThisAddIn _ThisAddIn;
        
        /// <summary>
        ///   Gets the <see cref="ThisAddIn" /> object for the add-in project.
        /// </summary>
        internal static ThisAddIn ThisAddIn
        {
            get
            {
                return _ThisAddIn;
            }
            set
            {
                if ((_ThisAddIn == null))
                {
                    _ThisAddIn = value;
                    return;
                }
                throw new System.NotSupportedException();
            }
        }
        
        private static Microsoft.Office.Tools.Factory _factory;
        
        /// <summary>
        ///   Gets the <see cref="Microsoft.Office.Tools.Factory" /> object for the add-in project.
        /// </summary>
        internal static Microsoft.Office.Tools.Factory Factory
        {
            get
            {
                return _factory;
            }
            set
            {
                if ((_factory == null))
                {
                    _factory = value;
                    return;
                }
                throw new System.NotSupportedException();
            }
        }
        
        private static ThisRibbonCollection _ThisRibbonCollection;
        
        internal static ThisRibbonCollection Ribbons
        {
            get
            {
                if ((_ThisRibbonCollection == null))
                {
                    _ThisRibbonCollection = new ThisRibbonCollection(_factory.GetRibbonFactory());
                }
                return _ThisRibbonCollection;
            }
        }
    }
    
    /// <summary>
    ///   The ribbons of the add-in project that the ribbon designer made (none: the ribbon is RibbonX, PPTRibbon).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
    internal sealed partial class ThisRibbonCollection
    {
        internal ThisRibbonCollection(global::Microsoft.Office.Tools.Ribbon.RibbonFactory factory)
        {
        }
    }
}
