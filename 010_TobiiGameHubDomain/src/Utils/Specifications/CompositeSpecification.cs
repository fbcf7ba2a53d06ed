/*
 * Shared base for two-operand specifications, storing both operands for subclasses to combine in
 * IsSatisfiedBy.
 */
namespace Tobii.GameHub.Domain.Utils.Specifications
{
    public abstract class CompositeSpecification<T> : Specification<T>
    {
        protected readonly ISpecification<T> _first;
        protected readonly ISpecification<T> _second;

        protected CompositeSpecification(ISpecification<T> first, ISpecification<T> second)
        {
            _first = first;
            _second = second;
        }
    }
}
