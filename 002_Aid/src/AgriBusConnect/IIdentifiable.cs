using Java.Util;

namespace Aid.AgriBusConnect
{
    /// <summary>
    /// Represents an interface for entities that have a unique identifier and a Firestore document path.
    /// </summary>
    public interface IIdentifiable
    {
        /// <summary>
        /// Gets or sets the unique identifier of the entity.
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// Gets or sets the Firestore document path associated with the entity.
        /// </summary>
        string DocumentPath { get; set; }

        /// <summary>
        /// Converts the current instance to a HashMap representation.
        /// </summary>
        /// <returns>A <see cref="HashMap"/> containing key-value pairs representing the object's properties.</returns>
        HashMap ConvertToHashMap();
    }
}
