// Stand-in for the USB-serial driver (Aid.UsbSerial) and the Android.Hardware.Usb host API it runs
// on: a phone whose USB port never has a device attached. The manager starts and stops watching,
// and raises no attach event, so no port is ever opened. Only the members the app calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;

namespace Android.Hardware.Usb
{
    public sealed class UsbDevice : Java.Lang.Object
    {
        public string ProductName { get; set; }
    }
}

namespace Aid.UsbSerial
{
    public interface IUsbSerialPortRxDataHandler
    {
        /// <summary>
        /// Receives the bytes read from the port; the buffer is reused once the task completes.
        /// </summary>
        Task OnReceived(ReadOnlyMemory<byte> buffer);
    }

    public class UsbSerialPort
    {
        public bool IsOpened { get; private set; }

        public int Baudrate { get; set; }

        public IUsbSerialPortRxDataHandler RxDataHandler { get; set; }

        public void Open() => throw new InvalidOperationException("no USB device is attached");

        public void Close() => IsOpened = false;

        public void ResetParameters() { }

        public Task<int> WriteAsync(byte[] buffer, int offset, int count, int timeoutMilliseconds) => Task.FromResult(0);

        public int Write(byte[] buffer, int timeoutMilliseconds) => 0;
    }

    public class UsbSerialDevice
    {
        public IList<UsbSerialPort> Ports { get; } = new List<UsbSerialPort>();

        public Android.Hardware.Usb.UsbDevice UsbDevice { get; set; }
    }

    public class UsbSerialDeviceEventArgs : EventArgs
    {
        public UsbSerialDevice Device { get; }
    }

    public class UsbSerialDeviceManager
    {
        public UsbSerialDeviceManager(Context context, string actionUsbPermission, bool allowAnonymousCdcAcmDevices) { }

        public event EventHandler<UsbSerialDeviceEventArgs> DeviceAttached;

        public event EventHandler<UsbSerialDeviceEventArgs> DeviceDetached;

        public void Start() { }

        public void Stop() { }
    }
}
