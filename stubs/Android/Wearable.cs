// Stand-in for Google Play services' Wear OS data layer (Android.Gms.Wearable): no watch is connected
// here, so the node list is empty; data items and messages sent go nowhere.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;

namespace Android.Gms.Common.Apis
{
	public class ApiException : Java.Lang.Exception
	{
		public ApiException(string message) : base(message) { }
	}
}

namespace Android.Gms.Wearable
{
	public interface INode
	{
		string Id { get; }
		bool IsNearby { get; }
	}

	public interface IMessageEvent
	{
		string Path { get; }
	}

	public interface IDataItem
	{
		Android.Net.Uri Uri { get; }
	}

	public interface IDataEvent
	{
		int Type { get; }
		IDataItem DataItem { get; }
	}

	public static class DataEvent
	{
		public const int TypeChanged = 1;
	}

	public interface IDataApiDataListener { }

	public interface IMessageApiMessageListener { }

	public class DataEventBuffer : Java.Lang.Object, IEnumerable<IDataEvent>
	{
		private readonly List<IDataEvent> _Events = new List<IDataEvent>();
		public IEnumerator<IDataEvent> GetEnumerator() => _Events.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _Events.GetEnumerator();
	}

	public class DataMap : Java.Lang.Object
	{
		private readonly Dictionary<string, object> _Values = new Dictionary<string, object>();
		public void PutBoolean(string key, bool value) => _Values[key] = value;
		public void PutInt(string key, int value) => _Values[key] = value;
		public void PutLong(string key, long value) => _Values[key] = value;
		public void PutString(string key, string value) => _Values[key] = value;
		public bool GetBoolean(string key) => _Values.TryGetValue(key, out var value) && value is bool b && b;
		public int GetInt(string key) => _Values.TryGetValue(key, out var value) && value is int i ? i : 0;
	}

	public class DataMapItem : Java.Lang.Object
	{
		public DataMap DataMap { get; } = new DataMap();
		/// <summary>
		/// Ignores its argument and returns an empty map in this stub, unlike Play services, which
		/// returns the map stored in the given data item.
		/// </summary>
		public static DataMapItem FromDataItem(IDataItem dataItem) => new DataMapItem();
	}

	public class PutDataRequest : Java.Lang.Object { }

	public class PutDataMapRequest : Java.Lang.Object
	{
		private PutDataMapRequest() { }
		public DataMap DataMap { get; } = new DataMap();
		/// <summary>
		/// The path is ignored in this stub, whereas the real request uses it as the path of the
		/// data item's URI.
		/// </summary>
		public static PutDataMapRequest Create(string path) => new PutDataMapRequest();
		public PutDataRequest AsPutDataRequest() => new PutDataRequest();
	}

	public class DataClient : Java.Lang.Object
	{
		public interface IOnDataChangedListener
		{
			void OnDataChanged(DataEventBuffer dataEvents);
		}

		public Android.Gms.Tasks.Task AddListener(IOnDataChangedListener listener) => Android.Gms.Tasks.Task.FromResult(null);
		public Android.Gms.Tasks.Task RemoveListener(IOnDataChangedListener listener) => Android.Gms.Tasks.Task.FromResult(null);
		public Android.Gms.Tasks.Task PutDataItem(PutDataRequest request) => Android.Gms.Tasks.Task.FromResult(null);
	}

	public class MessageClient : Java.Lang.Object
	{
		public interface IOnMessageReceivedListener
		{
			void OnMessageReceived(IMessageEvent messageEvent);
		}

		public Android.Gms.Tasks.Task AddListener(IOnMessageReceivedListener listener) => Android.Gms.Tasks.Task.FromResult(null);
		public Android.Gms.Tasks.Task RemoveListener(IOnMessageReceivedListener listener) => Android.Gms.Tasks.Task.FromResult(null);
		/// <summary>
		/// Always fails with an ApiException in this stub; Play services delivers the message and
		/// completes with a request id when the target node is connected.
		/// </summary>
		public Android.Gms.Tasks.Task SendMessage(string nodeId, string path, byte[] data) => Android.Gms.Tasks.Task.FromException(new Android.Gms.Common.Apis.ApiException("TARGET_NODE_NOT_CONNECTED"));
	}

	public class NodeClient : Java.Lang.Object
	{
		public Task<IList<INode>> GetConnectedNodesAsync() => Task.FromResult<IList<INode>>(new List<INode>());
	}

	public static class WearableClass
	{
		public static DataClient GetDataClient(Context context) => new DataClient();
		public static MessageClient GetMessageClient(Context context) => new MessageClient();
		public static NodeClient GetNodeClient(Context context) => new NodeClient();
	}
}
