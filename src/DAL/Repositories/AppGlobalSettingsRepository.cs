/*
 * Binds the generic repository base to AppGlobalSettings entities and EvmebexDbContext, handing
 * the injected context to the base constructor.
 */
using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;

namespace FenreVel.DAL.Repositories
{
    public class AppGlobalSettingsRepository : Repository<AppGlobalSettings, EvmebexDbContext>, IAppGlobalSettingsRepository
    {
        public AppGlobalSettingsRepository(EvmebexDbContext context) : base(context)
        {

        }
    }
}
