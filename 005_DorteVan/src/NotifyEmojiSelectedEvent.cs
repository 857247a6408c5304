namespace DorteVan
{
    /// <summary>
    /// Raised when an emoji has been selected.
    /// </summary>
    public delegate void NotifyEmojiSelectedEvent(object sender, EmojiSelectedEventArgs updateInformation);
}
