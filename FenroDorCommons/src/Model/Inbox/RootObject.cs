namespace FenroDorCommons.Model.Inbox
{
    /// <summary>
    /// Inbox reply; named only as the parameter type of MainFrame.SetDomainPlanAndPremuiumAccount,
    /// whose body reads nothing from it
    /// </summary>
    public class RootObject
    {
    }
}
