/*
 * Specification satisfied when the first operand holds and the second does not; the second is not
 * evaluated when the first fails.
 */
namespace Tobii.GameHub.Domain.Utils.Specifications
{
    internal class AndNotSpecification<T> : CompositeSpecification<T>
    {
        internal AndNotSpecification(ISpecification<T> first, ISpecification<T> second) : base(first, second)
        {
        }

        public override bool IsSatisfiedBy(T obj)
        {
            return _first.IsSatisfiedBy(obj) && !_second.IsSatisfiedBy(obj);
        }
    }
}
