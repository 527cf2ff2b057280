/*
 * Turns Android Bluetooth broadcast intents into three C# events: a device was found, discovery
 * started or finished, and a bond was completed or removed. OnReceive switches on the intent
 * action and reads the device and bond-state extras where that action carries them. It then raises
 * the matching event with a CustomEventArgs whose unused fields stay null, and writes a debug log
 * line. The receiver holds only its event subscribers and keeps no other state between broadcasts.
 */
using System;

using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Util;

namespace Aid.AgriBusNavi
{
    public class BluetoothDeviceDiscovery : BroadcastReceiver
    {
        public event EventHandler<CustomEventArgs> OnDeviceFounded;

        public event EventHandler<CustomEventArgs> OnDiscoveryStatusChanged;

        public event EventHandler<CustomEventArgs> OnChangeBondStatus;

        /// <summary>
        /// One argument type serves all three events, and each event fills only what it needs:
        /// Device for a found device, Status for discovery changes, and Device plus Success for
        /// bond changes.
        /// </summary>
        public class CustomEventArgs : EventArgs
        {
            public enum DiscoveryStatus
            {
                Started,
                Finished,
            }

            public BluetoothDevice Device { get; private set; }

            /// <summary>
            /// Success is true for Bonded and false for None. It stays null on the found and
            /// discovery events.
            /// </summary>
            public bool? Success { get; private set; }

            public DiscoveryStatus? Status { get; private set; }

            public CustomEventArgs(BluetoothDevice device = null, bool? success = null, DiscoveryStatus? status = null)
            {
                Device = device;
                Success = success;
                Status = status;
            }
        }

        public BluetoothDeviceDiscovery()
        {
            // Do nothing.
        }

        public override void OnReceive(Context context, Intent intent)
        {
            // A null intent is ignored, so no event fires and nothing is logged.
            if (intent == null)
            {
                return;
            }

            switch (intent.Action)
            {
                case BluetoothDevice.ActionFound:
                {
                    // If the device extra is missing or of another type, `as` yields null. The
                    // event still fires with a null Device, so handlers must check it. The log
                    // falls back to an empty string.
                    var device = intent?.GetParcelableExtra(BluetoothDevice.ExtraDevice) as BluetoothDevice;
                    OnDeviceFounded?.Invoke(this, new CustomEventArgs(device));
                    Log.Debug("___Device Found", device?.Name ?? "");
                    break;
                }
                case BluetoothAdapter.ActionDiscoveryStarted:
                    OnDiscoveryStatusChanged?.Invoke(this, new CustomEventArgs(status: CustomEventArgs.DiscoveryStatus.Started));
                    Log.Debug("___Discovery", "Started");
                    break;
                case BluetoothAdapter.ActionDiscoveryFinished:
                    OnDiscoveryStatusChanged?.Invoke(this, new CustomEventArgs(status: CustomEventArgs.DiscoveryStatus.Finished));
                    Log.Debug("___Discovery", "Finished");
                    break;
                case BluetoothDevice.ActionBondStateChanged:
                {
                    var device = intent?.GetParcelableExtra(BluetoothDevice.ExtraDevice) as BluetoothDevice;
                    // GetIntExtra returns 0 when the extra is absent. 0 matches neither Bonded nor
                    // None, so a missing state raises no event but is still logged.
                    var bondState = intent?.GetIntExtra(BluetoothDevice.ExtraBondState, 0) ?? 0;
                    switch (bondState)
                    {
                        case (int)Bond.Bonded:
                            OnChangeBondStatus?.Invoke(this, new CustomEventArgs(device, true));
                            break;
                        case (int)Bond.None:
                            OnChangeBondStatus?.Invoke(this, new CustomEventArgs(device, false));
                            break;
                        // Intermediate states such as Bonding raise no event. Subscribers only see
                        // a bond that has finished forming or has been removed.
                        default:
                            break;
                    }
                    Log.Debug("___BondChanged", bondState.ToString());
                    break;
                }
                default:
                    break;
            }
        }
    }
}
