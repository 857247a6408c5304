namespace DrareTo
{
    /// <summary>
    /// View model of a wizard window; the window closes when CloseTrigger turns true, and a close
    /// without it is the user leaving the wizard (SignupController.ModuleExit)
    /// </summary>
    public interface IUserWindow
    {
        bool CloseTrigger { get; set; }
    }
}
