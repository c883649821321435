/*
 * Gives services a virtual Validate that reports every call valid unless a subclass overrides it.
 */
using FenreVel.Model;
using System.Runtime.CompilerServices;

namespace FenreVel.BAL
{
    public abstract class BaseService
    {
        public virtual ValidatorResponseModel Validate()
        {
            return new ValidatorResponseModel { IsValid = true };
        }
    }
}
