namespace MilaLio
{
    /// <summary>
    /// The window object the ribbon keeps (WordRibbon.mobjMainWindow). Nothing of it is used.
    /// </summary>
    public class MainWindow
    {
    }
}
