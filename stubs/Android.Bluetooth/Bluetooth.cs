// Stand-in for Android.Bluetooth (with the java.util.UUID and android.os.ParcelUuid it uses): a
// phone whose Bluetooth radio is on but finds, knows and reaches no device. Discovery starts and
// ends with nothing found, no device is bonded, and opening an RFCOMM socket fails as it does
// when the peer is out of range. Only the members the app calls.
using System;
using System.Collections.Generic;
using System.IO;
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

        public ICollection<BluetoothDevice> BondedDevices => new List<BluetoothDevice>();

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
        public string Name => null;

        public Bond BondState => Bond.None;

        public bool CreateBond() => false;
        /// <summary>No device is ever reached, so no PIN is taken.</summary>
        public bool SetPin(byte[] pin) => false;

        public ParcelUuid[] GetUuids() => null;

        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(UUID uuid) => new BluetoothSocket(this);
    }

    public sealed class BluetoothSocket : Java.Lang.Object
    {
        internal BluetoothSocket(BluetoothDevice device) { RemoteDevice = device; }

        public BluetoothDevice RemoteDevice { get; }

        public Stream InputStream => throw new IOException("socket not connected");

        public Stream OutputStream => throw new IOException("socket not connected");

        public void Connect() => throw new IOException("read failed, socket might closed or timeout");

        public void Close() { }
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
