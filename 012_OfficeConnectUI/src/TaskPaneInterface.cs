namespace OfficeConnectUI
{
    /// <summary>
    /// Marks the windows that can be hosted in an add-in's custom task pane.
    /// </summary>
    public interface TaskPaneInterface
    {
    }
}
