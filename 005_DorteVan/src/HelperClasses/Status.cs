namespace DorteVan.HelperClasses
{
    /// <summary>
    /// Result status of a sync item.
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// NoStatus is 0, so a Status field that was never set reads as NoStatus.
        /// </summary>
        NoStatus,
        FatalError,
        NormalError,
        SoftError,
        Success,
        Conflict,
        FileIgnored,
        Restoration
    }
}
