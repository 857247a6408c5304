using Xunit;

namespace FenroDor.Tests.DorteVanChat
{
    /// <summary>
    /// The chat tests share the program's static state (session, push engine, request queue,
    /// conversation cache), so they run one at a time.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class ChatCollection
    {
        public const string Name = "DorteVan chat";
    }
}
