/*
 * Contract for Firestore document items: an id, a document path and conversion to a Java HashMap.
 */
namespace Aid.AgriBusNavi
{
    //Firestoreのドキュメントとして識別できる項目
    public interface IIdentifiable
    {
        string Id { get; set; }

        string DocumentPath { get; set; }

        Java.Util.HashMap ConvertToHashMap();
    }
}
