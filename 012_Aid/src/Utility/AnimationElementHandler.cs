/*
 * Signature for interpolating between a start and end value by time ratio.
 */
namespace Aid.Utility
{
    public delegate T AnimationElementHandler<T>(double timeRatio, T startValue, T endValue);
}
