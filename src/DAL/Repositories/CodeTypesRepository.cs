/*
 * Binds the generic repository base to CodeType entities and EvmebexDbContext, passing the
 * injected context to the base.
 */
using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;

namespace FenreVel.DAL.Repositories
{
    public class CodeTypesRepository : Repository<CodeType, EvmebexDbContext>, ICodeTypeRepository
    {
        public CodeTypesRepository(EvmebexDbContext context) : base(context)
        {

        }
    }
}
