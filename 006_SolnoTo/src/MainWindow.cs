namespace SolnoTo
{
    /// <summary>
    /// The window object the ribbon keeps (PPTRibbon.mobjMainWindow). Nothing of it is used.
    /// </summary>
    public class MainWindow
    {
    }
}
