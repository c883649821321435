/*
 * Binds the generic repository base to ChatMessage entities and EvmebexDbContext, handing the
 * injected context to the base.
 */
using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;

namespace FenreVel.DAL.Repositories
{
    public class ChatHistoryRepository : Repository<ChatMessage, EvmebexDbContext>, IChatHistoryRepository
    {
        public ChatHistoryRepository(EvmebexDbContext context) : base(context)
        {

        }
    }
}
