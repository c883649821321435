/*
 * Binds the generic repository base to CodeValue entities and EvmebexDbContext, handing the
 * injected context to the base constructor.
 */
using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;

namespace FenreVel.DAL.Repositories
{
    public class CodeValuesRepository : Repository<CodeValue, EvmebexDbContext>, ICodeValueRepository
    {
        public CodeValuesRepository(EvmebexDbContext context) : base(context)
        {

        }
    }
}
