// Stand-in for Android.Bluetooth (with the java.util.UUID and android.os.ParcelUuid it uses): a
// phone whose Bluetooth radio is on but finds no device. Discovery starts and ends with nothing
// found. The only bonded devices are those paired with Pair: device stand-ins on this machine,
// whose RFCOMM socket is a loopback TCP connection to their port; opening a socket to any other
// device fails as it does when the peer is out of range. Only the members the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.OS;
using Java.Util;

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        private readonly Guid _Value;

        private UUID(Guid value) { _Value = value; }

        public static UUID FromString(string name) => new UUID(Guid.Parse(name));

        public override string ToString() => _Value.ToString();
    }
}

namespace Android.OS
{
    public sealed class ParcelUuid : Java.Lang.Object, IParcelable
    {
        public ParcelUuid(UUID uuid) { Uuid = uuid; }

        public UUID Uuid { get; }
    }
}

namespace Android.Bluetooth
{
    public enum Bond { None = 10, Bonding = 11, Bonded = 12 }

    public enum ScanMode { None = 20, Connectable = 21, ConnectableDiscoverable = 23 }

    public sealed class BluetoothManager : Java.Lang.Object
    {
        [ModuleInitializer]
        internal static void Register() => Context.RegisterSystemService(Context.BluetoothService, _ => new BluetoothManager());

        public BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;
    }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";
        public const string ActionRequestDiscoverable = "android.bluetooth.adapter.action.REQUEST_DISCOVERABLE";
        public const string ExtraDiscoverableDuration = "android.bluetooth.adapter.extra.DISCOVERABLE_DURATION";

        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        public bool IsEnabled => true;

        public bool IsDiscovering { get; private set; }

        public ScanMode ScanMode => ScanMode.Connectable;

        private static readonly Dictionary<string, (string Name, int Port)> _Paired = new Dictionary<string, (string Name, int Port)>();

        /// <summary>Bonds a device stand-in that listens on a loopback TCP port; Unpair forgets it.</summary>
        public static void Pair(string address, string name, int port)
        {
            lock (_Paired) _Paired[address] = (name, port);
        }

        public static void Unpair(string address)
        {
            lock (_Paired) _Paired.Remove(address);
        }

        internal static bool TryGetPaired(string address, out (string Name, int Port) paired)
        {
            lock (_Paired) return _Paired.TryGetValue(address, out paired);
        }

        public ICollection<BluetoothDevice> BondedDevices
        {
            get { lock (_Paired) return _Paired.Keys.Select(address => new BluetoothDevice(address)).ToList(); }
        }

        public static bool CheckBluetoothAddress(string address) => address != null && Regex.IsMatch(address, "^([0-9A-F]{2}:){5}[0-9A-F]{2}$");

        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (!CheckBluetoothAddress(address))
            {
                throw new Java.Lang.IllegalArgumentException(address + " is not a valid Bluetooth address");
            }
            return new BluetoothDevice(address);
        }

        /// <summary>Nothing is in range, so discovery ends at once.</summary>
        public bool StartDiscovery()
        {
            Application.Context?.SendBroadcast(new Intent(ActionDiscoveryStarted));
            Application.Context?.SendBroadcast(new Intent(ActionDiscoveryFinished));
            return true;
        }

        public bool CancelDiscovery() => true;

        public BluetoothServerSocket ListenUsingInsecureRfcommWithServiceRecord(string name, UUID uuid) => new BluetoothServerSocket();
    }

    public sealed class BluetoothDevice : Java.Lang.Object, IParcelable
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";
        public const string ExtraBondState = "android.bluetooth.device.extra.BOND_STATE";

        internal BluetoothDevice(string address) { Address = address; }

        public string Address { get; }

        /// <summary>A device that was never seen has no name.</summary>
        public string Name => BluetoothAdapter.TryGetPaired(Address, out var paired) ? paired.Name : null;

        public Bond BondState => BluetoothAdapter.TryGetPaired(Address, out _) ? Bond.Bonded : Bond.None;

        public bool CreateBond() => false;
        /// <summary>No device is ever reached, so no PIN is taken.</summary>
        public bool SetPin(byte[] pin) => false;

        /// <summary>A paired stand-in offers the serial port profile, as a Bluetooth GNSS receiver does.</summary>
        public ParcelUuid[] GetUuids() => BondState == Bond.Bonded ? new[] { new ParcelUuid(UUID.FromString("00001101-0000-1000-8000-00805F9B34FB")) } : null;

        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(UUID uuid) => new BluetoothSocket(this);
    }

    public sealed class BluetoothSocket : Java.Lang.Object
    {
        internal BluetoothSocket(BluetoothDevice device) { RemoteDevice = device; }

        public BluetoothDevice RemoteDevice { get; }

        private TcpClient _Client;

        public Stream InputStream => _Client != null ? new RfcommInputStream(_Client.Client) : throw new IOException("socket not connected");

        public Stream OutputStream => _Client?.GetStream() ?? throw new IOException("socket not connected");

        public void Connect()
        {
            if (!BluetoothAdapter.TryGetPaired(RemoteDevice.Address, out var paired))
            {
                throw new IOException("read failed, socket might closed or timeout");
            }
            _Client = new TcpClient("127.0.0.1", paired.Port);
        }

        public void Close() => _Client?.Dispose();

        /// <summary>A link the device closes throws on read, as the RFCOMM stream does, instead of reading 0 bytes.</summary>
        private sealed class RfcommInputStream : NetworkStream
        {
            public RfcommInputStream(Socket socket) : base(socket) { }

            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, count) is int length && (length > 0 || count == 0) ? length : throw new Java.IO.IOException("socket closed");
        }
    }

    public sealed class BluetoothServerSocket : Java.Lang.Object
    {
        private readonly System.Threading.ManualResetEventSlim _Closed = new System.Threading.ManualResetEventSlim();

        /// <summary>No peer ever connects: Accept waits until the socket is closed, then throws.</summary>
        public BluetoothSocket Accept()
        {
            _Closed.Wait();
            throw new IOException("socket closed");
        }

        public void Close() => _Closed.Set();
    }
}
