namespace OfficeConnectUI.MSOffice
{
    /// <summary>
    /// The Office host an OfficeApplication wraps. The name also prefixes the start-up hand-over file
    /// (for example "PowerPoint_StartupProps.xml").
    /// </summary>
    public enum ApplicationType
    {
        Word,
        PowerPoint,
        Excel
    }
}
