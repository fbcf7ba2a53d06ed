namespace Tobii.GameHub.Domain.Utils.Specifications
{
    /// <summary>
    /// A specification that can be combined with another one.
    /// </summary>
    public interface ICompositeSpecification<T> : ISpecification<T>
    {
        ICompositeSpecification<T> And(ISpecification<T> specification);
        ICompositeSpecification<T> Or(ISpecification<T> specification);
        ICompositeSpecification<T> AndNot(ISpecification<T> specification);
    }
}
