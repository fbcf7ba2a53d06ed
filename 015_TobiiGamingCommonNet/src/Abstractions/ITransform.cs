/*
 * Contract that maps an input of one type to an output of another.
 */
namespace Tobii.Gaming.Common.Net.Abstractions
{
    public interface ITransform<in TIn, out TOut>
    {
        TOut Transform(TIn input);
    }
}
