/// <summary>
/// Delegate used to append a message.
/// </summary>
internal delegate void AddMessage(string sNewMessage);
