/*
 * Handles section-guidance settings for the implement and the list adapters of the settings
 * screen. Edits to work width, guidance interval, section count or one section's width all end in
 * SaveWorkWidthGuidaneIntervalValue, which writes them into the current implement settings. The
 * section adapter's 64-slot metric width array is the store shared between the rows and the
 * settings. A broadcast receiver builds the Bluetooth device list during discovery, filtered by
 * GNSS source, and the device adapter reports taps by address. Other adapters show saved
 * configurations with a remove/rename menu and the settings menu rows, attaching click handlers
 * only on a holder's first bind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Firebase.Auth;
using Microsoft.AppCenter.Crashes;
using AndroidX.AppCompat.View.Menu;
using AndroidX.RecyclerView.Widget;
using Bluetooth;
using Newtonsoft.Json;
using AndroidX.AppCompat.Widget;
using Java.Util;
using AndroidX.AppCompat.App;
using Android.Animation;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Hardware.Usb;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.Core.Content;
using AndroidX.ConstraintLayout.Widget;
using Android.Widget;
using AndroidX.Core.App;
using Java.IO;
using Android;
using Android.Content.PM;
using Android.Views.Animations;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.Tabs;
using Java.Lang;
using Android.Runtime;
using Microsoft.AppCenter;
using Android.Provider;
using AndroidX.CardView.Widget;
using Java.Security;
using Plugin.CurrentActivity;
using static AndroidX.Lifecycle.Lifecycle;
using static Java.Lang.Thread;
using static Microsoft.AppCenter.Crashes.Crashes;
using Exception = System.Exception;
using Math = System.Math;
using String = System.String;


namespace Aid.AgriBusNavi
{
    public partial class Setting : Setting.INumberOfSections, Setting.ISectionWidthChangedListener
    {
        /// <summary>
        /// Copies the current screen values into the implement settings. Interval and work width
        /// come from the two edit boxes converted to metric units, and they are written only when
        /// at least one of them differs. The reference line's interval, when a line exists, is set
        /// every time. All 64 section-width slots are then copied from the section adapter
        /// regardless of how many sections are in use, so the adapter array and the settings list
        /// must both hold at least 64 entries.
        /// </summary>
        private void SaveWorkWidthGuidaneIntervalValue()
        {
            var interval = NaviService.NaviSettings.GetMetricWidthAndIntervalFrom(GEditText.Value);
            var metricsWidth = NaviService.NaviSettings.GetMetricWidthAndIntervalFrom(WEditText.Value);
            if (NaviService.NaviSettings.CurrentImplementSetting.GuidanceInterval != interval ||
                NaviService.NaviSettings.CurrentImplementSetting.WorkWidth != metricsWidth)
            {
                NaviService.NaviSettings.CurrentImplementSetting.GuidanceInterval = interval;
                NaviService.NaviSettings.CurrentImplementSetting.WorkWidth = metricsWidth;
            }

            // An active reference line picks up the new interval here, so guidance spacing on it
            // follows the edit.
            if (NaviService.CurrentRefLine != null)
            {
                NaviService.CurrentRefLine.GuidanceInterval = interval;
            }

            // Switch states and section count are read from the controls at call time, so every
            // handler that calls this saves the whole current state of the section controls, not
            // only the value that changed.
            var useSectionControl = UseSectionGuidanceSwitchCompat.Checked;
            var showOverlappedSections = ShowOverlappedSectionsSwitchCompat.Checked;
            int numOfSections = (int)SectionGuidanceNumOfSections.Value;
            ArrayList sectionWidth = new ArrayList(64);

            for (int i = 0; i < 64; i++)
            {
                sectionWidth.Add((Java.Lang.Object)MathUtility.ToRound(SectionWidthAdapter.SectionWidthList[i], 1));
                NaviService.NaviSettings.CurrentImplementSetting.SectionWidthList[i] = SectionWidthAdapter.SectionWidthList[i];
            }
            // Persists the section widths only after every slot has been copied; calling it before
            // the loop would store the previous widths.
            NaviService.NaviSettings.CurrentImplementSetting.SetSectionWidthListToPrefs();
            NaviService.NaviSettings.CurrentImplementSetting.UseSectionControl = useSectionControl;
            NaviService.NaviSettings.CurrentImplementSetting.ShowOverlappedSections = showOverlappedSections;
            NaviService.NaviSettings.CurrentImplementSetting.NumOfSections = numOfSections;

            // Refreshes the settings menu on the UI thread; the null-conditional operators make
            // this a no-op when either the activity or the menu adapter is not set.
            NaviFormActivity?.RunOnUiThread(() => MenuAdapter?.NotifyDataSetChanged());
        }
        /// <summary>
        /// Runs after the work width or guidance interval text changes. It re-splits the work width
        /// evenly across the current number of sections, so individually edited section widths are
        /// replaced. It then refreshes the total and saves.
        /// </summary>
        private void WorkWidthGuidaneInterval_EditText_AfterTextChanged(object sender, EventArgs ev)
        {
            NumericalEditText numericalEditText = (NumericalEditText)sender;

            NumOfSections = (int)SectionGuidanceNumOfSections.Value;
            SectionWidthAdapter.UpdateSectionWidth(NumOfSections, NaviService.NaviSettings.GetMetricWidthAndIntervalFrom(WEditText.Value));
            UpdateSectionWidthTotals();

            SaveWorkWidthGuidaneIntervalValue();
        }
        /// <summary>
        /// While section guidance is on, the work-width box is disabled. When the switch turns on,
        /// the section list is redrawn so it shows the stored widths. The section rows are then
        /// shown or hidden and the new switch state is saved.
        /// </summary>
        private void UseSectionGuidanceSwitchCompat_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            WEditText.Enabled = !UseSectionGuidanceSwitchCompat.Checked;
            if (UseSectionGuidanceSwitchCompat.Checked)
            {
                SectionWidthAdapter.NotifyDataSetChanged();
            }
            UpdateSectionGuidanceVisibility();
            SaveWorkWidthGuidaneIntervalValue();
        }
        /// <summary>
        /// Toggling overlap display only needs a save; no layout changes with it.
        /// </summary>
        private void ShowOverlappedSectionsSwitchCompat_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            SaveWorkWidthGuidaneIntervalValue();
        }

        /// <summary>
        /// Changing the section count resets every used slot to an equal share of the work width;
        /// for 6.0 m and 4 sections each becomes 1.5 m. Slots beyond the new count keep their old
        /// values but are neither summed nor displayed.
        /// </summary>
        private void SectionGuidanceNumOfSections_ValueChange(object sender, EventArgs e)
        {
            NumOfSections = (int)SectionGuidanceNumOfSections.Value;
            SectionWidthAdapter.UpdateSectionWidth(NumOfSections, NaviService.NaviSettings.GetMetricWidthAndIntervalFrom(WEditText.Value));
            UpdateSectionWidthTotals();
            SaveWorkWidthGuidaneIntervalValue();
        }

        /// <summary>
        /// Shows the section-guidance controls only while the switch is on, using Gone so hidden
        /// rows take no space. The menu adapter is notified as well so its rows are rebound after
        /// the change.
        /// </summary>
        private void UpdateSectionGuidanceVisibility()
        {
            var state = UseSectionGuidanceSwitchCompat.Checked ? ViewStates.Visible : ViewStates.Gone;
            SectionGuidanceNumOfSectionsTitle.Visibility = state;
            SectionWidthRecyclerView.Visibility = state;
            SUnit.Visibility = state;
            SectionGuidanceNumOfSections.Visibility = state;
            SumSectionsWidth.Visibility = state;

            MenuAdapter.NotifyDataSetChanged();

            ShowOverlappedSectionsSwitchCompat.Visibility = state;
        }
        /// <summary>
        /// Shows the sum of the used section widths in display units and colours it red when it
        /// strays more than 10% from the work width box. Example: a work width of 6.0 gives an
        /// accepted range of 5.4 to 6.6, so a total of 5.5 is white and 5.3 is red. The check is
        /// only a visual warning; nothing is blocked or corrected.
        /// </summary>
        private void UpdateSectionWidthTotals()
        {
            // SumValue is metric, so it is converted to the display unit before comparing with
            // WEditText.Value, which is already in that unit.
            float total = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(SectionWidthAdapter.SumValue());
            string text = string.Format(this.NaviFormActivity.GetString(Resource.String.sum_of_section), total, NaviService.NaviSettings.WidthAndIntervalUnitText);
            SumSectionsWidth.Text = text;
            if (total < WEditText.Value * 0.9 || total > WEditText.Value * 1.1)
            {
                SumSectionsWidth.SetTextColor(Color.Red);
            }
            else
            {
                SumSectionsWidth.SetTextColor(Color.White);
            }
        }
        /// <summary>
        /// Called by ImplementSectionWidthAdapter when one section width is edited. Unlike the
        /// work-width path it does not redistribute widths; it only refreshes the total and saves.
        /// </summary>
        public void OnSectionWidthChanged()
        {
            UpdateSectionWidthTotals();
            SaveWorkWidthGuidaneIntervalValue();
        }

        /// <summary>
        /// Receives Bluetooth discovery broadcasts and maintains the device list that the device
        /// adapter displays. The list, adapter and empty-state view are passed in, so the receiver
        /// updates the same objects the dialog shows.
        /// </summary>
        private class BluetoothBroadcastReceiver : BroadcastReceiver
        {
            private Setting _Setting;
            private AgriBusNaviService _NaviService;
            private BluetoothDeviceRecyclerViewAdapter _BluetoothDeviceRecyclerViewAdapter;
            private List<BluetoothDeviceData> _BluetoothDeviceDataList;
            private TextView _BluetoothDeviceEmptyStateTextView;

            public BluetoothBroadcastReceiver(Setting setting, AgriBusNaviService naviService, BluetoothDeviceRecyclerViewAdapter btDeviceRecyclerViewAdapter, List<BluetoothDeviceData> btDeviceData, TextView emptyState)
            {
                _Setting                            = setting;
                _NaviService                        = naviService;
                _BluetoothDeviceRecyclerViewAdapter = btDeviceRecyclerViewAdapter;
                _BluetoothDeviceDataList            = btDeviceData;
                _BluetoothDeviceEmptyStateTextView  = emptyState;
            }
            public override void OnReceive(Context context, Intent intent)
            {
                switch (intent.Action)
                {
                    // A newly found device is listed only if it is not yet bonded, has a name, and
                    // its address is not already in the list. Which names are accepted depends on
                    // the chosen GNSS source.
                    case BluetoothDevice.ActionFound:
                    {
                        BluetoothDevice device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
                        if (device is { BondState: not Android.Bluetooth.Bond.Bonded }
                            && device.Name != null)
                        {
                            // Duplicate check by MAC address. Discovery can report the same device
                            // more than once, and the list must hold each address only once.
                            bool isExist = false;
                            foreach (var data in _BluetoothDeviceDataList)
                            {
                                if (data.Address == device.Address)
                                {
                                    isExist = true;
                                }
                            }
                            if (isExist)
                            {
                                return;
                            }
                            // G_PLUS, G_METER, G_MINI and G_MINI_R accept only names that pass
                            // their prefix check. The two generic Bluetooth sources accept any
                            // named device, and any other source value adds nothing.
                            switch (_NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
                            {
                                case GnssSourceEnum.G_PLUS:
                                    {
                                        if (BluetoothPrefix.IsGPlus(device.Name))
                                        {
                                            _BluetoothDeviceDataList.Add(new BluetoothDeviceData(device.Name, device.Address));
                                        }
                                        break;
                                    }
                                case GnssSourceEnum.G_METER:
                                {
                                    if (BluetoothPrefix.IsG2Series(device.Name))
                                    {
                                        _BluetoothDeviceDataList.Add(new BluetoothDeviceData(device.Name, device.Address));
                                    }
                                    break;
                                }
                                case GnssSourceEnum.G_MINI:
                                {
                                    if (BluetoothPrefix.IsGMini(device.Name))
                                    {
                                        _BluetoothDeviceDataList.Add(new BluetoothDeviceData(device.Name, device.Address));
                                    }
                                    break;
                                }
                                case GnssSourceEnum.G_MINI_R:
                                {
                                    if (BluetoothPrefix.IsGMiniRSeries(device.Name))
                                    {
                                        _BluetoothDeviceDataList.Add(new BluetoothDeviceData(device.Name, device.Address));
                                    }
                                    break;
                                }
                                case GnssSourceEnum.BLUETOOTH:
                                {
                                    _BluetoothDeviceDataList.Add(new BluetoothDeviceData(device.Name, device.Address));
                                    break;
                                }
                                case GnssSourceEnum.BLUETOOTH_IMU_BALANCE:
                                {
                                    _BluetoothDeviceDataList.Add(new BluetoothDeviceData(device.Name, device.Address));
                                    break;
                                }
                            }

                            // The empty-state text is hidden once at least one device is listed.
                            // This runs for every qualifying found device, including one the
                            // source filter did not add.
                            if (_BluetoothDeviceDataList.Count > 0)
                            {
                                _BluetoothDeviceEmptyStateTextView.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                _BluetoothDeviceEmptyStateTextView.Visibility = ViewStates.Visible;
                            }
                            _BluetoothDeviceRecyclerViewAdapter.NotifyDataSetChanged();
                        }
                        break;
                    }
                    // When discovery ends with exactly one listed device, that device is selected
                    // automatically and reported to the Setting as if tapped. With zero or several
                    // devices the user must choose.
                    case BluetoothAdapter.ActionDiscoveryFinished:
                    {
                        if (_BluetoothDeviceDataList.Count == 1)
                        {
                            _BluetoothDeviceRecyclerViewAdapter.SelectedKey = _BluetoothDeviceDataList[0].Address;
                            _Setting?.BluetoothDeviceSelect(_BluetoothDeviceRecyclerViewAdapter.SelectedKey);
                            _BluetoothDeviceRecyclerViewAdapter.NotifyDataSetChanged();
                        }
                        break;
                    }
                    // Bond state changes are received but cause no update.
                    case BluetoothDevice.ActionBondStateChanged:
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Carries the MAC address of the tapped device to Click subscribers.
        /// </summary>
        private class BluetoothDeviceEventArgs : EventArgs
        {
            public string Address { get; private set; }

            public BluetoothDeviceEventArgs(string address)
            {
                Address = address;
            }
        }

        /// <summary>
        /// One entry of the discovered-device list; the address is the identity used for duplicate
        /// checks and selection.
        /// </summary>
        private class BluetoothDeviceData
        {
            public string Name { get; private set; }
            public string Address { get; set; }

            public BluetoothDeviceData(string name, string address)
            {
                Name    = name;
                Address = address;
            }
        }

        /// <summary>
        /// Lists discovered Bluetooth devices and highlights the one whose address equals
        /// SelectedKey. The list itself is assigned from outside through BluetoothDeviceDataList.
        /// </summary>
        private class BluetoothDeviceRecyclerViewAdapter : RecyclerView.Adapter
        {
            private AgriBusNaviService NaviService { get; set; }
            public List<BluetoothDeviceData> BluetoothDeviceDataList { get; set; }
            public string SelectedKey { get; set; }

            public event EventHandler<BluetoothDeviceEventArgs> Click;
            public event EventHandler HideEmptyState;

            public BluetoothDeviceRecyclerViewAdapter(NaviFormActivity NaviFormActivity, AgriBusNaviService NaviService)
            {
                this.NaviService = NaviService;
            }
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                return new BluetoothDeviceRecyclerViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.setting_bluetooth_device_layout, parent, false));
            }
            /// <summary>
            /// A holder whose MacAddress is still null has never been bound, so the click handler
            /// is attached only then. Without this check every rebind would add another handler,
            /// and one tap would fire Click several times.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                BluetoothDeviceRecyclerViewHolder vh = holder as BluetoothDeviceRecyclerViewHolder;
                bool bind         = false;
                if (vh.MacAddress == null)
                {
                    bind         = true;
                }

                BluetoothDeviceData btDevice = GetBluetoothDeviceFrom(position);
                // MacAddress is overwritten on every bind, and the click handler reads it at tap
                // time, so a recycled holder always reports the row it currently shows.
                vh.MacAddress = btDevice.Address;

                vh.Name.Text = btDevice.Name;

                // Only the selected device shows its background highlight.
                if (vh.MacAddress == SelectedKey)
                {
                    vh.BackGround.Visibility = ViewStates.Visible;
                }
                else
                {
                    vh.BackGround.Visibility = ViewStates.Gone;
                }

                if (bind)
                {
                    // A tap raises Click with the address, then marks it selected and redraws all
                    // rows so the previous highlight is cleared.
                    vh.View.Click += (sender, e) =>
                    {
                        Click.Invoke(this, new BluetoothDeviceEventArgs(vh.MacAddress));
                        SelectedKey = vh.MacAddress;
                        NotifyDataSetChanged();
                    };
                }
            }
            /// <summary>
            /// Returns 0 while no list has been assigned.
            /// </summary>
            public override int ItemCount
            {
                get
                {
                    int count = 0;
                    try
                    {
                        if (BluetoothDeviceDataList != null)
                        {
                            count = BluetoothDeviceDataList.Count;
                        }
                        else
                        {
                            count = 0;
                        }
                    }
                    catch (NullReferenceException e)
                    {
                        TrackError(e);
                    }
                    return count;
                }
            }

            /// <summary>
            /// Returns null when no list is set or the position is past its end.
            /// </summary>
            private BluetoothDeviceData GetBluetoothDeviceFrom(int position)
            {
                BluetoothDeviceData deviceData = null;
                if (BluetoothDeviceDataList != null && position < BluetoothDeviceDataList.Count)
                {
                    deviceData = BluetoothDeviceDataList[position];
                }
                return deviceData;
            }

            /// <summary>
            /// Holds the views of one device row plus the address last bound to it.
            /// </summary>
            private class BluetoothDeviceRecyclerViewHolder : RecyclerView.ViewHolder
            {
                public string MacAddress { get; set; }
                public View View { get; private set; }
                public RelativeLayout RelativeLayout { get; private set; }
                public TextView Name { get; private set; }
                public View BackGround { get; private set; }

                public BluetoothDeviceRecyclerViewHolder(View view) : base(view)
                {
                    View           = view;
                    RelativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.setting_bluetooth_device_layout);
                    Name           = view.FindViewById<TextView>(Resource.Id.setting_bluetooth_device_title_text_bttitle);
                    BackGround     = view.FindViewById(Resource.Id.itemBackground);
                }

                public void SetViewHolderTextColor(Color color)
                {
                    Name.SetTextColor(color);
                }

                public void SetViewHolderTypefaceStyle(TypefaceStyle style)
                {
                    Name.SetTypeface(Typeface.Default, style);
                }
            }
        }

        /// <summary>
        /// Carries the id of the configuration that a tap or menu action refers to.
        /// </summary>
        public class ConfigurationEventArgs : EventArgs
        {
            public string Key { get; private set; }

            public ConfigurationEventArgs(string key)
            {
                Key = key;
            }
        }

        /// <summary>
        /// Lists saved configurations. Tapping a row raises Select. A long tap or the row's menu
        /// button opens a popup whose remove and rename items raise Remove or Rename, each carrying
        /// the configuration id. The adapter itself is the popup callback, and MenuKey remembers
        /// which row opened the menu.
        /// </summary>
        public class ConfigurationRecyclerViewAdapter : RecyclerViewAdapter, MenuBuilder.ICallback
        {
            public event EventHandler<ConfigurationEventArgs> Select;
            public event EventHandler<ConfigurationEventArgs> Remove;
            public event EventHandler<ConfigurationEventArgs> Rename;

            public ConfigurationTypeEnum ConfigurationType { get; set; }
            public List<NaviSettingsBase> ConfigurationSettings { get; set; }
            public string MenuKey { get; set; }
            private RelativeLayout RootDialogLayout { get; set; }
            public bool ShowAll { get; set; }

            public ConfigurationRecyclerViewAdapter(RelativeLayout rootDialogLayout)
            {
                RootDialogLayout = rootDialogLayout;
            }
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                return new ConfigurationDetailViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.setting_configuration_management_card_layout, parent, false));
            }
            /// <summary>
            /// As in the device adapter, a null BoundString marks a fresh holder, so handlers are
            /// attached only on the first bind and read vh.Key when they fire.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                ConfigurationDetailViewHolder vh = holder as ConfigurationDetailViewHolder;
                bool bind = false;
                if (vh.BoundString == null)
                {
                    bind = true;
                }
                NaviSettingsBase configurationOverview = GetSettingsItemFrom(position);

                // A position without a configuration clears the row text. BoundString becomes
                // empty rather than null, so handlers are not attached a second time on a later
                // bind.
                if (configurationOverview == null)
                {
                    vh.BoundString  = string.Empty;
                    vh.IsSelected   = false;
                    vh.Name.Text    = string.Empty;
                    vh.Caption.Text = string.Empty;
                }
                else
                {
                    vh.BoundString      = configurationOverview.Id;
                    bool nameIsEmpty    = string.IsNullOrEmpty(configurationOverview.Name);
                    // Unnamed configurations are hidden unless ShowAll is set. The row is
                    // collapsed to zero height instead of removed, so positions still match
                    // ConfigurationSettings indexes.
                    bool hide           = (nameIsEmpty && !ShowAll);
                    var layoutParams        = vh.ItemView.LayoutParameters;
                    layoutParams.Height     = hide ? 0 : ViewGroup.LayoutParams.WrapContent;
                    vh.ItemView.LayoutParameters = layoutParams;
                    vh.BackGround.Visibility = ViewStates.Gone;
                    // Fallbacks: an empty name shows ConfigurationNoName, and an empty caption
                    // shows the creation time in parentheses.
                    vh.Name.Text = !string.IsNullOrEmpty(configurationOverview.Name) ? configurationOverview.Name : ConfigurationNoName;
                    vh.Caption.Text = !string.IsNullOrEmpty(configurationOverview.Caption) ? configurationOverview.Caption : "(" + this.NaviFormActivity.GetString(Resource.String.created_at) + " : " + configurationOverview.CreatedAt.ToString() + ")";
                }
                if (bind)
                {
                    vh.View.Click += (sender, e) =>
                    {
                        Select.Invoke(this, new ConfigurationEventArgs(vh.Key));
                    };
                    vh.View.LongClick += (sender, e) =>
                    {
                        ShowConfigurationMenu(vh.MenuButton, vh.Key);
                    };
                    vh.MenuButton.Click += (sender, e) =>
                    {
                        ShowConfigurationMenu(vh.MenuButton, vh.Key);
                    };
                }
            }
            /// <summary>
            /// Returns 0 while ConfigurationSettings is unset; collapsed rows are still counted.
            /// </summary>
            public override int ItemCount
            {
                get
                {
                    int count = 0;
                    try
                    {
                        if (ConfigurationSettings != null)
                        {
                            count = ConfigurationSettings.Count;
                        }
                        else
                        {
                            count = 0;
                        }
                    }
                    catch (NullReferenceException e)
                    {
                        TrackError(e);
                    }
                    return count;
                }
            }

            /// <summary>
            /// Returns null for a missing list or an out-of-range position, which OnBindViewHolder
            /// renders as a blank row.
            /// </summary>
            private NaviSettingsBase GetSettingsItemFrom(int position)
            {
                NaviSettingsBase settingsItem = null;
                var settingsList = ConfigurationSettings;
                if (settingsList != null && position < settingsList.Count)
                {
                    settingsItem = settingsList[position];
                }
                return settingsItem;
            }

            /// <summary>
            /// Records the row key in MenuKey before showing the menu, because OnMenuItemSelected
            /// receives only the menu item and takes the key from this property. The popup is shown
            /// through MenuPopupHelper with icons forced on and aligned right of the anchor.
            /// </summary>
            public void ShowConfigurationMenu(View anchor, string key)
            {
                MenuKey = key;
                Context context = RootDialogLayout.Context;
                var popupMenu = new MenuBuilder(context);
                popupMenu.SetCallback(this);
                MenuInflater popupInflater = new MenuInflater(context);
                popupInflater.Inflate(Resource.Menu.setting_configuration_menu, popupMenu);
                MenuPopupHelper menuHelper = new MenuPopupHelper(context, popupMenu, anchor);
                menuHelper.SetForceShowIcon(true);
                menuHelper.Gravity = (int)GravityFlags.Right;

                IMenuItem removeItem = popupMenu.FindItem(Resource.Id.setting_menu_remove);
                IMenuItem renameItem = popupMenu.FindItem(Resource.Id.setting_menu_rename);
                menuHelper.Show();
            }
            /// <summary>
            /// Dispatches the chosen item with the key saved by ShowConfigurationMenu. It returns
            /// true for every item, marking the selection as handled.
            /// </summary>
            public bool OnMenuItemSelected(MenuBuilder p0, IMenuItem p1)
            {
                string name    = "";
                string caption = "";

                foreach (var config in ConfigurationSettings)
                {
                    if (MenuKey == config.Id)
                    {
                        name    = config.Name;
                        caption = config.Caption;
                        break;
                    }
                }
                if (string.IsNullOrEmpty(name))
                {
                    name = ConfigurationNoName;
                }
                switch (p1.ItemId)
                {
                    case Resource.Id.setting_menu_remove:
                        Remove.Invoke(this, new ConfigurationEventArgs(MenuKey));
                        break;
                    case Resource.Id.setting_menu_rename:
                        Rename.Invoke(this, new ConfigurationEventArgs(MenuKey));
                        break;
                }
                return true;
            }
            /// <summary>
            /// Required by MenuBuilder.ICallback; mode changes need no action here.
            /// </summary>
            public void OnMenuModeChange(MenuBuilder p0)
            {
            }
            /// <summary>
            /// Views of one configuration card; BoundString holds the configuration id, which Key
            /// exposes.
            /// </summary>
            public class ConfigurationDetailViewHolder : RecyclerViewHolder
            {
                public TextView Name { get; private set; }
                public TextView Caption { get; private set; }
                public ImageView MenuButton { get; private set; }
                public View BackGround { get; private set; }

                /// <summary>
                /// Id of the configuration bound to the row.
                /// </summary>
                public string Key => BoundString;

                public ConfigurationDetailViewHolder(View view) : base(view)
                {
                    Name        = view.FindViewById<TextView>(Resource.Id.setting_configuration_name_body);
                    Caption     = view.FindViewById<TextView>(Resource.Id.setting_configuration_caption_body);
                    MenuButton  = view.FindViewById<ImageView>(Resource.Id.setting_configuration_item_menu);
                    BackGround  = view.FindViewById(Resource.Id.setting_configuration_item);
                }

                public void SetViewHolderTextColor(Color color)
                {
                    Name.SetTextColor(color);
                    Caption.SetTextColor(color);
                }

                public void SetViewHolderTypefaceStyle(TypefaceStyle style)
                {
                    Name.SetTypeface(Typeface.Default, style);
                    Caption.SetTypeface(Typeface.Default, style);
                }
            }
        }

        /// <summary>
        /// Backs the per-section width list. Widths are kept in metric units in a fixed 64-slot
        /// array indexed by section position, and only the first NumberOfSections slots are shown
        /// and summed. An edit in a row is converted back to metric, stored, and reported to the
        /// listener; this is how changes reach Setting.OnSectionWidthChanged.
        /// </summary>
        public class ImplementSectionWidthAdapter : RecyclerViewAdapter
        {
            private INumberOfSections NumberOfSections;
            private ISectionWidthChangedListener SectionWidthChangedListener;
            public float[] SectionWidthList { get; private set; }
            public ImplementSectionWidthAdapter(INumberOfSections numberOfSections, ISectionWidthChangedListener listener)
            {
                SectionWidthList        = new float[64];    //key:位置，value:SectionWidth
                NumberOfSections        = numberOfSections;
                SectionWidthChangedListener = listener;
            }
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                return new ImplementSectionWidthViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.setting_implement_section_width_layout, parent, false));
            }
            /// <summary>
            /// BoundString holds the row position as text. Null means a fresh holder, so the
            /// text-change handler is attached only once.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                ImplementSectionWidthViewHolder vh = holder as ImplementSectionWidthViewHolder;
                bool bind = false;
                if (vh.BoundString == null)
                {
                    bind = true;
                }
                float value = SectionWidthList[position];

                vh.BoundString = position.ToString();
                // Section numbers are shown 1-based: position 0 is labelled 1.
                vh.SectionNumber.Text = (position + 1).ToString();

                // The stored metric value is converted to the user's width unit for display.
                vh.SectionWidth.Value = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(value);
                vh.SectionWidth.Unit = NaviService.NaviSettings.WidthAndIntervalUnitText;

                if (bind)
                {
                    // The position is parsed from BoundString at event time rather than captured,
                    // so a recycled holder writes to the slot it currently shows.
                    vh.SectionWidth.AfterTextChanged += (sender, e) =>
                    {
                        int position = int.Parse(vh.BoundString);
                        float value = vh.SectionWidth.Value;
                        float metricWidthAndIntervalValue = NaviService.NaviSettings.GetMetricWidthAndIntervalFrom(value);
                        SectionWidthList[position] = metricWidthAndIntervalValue;

                        SectionWidthChangedListener.OnSectionWidthChanged();
                    };
                }
            }
            /// <summary>
            /// The row count comes from the INumberOfSections provider given to the constructor.
            /// </summary>
            public override int ItemCount
            {
                get
                {
                    return NumberOfSections.NumberOfSections;
                }
            }

            /// <summary>
            /// Loads stored widths into the array. The source list must hold no more than 64
            /// entries, or indexing past the array throws.
            /// </summary>
            public void UpdateSectionList(NaviImplementSettingsDocument implementSetting)
            {
                for (int i = 0; i < implementSetting.SectionWidthList.Count; i++)
                {
                    SectionWidthList[i] = (float)implementSetting.SectionWidthList[i];
                }
            }
            /// <summary>
            /// Splits workWidth equally over the first numberOfSections slots; for example, 4.5
            /// over 3 sections gives 1.5 each. With 0 sections the loop does not run, so nothing
            /// changes and no division happens.
            /// </summary>
            public void UpdateSectionWidth(int numberOfSections, float workWidth)
            {
                for (int i = 0; i < numberOfSections; i++)
                {
                    SectionWidthList[i] = workWidth / numberOfSections;
                }
                NotifyDataSetChanged();
            }
            /// <summary>
            /// Sums the used slots in metric units; callers convert the result for display.
            /// </summary>
            public float SumValue()
            {
                float total = 0;
                for (int i = 0; i < NumberOfSections.NumberOfSections; i++)
                {
                    total += SectionWidthList[i];
                }
                return total;
            }

            /// <summary>
            /// Row views for one section: its number label and its width editor.
            /// </summary>
            public class ImplementSectionWidthViewHolder : RecyclerViewHolder
            {
                public TextView SectionNumber { get; private set; }
                public NumericalEditText SectionWidth { get; private set; }
                public View SectionWidthPicker { get; private set; }

                public ImplementSectionWidthViewHolder(View item) : base(item)
                {
                    SectionNumber = item.FindViewById<TextView>(Resource.Id.setting_section_number_icon_text);
                    SectionWidth  = item.FindViewById<NumericalEditText>(Resource.Id.setting_section_width_edit_text);
                }
            }
        }
        /// <summary>
        /// Carries the key of a tapped settings menu row.
        /// </summary>
        private class MenuEventArgs : EventArgs
        {
            public string Key { get; private set; }

            public MenuEventArgs(string key)
            {
                Key = key;
            }
        }

        /// <summary>
        /// One row of the settings menu. A header shows only its text; an item shows text, icon and
        /// an optional checkbox. Each row belongs to a configuration type.
        /// </summary>
        private class MenuData
        {
            public ConfigurationTypeEnum ConfigurationType { get; private set; }
            public string Key { get; private set; }
            public string Text { get; set; }
            public int ImageResourceId { get; set; }
            public bool IsHeader { get; private set; }
            public bool ShowCheckbox { get; set; }

            public MenuData(ConfigurationTypeEnum type, string key, string text, int imageResourceId, bool isHeader, bool showCheckbox)
            {
                ConfigurationType = type;
                Key = key;
                Text = text;
                ImageResourceId = imageResourceId;
                IsHeader = isHeader;
                ShowCheckbox = showCheckbox;
            }
        }

        private partial class MenuRecyclerViewAdapter : RecyclerView.Adapter
        {
            private AgriBusNaviApplication NaviApplication { get; set; }
            private AgriBusNaviService NaviService { get; set; }
            private BluetoothAdapter BluetoothAdapter { get; set; }
            private RelativeLayout RootRelativeLayout { get; set; }
            private List<MenuData> MenuDataList { get; set; }
            public ConfigurationTypeEnum CurrentConfigurationType { get; set; }

            public string SelectedKey { get; set; }

            public event EventHandler<MenuEventArgs> Click;


            /// <summary>
            /// Chooses how to obtain the Bluetooth adapter by platform level. Below API 31 it uses
            /// the static default adapter; from API 31 on it uses the BluetoothManager system
            /// service.
            /// </summary>
            public MenuRecyclerViewAdapter(NaviFormActivity NaviFormActivity, AgriBusNaviService NaviService, RelativeLayout RootRelativeLayout, List<MenuData> menuDataList)
            {
                NaviApplication = (AgriBusNaviApplication)NaviFormActivity.Application;
                this.NaviService = NaviService;
                this.RootRelativeLayout = RootRelativeLayout;
                this.MenuDataList = menuDataList;

                if ((int)Build.VERSION.SdkInt < 31)
                {
                    BluetoothAdapter = BluetoothAdapter.DefaultAdapter;
                }
                else
                {
                    BluetoothManager bluetoothManager = (BluetoothManager)NaviApplication.GetSystemService(Context.BluetoothService);
                    BluetoothAdapter = bluetoothManager.Adapter;
                }
            }
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                return new MenuRecyclerViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.setting_menu_layout, parent, false));
            }
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                // A null Key marks a fresh holder; the click handler is attached only then and
                // reads vh.Key when tapped.
                MenuRecyclerViewHolder vh = holder as MenuRecyclerViewHolder;
                bool bind = false;
                if (vh.Key == null)
                {
                    bind = true;
                }
                MenuData menu = GetMenuFrom(position);
                vh.Key = menu.Key;
                vh.IsHeader = menu.IsHeader;
                // Header rows hide the item part and the checkbox. The header is always shown in
                // landscape; in portrait it is shown only when screen height is at least 1024 dp.
                if (menu.IsHeader)
                {
                    vh.ItemRelativeLayout.Visibility = ViewStates.Gone;
                    vh.HeaderTextView.Text = menu.Text;
                    vh.Checkbox.Visibility = ViewStates.Gone;
                    vh.CheckboxBlank.Visibility = ViewStates.Gone;

                    if (NaviApplication.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
                    {
                        vh.HeaderRelativeLayout.Visibility = ViewStates.Visible;
                    }
                    else if (NaviApplication.Resources.Configuration.ScreenHeightDp < 1024)
                    {
                        vh.HeaderRelativeLayout.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        vh.HeaderRelativeLayout.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    vh.HeaderRelativeLayout.Visibility = ViewStates.Gone;
                    vh.ItemRelativeLayout.Visibility = ViewStates.Visible;
                    vh.ItemTextView.Text = menu.Text;
                    vh.ItemImageView.SetImageResource(menu.ImageResourceId);
                    if (menu.ShowCheckbox)
                    {
                        vh.Checkbox.Visibility = ViewStates.Visible;
                        vh.CheckboxBlank.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        vh.Checkbox.Visibility = ViewStates.Gone;
                        vh.CheckboxBlank.Visibility = ViewStates.Gone;
                    }
                    // On screens narrower than 960 dp (pixel width divided by density), languages
                    // other than Japanese and English get the 16sp dimension text size and the
                    // non-bold menu colour. The dimension is returned in pixels, so it is divided
                    // by density: 32 px at density 2.0 gives 16.
                    if (NaviApplication.NaviFormActivity.Resources.DisplayMetrics.WidthPixels / NaviApplication.NaviFormActivity.Resources.DisplayMetrics.Density < 960.0)
                    {
                        bool isJP = NaviApplication.IsJapanese;
                        bool isEN = NaviApplication.IsEnglish;
                        if (!isJP && !isEN)
                        {
                            NaviApplication.NaviFormActivity.Resources.GetDimension(Resource.Dimension.TextSize16sp);
                            vh.ItemTextView.SetTextSize(ComplexUnitType.Sp, NaviApplication.NaviFormActivity.Resources.GetDimension(Resource.Dimension.TextSize16sp) / NaviApplication.NaviFormActivity.Resources.DisplayMetrics.Density);
                            vh.ItemTextView.SetTextColor(new Color(ContextCompat.GetColor(NaviApplication.NaviFormActivity.ApplicationContext, Resource.Color.DialogMenuTextColorNonBold)));
                        }
                    }
                }
                // Non-selected rows make the highlight Invisible rather than Gone, so every row
                // keeps the same layout size.
                if (vh.Key == SelectedKey)
                {
                    vh.ItemBackGround.Visibility = ViewStates.Visible;
                }
                else
                {
                    vh.ItemBackGround.Visibility = ViewStates.Invisible;
                }

                SetVisibility(menu, vh);
                SetCheckbox(menu, vh);

                if (bind)
                {
                    // Tapping raises Click with the row key; the selection highlight is not
                    // changed here.
                    vh.View.Click += (sender, e) =>
                    {
                        Click.Invoke(this, new MenuEventArgs(vh.Key));
                    };
                }
            }
        }
    }
}
