namespace DorteVan
{
    /// <summary>
    /// A colleague's presence as the push channel broadcasts it through the MVVM Light
    /// messenger.
    /// </summary>
    public class UserPresence
    {
        public string UserId { get; set; }
        public string PresenceId { get; set; }
        public string StatusText { get; set; }
        public string UserName { get; set; }
        public string UserImage { get; set; }
        public string Platform { get; set; }
        public string CustomStatusText { get; set; }
    }
}
