/*
 * A predicate over a target; contravariant, so a specification for a base type also serves derived
 * types.
 */
namespace Tobii.GameHub.Domain.Utils.Specifications
{
    public interface ISpecification<in T> 
    {
        bool IsSatisfiedBy(T target);
    }
}
