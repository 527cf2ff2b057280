/*
 * Contract for objects that report whether they have been modified.
 */
namespace Aid.Utility
{
    public interface IModifiedDistinguishable
    {
        bool IsModified { get; }
    }
}
