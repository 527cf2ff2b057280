using Aid.AgriBusConnect;
using Firebase.Firestore;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Aid.AgriBusNavi
{
	public static class DocumentReferenceExtensions
	{
		/// <summary>
		/// Round-trips the document data through JSON to fill T, then sets Id and path from the
		/// snapshot.
		/// </summary>
		public static T Convert<T>(this DocumentSnapshot doc) where T : IIdentifiable
		{
			T t = default;
			try
			{
				t = JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(JavaLangExtensions.ToDictionary(doc.Data)));
				t.Id = doc.Id;
				t.DocumentPath = doc.Reference.Path;
			}
			catch(System.Exception)
			{
				return default;
			}
			return t;
		}

		/// <summary>
		/// The document as the lists hold it: its Id is already its own id within its collection.
		/// </summary>
		public static T WithoutCollectionId<T>(this T document) where T : FirestoreDocumentBase
		{
			return document;
		}

		/// <summary>
		/// Failed documents are added as default, so the list can contain nulls.
		/// </summary>
		public static List<T> Convert<T>(this QuerySnapshot docs) where T : IIdentifiable
		{
			var list = new List<T>();
			foreach (var doc in docs.Documents)
			{
				list.Add(doc.Convert<T>());
			}

			return list;
		}
	}
}
