/*
 * Specification satisfied when either operand holds; the second is not evaluated once the first
 * succeeds.
 */
namespace Tobii.GameHub.Domain.Utils.Specifications
{
    internal class OrSpecification<T> : CompositeSpecification<T>
    {
        internal OrSpecification(ISpecification<T> first, ISpecification<T> second) : base(first, second)
        {
        }

        public override bool IsSatisfiedBy(T obj)
        {
            return _first.IsSatisfiedBy(obj) || _second.IsSatisfiedBy(obj);
        }
    }
}
