/*
 * Declares a COM shell interface, bound by its GUID and derived from IUnknown, that lets a data
 * transfer be switched to asynchronous mode and report when it ends.
 */
namespace DorteVan
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// Shell interface for asynchronous data transfer.
    /// </summary>
    [ComImport]
    [Guid("3D8B0590-F691-11d2-8EA9-006097DF5BD4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAsyncOperation
    {
        /// <summary>
        /// Declaration order fixes the COM vtable slots, so reordering these methods would call the
        /// wrong entries.
        /// </summary>
        void SetAsyncMode([In] int fDoOpAsync);

        void GetAsyncMode(out int pfIsOpAsync);

        void StartOperation([In] IBindCtx pbcReserved);

        void InOperation(out int pfInAsyncOp);

        void EndOperation([In] int hResult, [In] IBindCtx pbcReserved, [In] uint dwEffects);
    }
}
