/*
 * Declares an internal class with only an empty constructor and no state.
 */
using DorteVan.Data;
using SeldaTra;

namespace DorteVan.Manager
{
    class ConversationManager
    {
        public ConversationManager()
        {
            
        }
    }
}
