// Stand-in for Cloud Firestore (Firebase.Firestore, Firebase.Timestamp): a small working replacement that keeps
// documents in collections on this machine, in a file that every write updates (firestore/documents.json in the
// stand-in's data folder, $AGRIBUSNAVI_DATA), so they outlast the app. Documents are set, updated, read and deleted one by one
// or in write batches, and the queries the app runs are answered from them (where ==, in, array-contains, <, <=, >=,
// order by, start after, limit). There is no server apart from this store, so every source reads the same data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Android.Gms.Tasks;

namespace Firebase
{
	public sealed class Timestamp : Java.Lang.Object
	{
		/// <summary>
		/// Any nanoseconds value is accepted here, with no range check. Firebase's Timestamp is
		/// unlike this: it throws IllegalArgumentException for nanoseconds outside 0 to 999,999,999
		/// or for seconds outside its supported range.
		/// </summary>
		public Timestamp(long seconds, int nanoseconds)
		{
			Seconds = seconds;
			Nanoseconds = nanoseconds;
		}

		public long Seconds { get; }
		public int Nanoseconds { get; }

		internal long Milliseconds => Seconds * 1000 + Nanoseconds / 1_000_000;

		internal static Timestamp FromMilliseconds(long milliseconds)
		{
			long seconds = (long)Math.Floor(milliseconds / 1000.0);
			return new Timestamp(seconds, (int)(milliseconds - seconds * 1000) * 1_000_000);
		}

		public Java.Util.Date ToDate() => new Java.Util.Date(Milliseconds);

		public override bool Equals(object obj) => obj is Timestamp t && t.Seconds == Seconds && t.Nanoseconds == Nanoseconds;
		public override int GetHashCode() => HashCode.Combine(Seconds, Nanoseconds);
	}
}

namespace Firebase.Firestore
{
	public enum Source { Default, Server, Cache }

	public class FirebaseFirestoreException : Java.Lang.Exception
	{
		public FirebaseFirestoreException(string message) : base(message) { }
	}

	public sealed class FieldPath : Java.Lang.Object
	{
		internal const string DocumentIdName = "__name__";
		internal readonly string[] Segments;

		private FieldPath(string[] segments) { Segments = segments; }

		public static FieldPath Of(params string[] fieldNames)
		{
			if (fieldNames == null || fieldNames.Length == 0 || fieldNames.Any(string.IsNullOrEmpty)) throw new Java.Lang.IllegalArgumentException("Invalid field path");
			return new FieldPath(fieldNames);
		}

		public static FieldPath DocumentId() => new FieldPath(new[] { DocumentIdName });

		/// <summary>A field named in a string is a dotted path: "shape_min_utm_point.x".</summary>
		internal static FieldPath FromDotted(string path) => Of(path?.Split('.'));

		internal bool IsDocumentId => Segments.Length == 1 && Segments[0] == DocumentIdName;

		public override string ToString() => string.Join(".", Segments);
	}

	public sealed class Blob : Java.Lang.Object
	{
		private readonly byte[] _Bytes;

		private Blob(byte[] bytes) { _Bytes = (byte[])bytes.Clone(); }

		public static Blob FromBytes(byte[] bytes) => new Blob(bytes ?? throw new Java.Lang.IllegalArgumentException("Provided bytes array must not be null."));

		public byte[] ToBytes() => (byte[])_Bytes.Clone();

		public override bool Equals(object obj) => obj is Blob b && b._Bytes.AsSpan().SequenceEqual(_Bytes);
		public override int GetHashCode() => _Bytes.Length;
	}

	public sealed class FieldValue : Java.Lang.Object
	{
		private FieldValue() { }

		/// <summary>Written as the time of the write, as the server would stamp it.</summary>
		public static FieldValue ServerTimestamp() => new FieldValue();
	}

	public class FirebaseFirestore : Java.Lang.Object
	{
		private static readonly string StoreFile = Path.Combine(Android.Content.Context.DataRoot, "firestore", "documents.json");

		public static FirebaseFirestore Instance { get; } = new FirebaseFirestore();

		/// <summary>The stored documents: full path to fields (string to stored value).</summary>
		internal readonly Dictionary<string, Dictionary<string, object>> Documents = new Dictionary<string, Dictionary<string, object>>(StringComparer.Ordinal);

		private FirebaseFirestore()
		{
			if (!File.Exists(StoreFile)) return;
			foreach (var document in JsonNode.Parse(File.ReadAllText(StoreFile)).AsObject())
			{
				Documents[document.Key] = (Dictionary<string, object>)Values.Load(document.Value, this);
			}
		}

		/// <summary>Writes the whole store to its file; called under the lock of the documents.</summary>
		private void Save()
		{
			var json = new JsonObject(Documents.Select(d => KeyValuePair.Create(d.Key, Values.Save(d.Value))));
			Directory.CreateDirectory(Path.GetDirectoryName(StoreFile));
			File.WriteAllText(StoreFile + ".new", json.ToJsonString());
			File.Move(StoreFile + ".new", StoreFile, true);
		}

		public CollectionReference Collection(string collectionPath) => new CollectionReference(this, CheckPath(collectionPath, 1));

		public DocumentReference Document(string documentPath) => new DocumentReference(this, CheckPath(documentPath, 0));

		public WriteBatch Batch() => new WriteBatch(this);

		private static string CheckPath(string path, int oddness)
		{
			var segments = path?.Split('/');
			if (segments == null || segments.Any(string.IsNullOrEmpty) || segments.Length % 2 != oddness)
			{
				throw new Java.Lang.IllegalArgumentException($"Invalid {(oddness == 1 ? "collection" : "document")} reference: {path}");
			}
			return path;
		}

		/// <summary>
		/// A name containing '/' is refused in this stub. Firestore's document(...) on a collection
		/// and collection(...) on a document are unlike this: they accept a slash-separated
		/// relative path and walk down it.
		/// </summary>
		internal static string Child(string path, string name)
		{
			if (string.IsNullOrEmpty(name) || name.Contains('/')) throw new Java.Lang.IllegalArgumentException($"Invalid path segment: {name}");
			return path + "/" + name;
		}

		/// <summary>
		/// The work runs on the caller's thread, and the returned task has already completed.
		/// Firestore's tasks are unlike this: they complete later, after the operation has run in
		/// the background.
		/// </summary>
		internal static Task Run(Func<Java.Lang.Object> work)
		{
			try
			{
				return Task.FromResult(work());
			}
			catch (Java.Lang.Exception e)
			{
				return Task.FromException(e);
			}
		}

		/// <summary>Stores the documents of one write together: all of them or, when one update finds no document, none.</summary>
		internal void Write(IList<(DocumentReference Reference, object Data, bool Merge)> writes)
		{
			var stored = writes.Select(w => w.Data == null ? null : Values.Store(w.Data) as Dictionary<string, object> ?? throw new Java.Lang.IllegalArgumentException("Data must be a map")).ToList();
			lock (Documents)
			{
				var missing = writes.FirstOrDefault(w => w.Merge && !Documents.ContainsKey(w.Reference.Path));
				if (missing.Reference != null) throw new FirebaseFirestoreException($"NOT_FOUND: No document to update: {missing.Reference.Path}");
				for (int w = 0; w < writes.Count; w++)
				{
					var (reference, data, merge) = (writes[w].Reference, stored[w], writes[w].Merge);
					if (data == null)
					{
						Documents.Remove(reference.Path);
						continue;
					}
					var fields = merge ? Documents[reference.Path] : new Dictionary<string, object>(StringComparer.Ordinal);
					foreach (var entry in data)
					{
						var key = entry.Key;
						var segments = merge ? FieldPath.FromDotted(key).Segments : new[] { key };
						var map = fields;
						for (int i = 0; i < segments.Length - 1; i++)
						{
							if (!(map.TryGetValue(segments[i], out var inner) && inner is Dictionary<string, object> innerMap))
							{
								map[segments[i]] = innerMap = new Dictionary<string, object>(StringComparer.Ordinal);
							}
							map = innerMap;
						}
						map[segments[^1]] = entry.Value;
					}
					Documents[reference.Path] = fields;
				}
				Save();
			}
		}
	}

	/// <summary>Turns the app's values into stored ones and back into the Java values Firestore hands out.</summary>
	internal static class Values
	{
		internal static object Store(object value)
		{
			switch (value)
			{
				case null: return null;
				case string s: return new Java.Lang.String(s);
				case Java.Lang.String or Java.Lang.Long or Java.Lang.Double or Java.Lang.Boolean: return value;
				case Java.Lang.Integer i: return new Java.Lang.Long(i.IntValue());
				case int or long or short or byte: return new Java.Lang.Long(Convert.ToInt64(value));
				case float or double: return new Java.Lang.Double(Convert.ToDouble(value));
				case bool b: return new Java.Lang.Boolean(b);
				// The time is read from the device clock when the write is stored. In Firestore
				// the server sets this time when it commits the write.
				case FieldValue: return Timestamp.FromMilliseconds(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
				case Java.Util.Date d: return Timestamp.FromMilliseconds(d.Time);
				case Timestamp or Blob or DocumentReference: return value;
				case Java.Util.HashMap hashMap: return Store(hashMap.Entries);
				case IDictionary map:
					var fields = new Dictionary<string, object>(StringComparer.Ordinal);
					foreach (DictionaryEntry entry in map) fields[entry.Key.ToString()] = Store(entry.Value);
					return fields;
				// Lists nested directly in lists are stored as they are given. The Firestore SDK
				// is unlike this: it refuses nested arrays with an IllegalArgumentException.
				case IEnumerable list: return list.Cast<object>().Select(Store).ToList();
				default: throw new Java.Lang.IllegalArgumentException($"Could not serialize object of type {value.GetType().Name}");
			}
		}

		/// <summary>A stored value in the store's file, tagged with its type.</summary>
		internal static JsonNode Save(object value) => value switch
		{
			null => null,
			Java.Lang.String s => new JsonObject { ["s"] = s.ToString() },
			Java.Lang.Long l => new JsonObject { ["l"] = l.LongValue() },
			Java.Lang.Double d => new JsonObject { ["d"] = d.DoubleValue().ToString("R", CultureInfo.InvariantCulture) },
			Java.Lang.Boolean b => new JsonObject { ["b"] = b.BooleanValue() },
			Timestamp t => new JsonObject { ["t"] = new JsonArray(t.Seconds, t.Nanoseconds) },
			Blob blob => new JsonObject { ["bytes"] = Convert.ToBase64String(blob.ToBytes()) },
			DocumentReference reference => new JsonObject { ["ref"] = reference.Path },
			Dictionary<string, object> fields => new JsonObject { ["map"] = new JsonObject(fields.Select(f => KeyValuePair.Create(f.Key, Save(f.Value)))) },
			_ => new JsonObject { ["list"] = new JsonArray(((List<object>)value).Select(Save).ToArray()) },
		};

		internal static object Load(JsonNode node, FirebaseFirestore firestore)
		{
			if (node == null) return null;
			var (tag, value) = node.AsObject().Single();
			switch (tag)
			{
				case "s": return new Java.Lang.String((string)value);
				case "l": return new Java.Lang.Long((long)value);
				case "d": return new Java.Lang.Double(double.Parse((string)value, CultureInfo.InvariantCulture));
				case "b": return new Java.Lang.Boolean((bool)value);
				case "t": return new Timestamp((long)value[0], (int)value[1]);
				case "bytes": return Blob.FromBytes(Convert.FromBase64String((string)value));
				case "ref": return new DocumentReference(firestore, (string)value);
				case "map": return value.AsObject().ToDictionary(f => f.Key, f => Load(f.Value, firestore), StringComparer.Ordinal);
				default: return value.AsArray().Select(item => Load(item, firestore)).ToList();
			}
		}

		internal static Java.Lang.Object ToJava(object value)
		{
			switch (value)
			{
				case Dictionary<string, object> fields:
					var map = new Android.Runtime.JavaDictionary();
					foreach (var field in fields) map.Add(field.Key, ToJava(field.Value));
					return map;
				case List<object> items:
					var list = new Java.Util.ArrayList();
					foreach (var item in items) list.Add(ToJava(item));
					return list;
				default: return (Java.Lang.Object)value;
			}
		}

		/// <summary>Firestore's order of types: null, booleans, numbers, timestamps, strings, bytes, references, arrays, maps.</summary>
		private static int Rank(object value) => value switch
		{
			null => 0,
			Java.Lang.Boolean => 1,
			Java.Lang.Long or Java.Lang.Double => 2,
			Timestamp => 3,
			Java.Lang.String => 4,
			Blob => 5,
			DocumentReference => 6,
			List<object> => 8,
			_ => 9,
		};

		internal static bool Comparable(object a, object b) => Rank(a) == Rank(b);

		internal static int Compare(object a, object b)
		{
			int rank = Rank(a).CompareTo(Rank(b));
			if (rank != 0) return rank;
			switch (a)
			{
				case Java.Lang.Boolean x: return x.BooleanValue().CompareTo(((Java.Lang.Boolean)b).BooleanValue());
				case Java.Lang.Long or Java.Lang.Double: return Number(a).CompareTo(Number(b));
				case Timestamp x: return (x.Seconds, x.Nanoseconds).CompareTo((((Timestamp)b).Seconds, ((Timestamp)b).Nanoseconds));
				case Java.Lang.String or DocumentReference: return string.CompareOrdinal(a.ToString(), b.ToString());
				case Blob x: return ((IStructuralComparable)x.ToBytes()).CompareTo(((Blob)b).ToBytes(), Comparer<byte>.Default);
				case List<object> x:
					var y = (List<object>)b;
					for (int i = 0; i < Math.Min(x.Count, y.Count); i++)
					{
						int item = Compare(x[i], y[i]);
						if (item != 0) return item;
					}
					return x.Count.CompareTo(y.Count);
				default: return 0;
			}
		}

		private static double Number(object value) => value is Java.Lang.Long l ? l.LongValue() : ((Java.Lang.Double)value).DoubleValue();
	}

	public class Query : Java.Lang.Object
	{
		public enum Direction { Ascending, Descending }

		private sealed class Filter
		{
			public FieldPath Field;
			public string Operator;
			public object Value;
		}

		internal readonly FirebaseFirestore Firestore;
		internal readonly string CollectionPath;
		private readonly List<Filter> Filters = new List<Filter>();
		private readonly List<(FieldPath Field, Direction Direction)> Orders = new List<(FieldPath, Direction)>();
		private long LimitCount = -1;
		private object[] Cursor;

		internal Query(FirebaseFirestore firestore, string collectionPath)
		{
			Firestore = firestore;
			CollectionPath = collectionPath;
		}

		private Query With(Action<Query> change)
		{
			var query = new Query(Firestore, CollectionPath);
			query.Filters.AddRange(Filters);
			query.Orders.AddRange(Orders);
			query.LimitCount = LimitCount;
			query.Cursor = Cursor;
			change(query);
			return query;
		}

		private Query Where(FieldPath field, string op, object value) => With(q => q.Filters.Add(new Filter { Field = field, Operator = op, Value = value }));

		public Query WhereEqualTo(FieldPath field, Java.Lang.Object value) => Where(field, "==", value);
		public Query WhereIn(FieldPath field, IList<Java.Lang.Object> values) => Where(field, "in", values);
		public Query WhereArrayContains(string field, Java.Lang.Object value) => Where(FieldPath.FromDotted(field), "array-contains", value);
		public Query WhereLessThan(string field, Java.Lang.Object value) => Where(FieldPath.FromDotted(field), "<", value);
		public Query WhereLessThanOrEqualTo(string field, Java.Lang.Object value) => Where(FieldPath.FromDotted(field), "<=", value);
		public Query WhereGreaterThanOrEqualTo(string field, Java.Lang.Object value) => Where(FieldPath.FromDotted(field), ">=", value);
		public Query WhereGreaterThanOrEqualTo(FieldPath field, Java.Lang.Object value) => Where(field, ">=", value);

		public Query OrderBy(FieldPath field, Direction direction) => With(q => q.Orders.Add((field, direction)));

		/// <summary>
		/// A limit of zero gives no documents here, and a negative limit is treated as no limit at
		/// all. Firestore is unlike this: it throws IllegalArgumentException for any limit that is
		/// not positive.
		/// </summary>
		public Query Limit(long limit) => With(q => q.LimitCount = limit);

		/// <summary>
		/// Any number of cursor values is accepted here. Each value is matched to the next order,
		/// including the orders that Run adds itself, and values past the last order are ignored.
		/// Firestore is unlike this: it throws IllegalArgumentException when there are more cursor
		/// values than orderBy clauses.
		/// </summary>
		public Query StartAfter(params Java.Lang.Object[] fieldValues) => With(q => q.Cursor = fieldValues);

		public Task Get() => Get(Source.Default);

		public Task Get(Source source) => FirebaseFirestore.Run(() => new QuerySnapshot(Run()));

		private static object ValueOf(DocumentSnapshot document, FieldPath field)
		{
			if (field.IsDocumentId) return new Java.Lang.String(document.Id);
			object value = document.Fields;
			foreach (var segment in field.Segments)
			{
				if (!(value is Dictionary<string, object> map && map.TryGetValue(segment, out value))) return Missing;
			}
			return value;
		}

		private static readonly object Missing = new object();

		private static bool Matches(object value, Filter filter)
		{
			if (value == Missing) return false;
			var wanted = Values.Store(filter.Value is DocumentReference reference && filter.Field.IsDocumentId ? reference.Id : filter.Value);
			switch (filter.Operator)
			{
				case "==": return Values.Comparable(value, wanted) && Values.Compare(value, wanted) == 0;
				case "in": return ((List<object>)wanted).Any(item => Values.Comparable(value, item) && Values.Compare(value, item) == 0);
				case "array-contains": return value is List<object> items && items.Any(item => Values.Comparable(item, wanted) && Values.Compare(item, wanted) == 0);
				default:
					if (!Values.Comparable(value, wanted)) return false;
					int c = Values.Compare(value, wanted);
					return filter.Operator switch { "<" => c < 0, "<=" => c <= 0, ">=" => c >= 0, _ => c > 0 };
			}
		}

		private List<DocumentSnapshot> Run()
		{
			List<DocumentSnapshot> documents;
			lock (Firestore.Documents)
			{
				documents = Firestore.Documents
					.Where(d => d.Key.StartsWith(CollectionPath + "/", StringComparison.Ordinal) && d.Key.IndexOf('/', CollectionPath.Length + 1) < 0)
					.Select(d => new DocumentSnapshot(new DocumentReference(Firestore, d.Key), d.Value))
					.ToList();
			}

			// An inequality orders by its field first, and the document id breaks ties.
			var orders = new List<(FieldPath Field, Direction Direction)>(Orders);
			var inequality = Filters.FirstOrDefault(f => f.Operator is "<" or "<=" or ">=");
			if (inequality != null && orders.Count == 0) orders.Add((inequality.Field, Direction.Ascending));
			orders.Add((FieldPath.DocumentId(), orders.Count > 0 ? orders[^1].Direction : Direction.Ascending));

			var result = documents
				.Where(d => Filters.All(f => Matches(ValueOf(d, f.Field), f)))
				.Where(d => orders.All(o => ValueOf(d, o.Field) != Missing))
				.ToList();
			int CompareDocuments(DocumentSnapshot a, DocumentSnapshot b)
			{
				foreach (var (field, direction) in orders)
				{
					int c = Values.Compare(ValueOf(a, field), ValueOf(b, field));
					if (c != 0) return direction == Direction.Ascending ? c : -c;
				}
				return 0;
			}
			result.Sort(CompareDocuments);

			if (Cursor != null)
			{
				result = result.Where(d =>
				{
					for (int i = 0; i < Cursor.Length && i < orders.Count; i++)
					{
						int c = Values.Compare(ValueOf(d, orders[i].Field), Values.Store(Cursor[i]));
						if (c != 0) return orders[i].Direction == Direction.Ascending ? c > 0 : c < 0;
					}
					return false;
				}).ToList();
			}
			return LimitCount >= 0 ? result.Take((int)LimitCount).ToList() : result;
		}
	}

	public class CollectionReference : Query
	{
		internal CollectionReference(FirebaseFirestore firestore, string path) : base(firestore, path) { }

		public string Path => CollectionPath;

		public DocumentReference Document(string documentPath) => new DocumentReference(Firestore, FirebaseFirestore.Child(CollectionPath, documentPath));
	}

	public class DocumentReference : Java.Lang.Object
	{
		private readonly FirebaseFirestore Firestore;

		internal DocumentReference(FirebaseFirestore firestore, string path)
		{
			Firestore = firestore;
			Path = path;
		}

		public string Path { get; }

		public string Id => Path.Substring(Path.LastIndexOf('/') + 1);

		public CollectionReference Collection(string collectionPath) => new CollectionReference(Firestore, FirebaseFirestore.Child(Path, collectionPath));

		public Task Get() => Get(Source.Default);

		public Task Get(Source source) => FirebaseFirestore.Run(() =>
		{
			lock (Firestore.Documents)
			{
				return new DocumentSnapshot(this, Firestore.Documents.TryGetValue(Path, out var fields) ? fields : null);
			}
		});

		/// <summary>The data is a map (a HashMap or a dictionary) that replaces the whole document.</summary>
		public Task Set(Java.Lang.Object data) => FirebaseFirestore.Run(() =>
		{
			Firestore.Write(new (DocumentReference, object, bool)[] { (this, data, false) });
			return null;
		});

		/// <summary>Keys may be dotted field paths into maps; the document must exist.</summary>
		public Task Update(IDictionary<string, Java.Lang.Object> data) => FirebaseFirestore.Run(() =>
		{
			Firestore.Write(new (DocumentReference, object, bool)[] { (this, data, true) });
			return null;
		});

		public Task Delete() => FirebaseFirestore.Run(() =>
		{
			Firestore.Write(new (DocumentReference, object, bool)[] { (this, null, false) });
			return null;
		});

		public override bool Equals(object obj) => obj is DocumentReference d && d.Path == Path;
		public override int GetHashCode() => Path.GetHashCode();
		public override string ToString() => Path;
	}

	public class DocumentSnapshot : Java.Lang.Object
	{
		internal readonly Dictionary<string, object> Fields;

		internal DocumentSnapshot(DocumentReference reference, Dictionary<string, object> fields)
		{
			Reference = reference;
			// A snapshot keeps the data as it was when read.
			Fields = fields == null ? null : (Dictionary<string, object>)Values.Store(fields);
		}

		public DocumentReference Reference { get; }

		public string Id => Reference.Id;

		public bool Exists() => Fields != null;

		/// <summary>The fields as Java values: strings, longs, doubles, booleans, timestamps, blobs, references, array lists and maps.</summary>
		public IDictionary<string, Java.Lang.Object> Data => Fields?.ToDictionary(f => f.Key, f => Values.ToJava(f.Value));
	}

	public class QuerySnapshot : Java.Lang.Object
	{
		internal QuerySnapshot(List<DocumentSnapshot> documents) { Documents = documents; }

		public IList<DocumentSnapshot> Documents { get; }
	}

	public class WriteBatch : Java.Lang.Object
	{
		private readonly FirebaseFirestore Firestore;
		private readonly List<(DocumentReference, object, bool)> Writes = new List<(DocumentReference, object, bool)>();

		internal WriteBatch(FirebaseFirestore firestore) { Firestore = firestore; }

		public WriteBatch Set(DocumentReference documentRef, Java.Lang.Object data)
		{
			Writes.Add((documentRef, data, false));
			return this;
		}

		public WriteBatch Update(DocumentReference documentRef, IDictionary<string, Java.Lang.Object> data)
		{
			Writes.Add((documentRef, data, true));
			return this;
		}

		public WriteBatch Delete(DocumentReference documentRef)
		{
			Writes.Add((documentRef, null, false));
			return this;
		}

		public Task Commit() => FirebaseFirestore.Run(() =>
		{
			Firestore.Write(Writes);
			return null;
		});
	}
}
