namespace OfficeConnectUI
{
    /// <summary>
    /// The user a document is checked out (locked) to. An id of 0 means nobody.
    /// </summary>
    public class User
    {
        public User()
        {
            name = string.Empty;
            email = string.Empty;
        }

        public long id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
    }
}
