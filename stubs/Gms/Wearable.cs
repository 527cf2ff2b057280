// Stand-in for the Wear OS data layer of Google Play services (Android.Gms.Wearable): a watch is a
// device and is not rebuilt. No node is ever connected, so the app finds no watch; the clients keep
// their listeners, and data items and messages put on the layer are kept in the process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;

namespace Android.Gms.Common.Apis
{
	public class ApiException : Exception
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
		byte[] GetData();
	}

	public interface IDataItem
	{
		Android.Net.Uri Uri { get; }
		DataMap DataMap { get; }
	}

	public interface IDataEvent
	{
		int Type { get; }
		IDataItem DataItem { get; }
	}

	public static class DataEvent
	{
		public const int TypeChanged = 1;
		public const int TypeDeleted = 2;
	}

	public class DataEventBuffer : IEnumerable<IDataEvent>
	{
		private readonly List<IDataEvent> _Events;
		public DataEventBuffer(IEnumerable<IDataEvent> events) { _Events = new List<IDataEvent>(events); }
		public IEnumerator<IDataEvent> GetEnumerator() => _Events.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => _Events.GetEnumerator();
	}

	public class DataMap
	{
		private readonly Dictionary<string, object> _Values = new Dictionary<string, object>();
		public void PutBoolean(string key, bool value) => _Values[key] = value;
		public void PutInt(string key, int value) => _Values[key] = value;
		public void PutLong(string key, long value) => _Values[key] = value;
		public void PutString(string key, string value) => _Values[key] = value;
		public bool GetBoolean(string key) => _Values.TryGetValue(key, out var v) && v is bool b && b;
		public int GetInt(string key) => _Values.TryGetValue(key, out var v) && v is int i ? i : 0;
	}

	public class PutDataRequest : IDataItem
	{
		public Android.Net.Uri Uri { get; internal set; }
		public DataMap DataMap { get; internal set; }
	}

	public class PutDataMapRequest
	{
		private readonly string _Path;
		public DataMap DataMap { get; } = new DataMap();
		private PutDataMapRequest(string path) { _Path = path; }
		public static PutDataMapRequest Create(string path) => new PutDataMapRequest(path);
		public PutDataRequest AsPutDataRequest() => new PutDataRequest { Uri = Android.Net.Uri.Parse("wear://local" + _Path), DataMap = DataMap };
	}

	public class DataMapItem
	{
		public DataMap DataMap { get; private set; }
		public static DataMapItem FromDataItem(IDataItem item) => new DataMapItem { DataMap = item.DataMap };
	}

	public interface IDataApiDataListener
	{
		void OnDataChanged(DataEventBuffer dataEvents);
	}

	public interface IMessageApiMessageListener
	{
		void OnMessageReceived(IMessageEvent messageEvent);
	}

	public class DataClient
	{
		public interface IOnDataChangedListener
		{
			void OnDataChanged(DataEventBuffer dataEvents);
		}

		private readonly List<IOnDataChangedListener> _Listeners = new List<IOnDataChangedListener>();
		public Dictionary<string, IDataItem> DataItems { get; } = new Dictionary<string, IDataItem>();

		public void AddListener(IOnDataChangedListener listener) { lock (_Listeners) _Listeners.Add(listener); }
		public void RemoveListener(IOnDataChangedListener listener) { lock (_Listeners) _Listeners.Remove(listener); }

		public Task<IDataItem> PutDataItem(PutDataRequest request)
		{
			lock (DataItems) DataItems[request.Uri.Path] = request;
			return Task.FromResult<IDataItem>(request);
		}
	}

	public class MessageClient
	{
		public interface IOnMessageReceivedListener
		{
			void OnMessageReceived(IMessageEvent messageEvent);
		}

		private readonly List<IOnMessageReceivedListener> _Listeners = new List<IOnMessageReceivedListener>();

		public void AddListener(IOnMessageReceivedListener listener) { lock (_Listeners) _Listeners.Add(listener); }
		public void RemoveListener(IOnMessageReceivedListener listener) { lock (_Listeners) _Listeners.Remove(listener); }

		/// <summary>No node is connected, so a message never arrives anywhere.</summary>
		public Task<int> SendMessage(string nodeId, string path, byte[] data)
		{
			return Task.FromException<int>(new Common.Apis.ApiException("4000: TARGET_NODE_NOT_CONNECTED"));
		}
	}

	public class NodeClient
	{
		public Task<IList<INode>> GetConnectedNodesAsync() => Task.FromResult<IList<INode>>(new List<INode>());
	}

	/// <summary>The data layer of this process: one client of each kind.</summary>
	public static class WearableClass
	{
		private static readonly DataClient _DataClient = new DataClient();
		private static readonly MessageClient _MessageClient = new MessageClient();
		private static readonly NodeClient _NodeClient = new NodeClient();

		public static DataClient GetDataClient(Context context) => _DataClient;
		public static MessageClient GetMessageClient(Context context) => _MessageClient;
		public static NodeClient GetNodeClient(Context context) => _NodeClient;
	}
}
