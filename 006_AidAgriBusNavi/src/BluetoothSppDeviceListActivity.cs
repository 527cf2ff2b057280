/*
 * Dialog-style activity that lists Bluetooth devices whose names fit the GNSS source chosen in the
 * current settings, and returns the picked device's address in the result intent under
 * EXTRA_DEVICE_ADDRESS. OnCreate fills the paired list and registers one Receiver for three
 * broadcasts. The scan button starts discovery, and the Receiver adds unbonded matches to the
 * second list. Tapping a bonded device finishes at once with Ok. Tapping an unbonded one starts
 * bonding, and the Receiver finishes with Ok when a bond-state broadcast reports Bonded. The two
 * list adapters are static so the nested Receiver can reach them, and each OnCreate replaces them.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Text;
using System.Threading;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// クラシックBluetoothのペアリングを行うアクティビティ
    /// </summary>
    [Activity(Label = "@string/BluetoothSppDeviceListActivityLabel",
        Theme = "@android:style/Theme.Dialog", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class BluetoothSppDeviceListActivity : Activity
    {
        private const string TAG = "BluetoothDeviceListActivity";
        private const bool Debug = true;
        /// <summary>
        /// Key under which the chosen device's address is put in the result intent, both by
        /// DeviceListClick and by the Receiver on a completed bond.
        /// </summary>
        public const string EXTRA_DEVICE_ADDRESS = "device_address";


        /// <summary>
        /// Set in OnCreate from either the legacy default adapter or BluetoothManager, depending on
        /// SDK level; it stays null when the device has no Bluetooth adapter.
        /// </summary>
        private BluetoothAdapter _BTAdapter;
        /// <summary>
        /// Static so that Receiver, a nested class with no reference to this instance's fields, can
        /// add items to the same adapters shown in the lists.
        /// </summary>
        private static ArrayAdapter<string> _PairedDevicesArrayAdapter;
        private static ArrayAdapter<string> _NewDevicesArrayAdapter;

        /// <summary>
        /// One instance handles found, discovery-finished and bond-state broadcasts; it is
        /// registered in OnCreate and unregistered in OnDestroy.
        /// </summary>
        private Receiver _Receiver;


        /// <summary>
        /// AgriBus-Web連携アプリケーション
        /// </summary>
        private AgriBusNaviApplication NaviApplication { get; set; }

        /// <summary>
        /// AgriBus-Web連携アプリケーションサービス
        /// </summary>
        private AgriBusNaviService NaviService { get; set; }

        /// <summary>
        /// アクティビティ生成イベント
        /// </summary>
        /// <param name="bundle">保存後データバンドル</param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The GNSS source used to filter device names comes from this service's settings, read
            // through the application object.
            this.NaviApplication = (AgriBusNaviApplication)this.Application;
            this.NaviService = NaviApplication.NaviService;

            // ウィンドウの設定(プログレスバーを使用可能にする)
            this.RequestWindowFeature(WindowFeatures.IndeterminateProgress);

            // レイアウト設定
            SetContentView(Resource.Layout.layout_device_list);

            // 検索ボタンのイベントハンドラ
            var buttonScan = FindViewById<Button>(Resource.Id.buttonScan);
            // The button hides itself after the first tap, so a scan can be started only once per
            // showing of the activity.
            buttonScan.Click += (sender, e) =>
            {
                DoDiscovery();
                (sender as View).Visibility = ViewStates.Gone;
            };

            // デフォルトの結果として取消を設定し、クリックされた機器のMACを得るソケット設定
            SetResult(Result.Canceled);

            // デバイスの一覧をするアレイアダプタの初期化
            _PairedDevicesArrayAdapter = new ArrayAdapter<string>(this, Resource.Layout.layout_device_list_item);
            // Both lists use the same item layout, and each entry is "Name\nAddress" so that
            // DeviceListClick can cut the address off the end of the text.
            _NewDevicesArrayAdapter = new ArrayAdapter<string>(this, Resource.Layout.layout_device_list_item);

            // ペアリング済み機器の一覧
            var pairedListView = FindViewById<ListView>(Resource.Id.pairedListView);
            pairedListView.Adapter = _PairedDevicesArrayAdapter;
            // Both lists share one click handler, which treats any text that is not one of the
            // placeholder messages as a device entry.
            pairedListView.ItemClick += DeviceListClick;

            // 見つかった機器の一覧
            var newDevicesListView = FindViewById<ListView>(Resource.Id.newDevicesListView);
            newDevicesListView.Adapter = _NewDevicesArrayAdapter;
            newDevicesListView.ItemClick += DeviceListClick;

            // 機器が見つかったか、探索が終了した場合のブロードキャストレシーバの登録
            _Receiver = new Receiver(this, NaviService);
            IntentFilter filter = new IntentFilter(BluetoothDevice.ActionFound);
            // The same receiver is registered once per action, and OnReceive separates them by
            // intent.Action.
            RegisterReceiver(_Receiver, filter);

            filter = new IntentFilter(BluetoothAdapter.ActionDiscoveryFinished);
            RegisterReceiver(_Receiver, filter);

            // [Android 8] Nexus7Ⅰはおそらく対応していないので機器リストは空の状態で当該アクティビティだけは起動させる
            // https://developer.android.com/reference/android/bluetooth/BluetoothDevice.html#ACTION_BOND_SATE_CHANGED
            // ↑に対応していないだけかも…それにIf createBond() is called while discovery is active, currently device will immediately switch to BOND_BONDING state after onDeviceDiscovered(android.bluetooth.BluetoothDevice)だし
            filter = new IntentFilter(BluetoothDevice.ActionBondStateChanged);
            // Without this registration, a bond started by CreateBond in DeviceListClick would
            // never finish the activity, because only the Receiver reacts to the Bonded state.
            RegisterReceiver(_Receiver, filter);

            // Android12での動作検証機種がないので現状はAndroid8で実装されている方式を使用する（-2025/03/18)
            if ((int)Build.VERSION.SdkInt < 31)  // Android12未満の場合
            {
                // Below API 31 the static default adapter is used; from 31 on, the adapter comes
                // from the BluetoothManager system service.
                _BTAdapter = BluetoothAdapter.DefaultAdapter;
            }
            else                  // Android12以上の場合
            {
                BluetoothManager bluetoothManager = (BluetoothManager)GetSystemService(Context.BluetoothService);
                _BTAdapter = bluetoothManager.Adapter;
            }

            // ローカルBTアダプタ取得
            if (_BTAdapter != null)
            {
                // ペアリング済みの機器をアレイアダプタに追加して、探索されているかを示す項目を表示する
                var pairedDevices = _BTAdapter.BondedDevices;
                // Bonded devices with no name are skipped, and the rest are filtered by the
                // selected GNSS source. For example, with GPlus selected only names for which
                // IsGPlus is true are added. A source with no branch here lets every named bonded
                // device through.
                if (pairedDevices != null && pairedDevices.Count > 0)
                {
                    FindViewById<View>(Resource.Id.title_paired_devices).Visibility = ViewStates.Visible;

                    // ペアリング済みデバイスリストアップ
                    foreach (var device in pairedDevices)
                    {
                        if (device.Name != null)
                        {
                            // G-Plus表示
                            if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GPlus)
                            {
                                if (!Bluetooth.BluetoothPrefix.IsGPlus(device.Name))
                                {
                                    // Skips a bonded device whose name does not match the selected
                                    // source; the later branches do the same for their own
                                    // sources.
                                    continue;
                                }
                            }
                            // G2/G2-FP/G2-SC表示
                            else if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2)
                            {
                                if (!Bluetooth.BluetoothPrefix.IsG2Series(device.Name))
                                {
                                    continue;
                                }
                            }
                            // G-mini表示
                            else if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMini)
                            {
                                if (!Bluetooth.BluetoothPrefix.IsGMini(device.Name))
                                {
                                    continue;
                                }
                            }
                            // G-mini R表示
                            else if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMiniR)
                            {
                                if (!Bluetooth.BluetoothPrefix.IsGMiniRSeries(device.Name))
                                {
                                    continue;
                                }
                            }
                            // G2-Aqua表示

                            _PairedDevicesArrayAdapter.Add((device.Name + "\n" + device.Address));
                        }
                    }
                }

                // Shown when nothing passed the filter; DeviceListClick compares tapped text with
                // this string and ignores it.
                if (_PairedDevicesArrayAdapter.Count == 0)
                {
                    string noDevices = this.Resources.GetText(Resource.String.noDevicesAlreadyPaired);
                    _PairedDevicesArrayAdapter.Add(noDevices);
                }
            }
            else
            {
                const string noDevices = "使用できません";
                // Text shown when no adapter was found; DoDiscovery and DeviceListClick both use
                // _BTAdapter.
                _PairedDevicesArrayAdapter.Add(noDevices);
            }
        }

        /// <summary>
        /// アクティビティ終了イベント
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // 注 : AndroidManifest.xmlにてMainActivityのlaunchModeをsingleTopにした場合、こちらのOnDestroy()も呼ばた場合に_BTAdapterがnullになるので
            //      nullチェックをしないとInstance対象がnullとしてAPI呼出しでエラーがスローされアプリクラッシュする危険性あり
            if (_BTAdapter is not null)
            {
                // Discovery is an adapter-wide operation, so it is stopped here in case a scan
                // started by this activity is still running.
                _BTAdapter.CancelDiscovery();
            }

            // Pairs with the registration in OnCreate; the same _Receiver instance is used for all
            // three filters, so one unregister call covers them.
            UnregisterReceiver(_Receiver);
        }

        /// <summary>
        /// 探索処理
        /// </summary>
        private void DoDiscovery()
        {
            Log.Debug(TAG, "doDiscovery()");

            // The Receiver sets the title back to select_device when it gets the
            // discovery-finished broadcast.
            SetTitle(Resource.String.scanningMessage);

            FindViewById<View>(Resource.Id.scanningLinearLayout).Visibility = ViewStates.Visible;

            // A running scan is cancelled first so that StartDiscovery begins a new one.
            if (_BTAdapter.IsDiscovering)
            {
                _BTAdapter.CancelDiscovery();
            }

            _BTAdapter.StartDiscovery();
        }

        /// <summary>
        /// デバイスのクリックイベント
        /// </summary>
        private void DeviceListClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // 接続するデバイスの情報
            var info = ((TextView)e.View).Text.ToString();

            // メッセージがタップされた場合は、何もしない
            if ((info == this.Resources.GetText(Resource.String.noDevicesAlreadyPaired)) || (info == this.Resources.GetText(Resource.String.noDevicesFound)))
            {
                // Placeholder rows carry no address, so tapping them does nothing.
                return;
            }

            // 最後に - アドレスを取る（field_to_order属性を指定してレイアウトを使用しているのでMACアドレスは取れない - Android 4.2.2）
            _BTAdapter.CancelDiscovery();

            Intent intent = new Intent();
            // A MAC address in text form is 17 characters. For example, "Name\nAA:BB:CC:DD:EE:FF"
            // yields "AA:BB:CC:DD:EE:FF".
            var address = info.Substring(info.Length - 17);
            BluetoothDevice blDevice = _BTAdapter.GetRemoteDevice(address);

            // An already bonded device is returned at once. Otherwise bonding starts, and the
            // result is sent later by the Receiver when the bond-state broadcast reports Bonded.
            if (blDevice.BondState == Bond.Bonded)
            {
                intent.PutExtra(EXTRA_DEVICE_ADDRESS, address);
                // 結果を設定しアクティビティを終了
                SetResult(Result.Ok, intent);
                Finish();
            }
            else if (blDevice.Name != null)
            {
                // G-Plus（1行目の条件がBluetoothのデバイス名にPでG+が引っかかるので何も表示されない対応）
                if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GPlus)
                {
                    if (Bluetooth.BluetoothPrefix.IsGPlus(blDevice.Name))
                    {
                        blDevice.CreateBond(); // Bond（パスコードは設定なし）
                        Thread.Sleep(1500);     // GPLUSデバイスの場合、bondingが完了直後にsetPinすると画面上にペアリング要求画面が表示されるため、暫定対策でスレッドスリープ処理を挟む
                        blDevice.SetPin(Encoding.UTF8.GetBytes("123456")); // パスコード設定
                    }
                    else
                    {
                        // The name does not fit the selected source, so the tap is ignored and the
                        // activity stays open; the other sources do the same below.
                        return;
                    }
                }
                // G2 G2-FP/G2-SC
                else if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2)
                {
                    if (Bluetooth.BluetoothPrefix.IsG2Series(blDevice.Name))
                    {
                        // CreateBond only starts bonding. The activity stays open until the
                        // Receiver sees this device reach the Bonded state.
                        blDevice.CreateBond(); // Bond（パスコードは設定なし）                            
                    }
                    else
                    {
                        return;
                    }
                }
                // G-mini
                else if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMini)
                {
                    if (Bluetooth.BluetoothPrefix.IsGMini(blDevice.Name))
                    {
                        blDevice.CreateBond(); // Bond（パスコードは設定なし）                            
                    }
                    else
                    {
                        return;
                    }
                }
                // G-mini R
                else if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMiniR)
                {
                    if (Bluetooth.BluetoothPrefix.IsGMiniRSeries(blDevice.Name))
                    {
                        blDevice.CreateBond(); // Bond（パスコードは設定なし）                            
                    }
                    else
                    {
                        return;
                    }
                }
                // G2-Aqua
                else
                {
                    // パスコード要求画面を表示する
                    // G+はパスコードを設定しているので使用できないが、他機種はパスコードを使用していないので
                    // Androidの画面でパスコード要求を行うと機種側がパスコードを使用していないため正しく接続できない
                    // なので代わりにAndroidのBluetoothペアリング要求画面を表示してペアリングしてきましたとさ
                    var intentBT = new Intent(Android.Provider.Settings.ActionBluetoothSettings);
                    // For any source without its own branch, the system Bluetooth settings screen
                    // opens instead of bonding here. This activity stays open behind it and
                    // finishes only if a Bonded broadcast arrives.
                    StartActivity(intentBT);
                }
            }
        }

        /// <summary>
        /// Receives broadcasts from other processes
        /// </summary>
        public class Receiver : BroadcastReceiver
        {
            /// <summary>
            /// Used to set the title and the result and to finish, since the receiver has no
            /// reference to the outer instance.
            /// </summary>
            private Android.App.Activity _Activity;
            /// <summary>
            /// Supplies the current GNSS source so that found devices are filtered the same way as
            /// the paired list in OnCreate.
            /// </summary>
            private AgriBusNaviService _NaviService;

            public Receiver(Android.App.Activity activity, AgriBusNaviService NaviService)
            {
                _Activity = activity;
                _NaviService = NaviService;
            }

            /// <summary>
            /// ブロードキャスト受信イベント
            /// </summary>
            /// <param name="context">Context</param>
            /// <param name="intent">Intent</param>
            public override void OnReceive(Context context, Intent intent)
            {
                switch (intent.Action)
                {
                    // 機器発見時
                    case BluetoothDevice.ActionFound:
                        var device = intent.GetParcelableExtra(BluetoothDevice.ExtraDevice) as BluetoothDevice;
                        // Bonded devices are left out because OnCreate already listed them, and
                        // unnamed devices are left out because they cannot be matched by name
                        // prefix.
                        if (device.BondState != Bond.Bonded && device.Name != null)
                        {
                            // G-Plus表示
                            if (_NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GPlus)
                            {
                                if (!Bluetooth.BluetoothPrefix.IsGPlus(device.Name))
                                {
                                    // Leaves the switch without adding the device when its name
                                    // does not fit the selected source.
                                    break;
                                }
                            }
                            // G2/G2-FP/G2-SC表示
                            else if (_NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2)
                            {
                                if (!Bluetooth.BluetoothPrefix.IsG2Series(device.Name))
                                {
                                    break;
                                }
                            }
                            // G-mini表示
                            else if (_NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMini)
                            {
                                if (!Bluetooth.BluetoothPrefix.IsGMini(device.Name))
                                {
                                    break;
                                }
                            }
                            // G-mini R表示
                            else if (_NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMiniR)
                            {
                                if (!Bluetooth.BluetoothPrefix.IsGMiniRSeries(device.Name))
                                {
                                    break;
                                }
                            }
                            // G2-Aqua表示   

                            // アレイアダプタにMACアドレスを含めて追加
                            _NewDevicesArrayAdapter.Add((device.Name + "\n" + device.Address));
                        }
                        break;
                    // 探索終了時
                    case BluetoothAdapter.ActionDiscoveryFinished:
                        // Restores the title that DoDiscovery replaced with the scanning message.
                        _Activity.SetTitle(Resource.String.select_device);

                        // Only when the scan added nothing does the list get the noDevicesFound
                        // placeholder, which DeviceListClick ignores on tap.
                        if (_NewDevicesArrayAdapter.Count == 0)
                        {
                            String noDevices = context.Resources.GetText(Resource.String.noDevicesFound).ToString();
                            _NewDevicesArrayAdapter.Add(noDevices);
                        }
                        break;

                    //（追加）BONDSTATE変更時（-2024/02/22)
                    case BluetoothDevice.ActionBondStateChanged:
                        var deviceBond = intent.GetParcelableExtra(BluetoothDevice.ExtraDevice) as BluetoothDevice;

                        // Any device whose bond state becomes Bonded finishes the activity with
                        // its address, whatever the selected source, including a pairing done from
                        // the system settings screen. The earlier Bonding step falls through to
                        // the break.
                        if (deviceBond.BondState == Bond.Bonded)
                        {
                            Intent intentBond = new Intent();
                            intentBond.PutExtra(EXTRA_DEVICE_ADDRESS, deviceBond.Address);
                            _Activity.SetResult(Result.Ok, intentBond);
                            _Activity.Finish();
                        }
                        break;
                }
            }
        }
    }
}
