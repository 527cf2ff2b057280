/*
 * Defines the view holder and binding helpers for the settings-screen RecyclerView adapter, with
 * every decision driven by the shared MenuDataList and the current values in
 * NaviService.NaviSettings. ItemCount and GetMenuFrom read MenuDataList to size the list and fetch
 * one entry. SetVisibility uses the entry's ConfigurationType, the selected GNSS source and the
 * auto-drive flag to choose whether the header or item layout shows and whether its title is gray
 * or white. SetCheckbox switches on the holder's Key, so Key must be assigned before it runs, and
 * shows the check mark only when the matching setting holds a configured value.
 */
using Android.App;
using Android.Bluetooth;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using Java.Util;
using Android.Content;
using Aid.AgriBusConnect;
using AndroidX.RecyclerView.Widget;
using Newtonsoft.Json;
using Android.Content.Res;
using Aid.Geometry;
using Microsoft.AppCenter.Crashes;

namespace Aid.AgriBusNavi
{
	public partial class Setting : Setting.INumberOfSections, Setting.ISectionWidthChangedListener
	{
		/// <summary>
		/// 設定画面で使用される、リサイクラービューのアダプタ
		/// </summary>
		private partial class MenuRecyclerViewAdapter : RecyclerView.Adapter
		{
			/// <summary>
			/// リサイクラービューの項目クラスのコンテナ
			/// </summary>
			private class MenuRecyclerViewHolder : RecyclerView.ViewHolder
			{
				/// <summary>
				/// 各項目毎に設定されたキー
				/// </summary>
				public string Key { get; set; }

				/// <summary>
				/// ヘッダーであるかどうか
				/// </summary>
				public bool IsHeader { get; set; }

				/// <summary>
				/// ビュー
				/// </summary>
				public View View { get; private set; }

				/// <summary>
				/// ヘッダー用リラティブレイアウト
				/// </summary>
				public RelativeLayout HeaderRelativeLayout { get; private set; }

				/// <summary>
				/// ヘッダー用本文
				/// </summary>
				public TextView HeaderTextView { get; private set; }

				/// <summary>
				/// アイテム用リラティブレイアウト
				/// </summary>
				public RelativeLayout ItemRelativeLayout { get; private set; }

				/// <summary>
				/// アイテム用本文
				/// </summary>
				public TextView ItemTextView { get; private set; }

				/// <summary>
				/// アイテム用イメージビュー
				/// </summary>
				public ImageView ItemImageView { get; private set; }

				/// <summary>
				/// ビュー全体の背景
				/// </summary>
				public View ItemBackGround { get; private set; }

				/// <summary>
				/// チェックボックス(設定済みの時)
				/// </summary>
				public ImageView Checkbox { get; private set; }

				/// <summary>
				/// チェックボックス(未設定の時)
				/// </summary>
				public ImageView CheckboxBlank { get; private set; }

				/// <summary>
				/// コンストラクタ
				/// </summary>
				/// <param name="view">ビュー</param>
				public MenuRecyclerViewHolder(View view) : base(view)
				{
					// Every sub-view is looked up once here, so binding a recycled holder needs no
					// further searches; header and item parts live in the same inflated view, and
					// an id missing from that view gives null.
					View = view;
					HeaderRelativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.configuration_system_header_relative_layout);
					HeaderTextView = view.FindViewById<TextView>(Resource.Id.configuration_system_header_title_text_view);
					ItemRelativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.configuration_system_item_relative_layout);
					ItemTextView = view.FindViewById<TextView>(Resource.Id.configuration_system_item_title_text_view);
					ItemImageView = view.FindViewById<ImageView>(Resource.Id.configuration_system_item_image_view);
					ItemBackGround = view.FindViewById(Resource.Id.configuration_system_item_background);
					Checkbox = view.FindViewById<ImageView>(Resource.Id.configuration_system_item_checkbox);
					CheckboxBlank = view.FindViewById<ImageView>(Resource.Id.configuration_system_item_checkbox_blank);
				}
			}

			/// <summary>
			/// 項目数
			/// </summary>
			public override int ItemCount
			{
				// The count starts at 0, so a null MenuDataList or a caught NullReferenceException
				// both yield an empty list rather than an exception; the caught error is still
				// reported through App Center.
				get
				{
					int itemCount = 0;
					try
					{
						// 項目クラス一覧が存在するかどうかの確認
						if (MenuDataList != null)
						{
							// それぞれの数を取得
							itemCount = MenuDataList.Count;
						}
						else
						{
							itemCount = 0;
						}
					}
					catch (NullReferenceException e)
					{
						// 共通処理 アプリケーションセンターに通知
						Crashes.TrackError(e);
					}

					return itemCount;
				}
			}

			/// <summary>
			/// Returns the entry at position, or null when MenuDataList is null or position is at
			/// or past its Count; for a list of 5 entries, position 4 returns the last entry and
			/// position 5 returns null.
			/// </summary>
			private MenuData GetMenuFrom(int position)
			{
				MenuData menuData = null;
				if (MenuDataList != null && position < MenuDataList.Count)
				{
					menuData = MenuDataList[position];
				}

				return menuData;
			}
			/// <summary>
			///　各項目の表示を調整する
			/// </summary>
			private void SetVisibility(MenuData data, MenuRecyclerViewHolder holder)
			{
				// Header entries act on the header layout and all others on the item layout; only
				// the chosen layout is touched, and the other keeps whatever state the recycled
				// holder last gave it.
				RelativeLayout relativeLayout;
				if (data.IsHeader == true)
				{
					relativeLayout = holder.HeaderRelativeLayout;
				}
				else
				{
					relativeLayout = holder.ItemRelativeLayout;
				}

				// 表示対象外の時は非表示にする
				if (data.ConfigurationType != CurrentConfigurationType)
				{
					// Returning here leaves the text color as it was, since hiding the row makes
					// the color irrelevant.
					relativeLayout.Visibility = ViewStates.Gone;
					return;
				}

				// The title is looked up with the item title id inside whichever layout was chosen
				// above.
				TextView textView = relativeLayout.FindViewById<TextView>(Resource.Id.configuration_system_item_title_text_view);
				// Each GNSS source has its own list of keys whose title turns gray, and every
				// other key turns white; only the text color is set in this chain. A source not
				// matched by any branch leaves the color unchanged, and unlisted keys such as
				// KeyMenuGnssSource turn white under every matched source.
				if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.NoUse)
				{
					//設定不要な場合はグレー文字にして操作できなくする
					if (data.Key == KeyMenuConnectBluetoothGnss
						|| data.Key == KeyMenuUsbSerial
						|| data.Key == KeyMenuTcpPort
						|| data.Key == KeyMenuAgriBusMounting
						|| data.Key == KeyMenuAgriBusGyroCalibration
						|| data.Key == KeyMenuAutoSteer
						|| data.Key == KeyMenuImplementNmeaOutput
						)
					{
						textView.SetTextColor(Color.Gray);
					}
					else
					{
						textView.SetTextColor(Color.White);
					}
				}
				else if ((NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G)
						|| (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2Internal)
						|| (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMiniRtk))
				{
					//設定不要な場合はグレー文字にして操作できなくする
					if (data.Key == KeyMenuUsbSerial
						|| data.Key == KeyMenuTcpPort
						|| data.Key == KeyMenuInterpolate)
					{
						textView.SetTextColor(Color.Gray);
					}
					else
					{
						textView.SetTextColor(Color.White);
					}

					// 搭載機は機能を分離
					if (data.Key == KeyMenuImplementNmeaOutput)
					{
						// This check runs after the list above and overrides it for the NMEA
						// output row: with source G2Internal the title ends white, while with G or
						// GMiniRtk it ends gray.
						if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.G2Internal)
						{
							textView.SetTextColor(Color.Gray);
						}
						else
						{
							textView.SetTextColor(Color.White);
						}
					}
				}
				else if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMini)
				{
					//設定不要な場合はグレー文字にして操作できなくする
					if (data.Key == KeyMenuUsbSerial
						|| data.Key == KeyMenuTcpPort
						|| data.Key == KeyMenuInterpolate
						|| data.Key == KeyMenuAutoSteer
						|| data.Key == KeyMenuImplementNmeaOutput
						)
					{
						textView.SetTextColor(Color.Gray);
					}
					else
					{
						textView.SetTextColor(Color.White);
					}
				}
				else if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Bluetooth)
				{
					//設定不要な場合はグレー文字にして操作できなくする
					if (data.Key == KeyMenuUsbSerial
						|| data.Key == KeyMenuTcpPort
						|| data.Key == KeyMenuAgriBusMounting
						|| data.Key == KeyMenuAgriBusGyroCalibration
						|| data.Key == KeyMenuAutoSteer
						|| data.Key == KeyMenuImplementNmeaOutput)
					{
						textView.SetTextColor(Color.Gray);
					}
					else
					{
						textView.SetTextColor(Color.White);
					}
				}
				else if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.UsbSerial)
				{
					//設定不要な場合はグレー文字にして操作できなくする
					if (data.Key == KeyMenuConnectBluetoothGnss
						   || data.Key == KeyMenuTcpPort
						   || data.Key == KeyMenuAgriBusMounting
						   || data.Key == KeyMenuAgriBusGyroCalibration
						   || data.Key == KeyMenuAutoSteer
						   || data.Key == KeyMenuImplementNmeaOutput
						)
					{
						textView.SetTextColor(Color.Gray);
					}
					else
					{
						textView.SetTextColor(Color.White);
					}
				}
				else if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.TcpSocket)
				{
					//設定不要な場合はグレー文字にして操作できなくする
					if (data.Key == KeyMenuConnectBluetoothGnss
						|| data.Key == KeyMenuUsbSerial
						|| data.Key == KeyMenuAgriBusMounting
						|| data.Key == KeyMenuAgriBusGyroCalibration
						|| data.Key == KeyMenuAutoSteer
						|| data.Key == KeyMenuImplementNmeaOutput)
					{
						textView.SetTextColor(Color.Gray);
					}
					else
					{
						textView.SetTextColor(Color.White);
					}
				}
				else if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.RemoteMonitor)
				{
					//設定不要な場合はグレー文字にして操作できなくする
					if (data.Key == KeyMenuUsbSerial
						|| data.Key == KeyMenuTcpPort
						|| data.Key == KeyMenuInterpolate
						|| data.Key == KeyMenuAgriBusMounting
						|| data.Key == KeyMenuSmooting
						|| data.Key == KeyMenuAgriBusGyroCalibration
						|| data.Key == KeyMenuAntennaPosition
						|| data.Key == KeyMenuAutoSteer
						|| data.Key == KeyMenuWorkWidthGuidaneInterval
						|| data.Key == KeyMenuHeadsetHookButtonUsage
						|| data.Key == KeyMenuWorkTrack
						|| data.Key == KeyMenuVehicleSymbol
						|| data.Key == KeyMenuImplementNmeaOutput
						)
					{
						textView.SetTextColor(Color.Gray);
					}
					else
					{
						textView.SetTextColor(Color.White);
					}
				}

				// 自動運転有効の時だけ自動運転の設定項目を表示
				if (data.Key == KeyMenuAutoDrive)
				{
					// This runs after the source chain, so for the auto-drive row it overrides the
					// color set there and also controls visibility. With auto-drive off the row is
					// hidden whatever the GNSS source.
					if (NaviService.NaviSettings.BasicSettings.AutoDriveEnabled == true)
					{
						relativeLayout.Visibility = ViewStates.Visible;
						textView.SetTextColor(Color.White);
					}
					else
					{
						relativeLayout.Visibility = ViewStates.Gone;
						textView.SetTextColor(Color.Gray);
					}
				}
			}

			/// <summary>
			/// 各項目のチェックボックスの表示を調整する
			/// </summary>
			private void SetCheckbox(MenuData data, MenuRecyclerViewHolder holder)
			{
				// The switch reads holder.Key rather than data.Key. A key with no case falls to
				// default and leaves the check mark as the recycled holder last had it.
				switch (holder.Key)
				{
					// GNSSの接続方法
					case KeyMenuGnssSource:
						holder.Checkbox.Visibility = ViewStates.Visible;
						break;
					// Bluetooth設定タップ
					case KeyMenuConnectBluetoothGnss:

						// Bluetoothのアドレスが設定されているか
						if (string.IsNullOrEmpty(NaviService.NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress) == false)
						{
							// Bluetoothで使われる各デバイスの基底クラス
							Android.Bluetooth.BluetoothDevice bluetoothDevice = this.BluetoothAdapter.GetRemoteDevice(NaviService.NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress);
							// Once a device object is returned, the check mark is first made
							// visible, and for the four receiver sources below it is then replaced
							// by a device-name prefix test. For example, with source GMini the
							// mark stays only if IsGMini accepts the device name.
							if (bluetoothDevice != null)
							{
								holder.Checkbox.Visibility = ViewStates.Visible;

								// 選択済み外部アンテナがBluetoothで、GPlus受信機のときだけチェックマークを付ける
								if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G)
								{
									holder.Checkbox.Visibility = Bluetooth.BluetoothPrefix.IsGPlus(bluetoothDevice.Name) ? ViewStates.Visible : ViewStates.Gone;
									return;
								}
								// 選択済み外部アンテナがBluetoothで、G2受信機のときだけチェックマークを付ける
								else if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2Internal)
								{
									holder.Checkbox.Visibility = Bluetooth.BluetoothPrefix.IsG2Series(bluetoothDevice.Name) ? ViewStates.Visible : ViewStates.Gone;
									return;
								}
								// 選択済み外部アンテナがBluetoothで、Gmini受信機のときだけチェックマークを付ける
								else if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMini)
								{
									holder.Checkbox.Visibility = Bluetooth.BluetoothPrefix.IsGMini(bluetoothDevice.Name) ? ViewStates.Visible : ViewStates.Gone;
									return;
								}
								else if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMiniRtk)
								{
									holder.Checkbox.Visibility = Bluetooth.BluetoothPrefix.IsGMiniRSeries(bluetoothDevice.Name) ? ViewStates.Visible : ViewStates.Gone;
									return;
								}
							}
							else
							{
								// スマホとデバイス、または二つのデバイス間に低レベルのBluetooth リンクが
								// 存在しない場合には「null」が返される。
								holder.Checkbox.Visibility = ViewStates.Gone;
								return;
							}
						}
						else
						{
							holder.Checkbox.Visibility = ViewStates.Gone;
							return;
						}
						// Reached only when a device was found and the source matches none of the
						// four receiver branches, such as the Bluetooth source, so the check mark
						// stays visible.
						break;
					// USBシリアルの選択
					case KeyMenuUsbSerial:
						// A baud rate of 0 counts as unset, so any nonzero rate shows the mark.
						if (NaviService.NaviSettings.CurrentGnssSetting.UsbSerialBaudrate != 0)
						{
							holder.Checkbox.Visibility = ViewStates.Visible;
							return;
						}
						else
						{
							holder.Checkbox.Visibility = ViewStates.Gone;
							return;
						}
					// TCP通信の選択
					case KeyMenuTcpPort:
						// Both parts are needed: a host "gnss.local" with port 0 hides the mark,
						// and so does port 2101 with an empty host.
						if (string.IsNullOrEmpty(NaviService.NaviSettings.CurrentGnssSetting.TcpHost) == false && NaviService.NaviSettings.CurrentGnssSetting.TcpPortNum != 0)
						{
							holder.Checkbox.Visibility = ViewStates.Visible;
							return;
						}
						else
						{
							holder.Checkbox.Visibility = ViewStates.Gone;
							return;
						}
					// 補正受信機
					case KeyMenuGnssCorrection:
						// Any correction data source other than NoUse counts as configured.
						if (NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource != GnssCorrectionDataSourceEnum.NoUse)
						{
							holder.Checkbox.Visibility = ViewStates.Visible;
							return;
						}
						else
						{
							holder.Checkbox.Visibility = ViewStates.Gone;
							return;
						}
					// 内挿補正
					case KeyMenuInterpolate:
						if (NaviService.NaviSettings.CurrentImuSetting.PositionInterpolate == true)
						{
							holder.Checkbox.Visibility = ViewStates.Visible;
							return;
						}
						else
						{
							holder.Checkbox.Visibility = ViewStates.Gone;
							return;
						}
					// 搭載姿勢
					case KeyMenuAgriBusMounting:
						Attitude attitude = NaviService.NaviSettings.CurrentImuSetting.MountingAttitude;
						// Both X and Y must be nonzero, so an attitude with X 1.5 and Y 0 hides
						// the mark.
						if (attitude.X != 0 && attitude.Y != 0)
						{
							holder.Checkbox.Visibility = ViewStates.Visible;
							return;
						}
						else
						{
							holder.Checkbox.Visibility = ViewStates.Gone;
							return;
						}

					// 平滑化
					case KeyMenuSmooting:
						double ratio;
						ratio = NaviService.NaviSettings.CurrentGnssSetting.SingleAntennaHeadingLowPassFilterRatio;
						// Each checked ratio must lie within 0 to 100 inclusive. The first one
						// outside that range hides the mark and stops the checks, so a heading
						// ratio of 120 hides it before the IMU ratios are read.
						if (!(0 <= ratio && ratio <= 100))
						{
							holder.Checkbox.Visibility = ViewStates.Gone;
							return;
						}

						ratio = NaviService.NaviSettings.CurrentImuSetting.AccelLowPassFilterRatio;
						if (!(0 <= ratio && ratio <= 100))
						{
							holder.Checkbox.Visibility = ViewStates.Gone;
							return;
						}

						ratio = NaviService.NaviSettings.CurrentImuSetting.AccelCompressionFilterRatio;

						ratio = NaviService.NaviSettings.CurrentImuSetting.GyroLowPassFilterRatio;
						if (!(0 <= ratio && ratio <= 100))
						{
							holder.Checkbox.Visibility = ViewStates.Gone;
							return;
						}

						//上記すべてOKの時だけ
						holder.Checkbox.Visibility = ViewStates.Visible;
						return;
					// ジャイロバイアス
					case KeyMenuAgriBusGyroCalibration:
						Attitude gyroDrift = NaviService.NaviSettings.CurrentImuSetting.GyroDrift;
						// All three axes of the gyro drift must be nonzero, so a drift of (0.01,
						// 0.02, 0) hides the mark.
						if (gyroDrift.X != 0 && gyroDrift.Y != 0 && gyroDrift.Z != 0)
						{
							holder.Checkbox.Visibility = ViewStates.Visible;
							return;
						}
						else
						{
							holder.Checkbox.Visibility = ViewStates.Gone;
							return;
						}
					// アンテナ位置
					case KeyMenuAntennaPosition:
						Vector3 position = NaviService.NaviSettings.CurrentVehicleSetting.GnssAntennaPosition;
						// Unlike the attitude checks, any single nonzero component counts, so an
						// antenna at (0, 0, 1.2) shows the mark and only (0, 0, 0) hides it.
						if (position.X != 0 || position.Y != 0 || position.Z != 0)
						{
							holder.Checkbox.Visibility = ViewStates.Visible;
							return;
						}
						else
						{
							holder.Checkbox.Visibility = ViewStates.Gone;
							return;
						}
					// 車体ヒッチ基準位置
					case KeyMenuRearHitchRefPosition:
						Vector3 hitch = NaviService.NaviSettings.CurrentVehicleSetting.RearHitchRefPosition;
						// Uses the same any-nonzero-component rule as the antenna position.
						if (hitch.X != 0 || hitch.Y != 0 || hitch.Z != 0)
						{
							holder.Checkbox.Visibility = ViewStates.Visible;
							return;
						}
						else
						{
							holder.Checkbox.Visibility = ViewStates.Gone;
							return;
						}
					// 作業幅とガイダンス間隔
					case KeyMenuWorkWidthGuidaneInterval:
						double guidanceInterval = NaviService.NaviSettings.CurrentImplementSetting.GuidanceInterval;
						// Guidance interval and work width must each lie within 0 to 500
						// inclusive. An interval of 600 hides the mark before the width is even
						// read, and 0 passes the check.
						if (!(0 <= guidanceInterval && guidanceInterval <= 500))
						{
							holder.Checkbox.Visibility = ViewStates.Gone;
							return;
						}
						double workWidth = NaviService.NaviSettings.CurrentImplementSetting.WorkWidth;
						if (!(0 <= workWidth && workWidth <= 500))
						{
							holder.Checkbox.Visibility = ViewStates.Gone;
							return;
						}

						//上記すべてOKの時だけ
						holder.Checkbox.Visibility = ViewStates.Visible;
						return;

					// 搭載機アンテナ中心位置
					case KeyMenuImplementCenterPosition:
						Vector3 center = NaviService.NaviSettings.CurrentImplementSetting.ImplementCenterPosition;
						// Uses the same any-nonzero-component rule as the other position entries.
						if (center.X != 0 || center.Y != 0 || center.Z != 0)
						{
							holder.Checkbox.Visibility = ViewStates.Visible;
							return;
						}
						else
						{
							holder.Checkbox.Visibility = ViewStates.Gone;
							return;
						}
					// 搭載機NMEA出力
					case KeyMenuImplementNmeaOutput:
						PlanEnum accountType = NaviService.AccountManager.MyPlan;
						// The mark needs both a Pro or Enterprise plan and NmeaOutputEnabled set
						// to true; any other plan hides it even when output is enabled.
						if (accountType == PlanEnum.Pro || accountType == PlanEnum.Enterprise)
						{
							if (NaviService.NaviSettings.CurrentImplementSetting.NmeaOutputEnabled == true)
							{
								holder.Checkbox.Visibility = ViewStates.Visible;
								return;
							}
							else
							{
								holder.Checkbox.Visibility = ViewStates.Gone;
								return;
							}
						}
						else
						{
							holder.Checkbox.Visibility = ViewStates.Gone;
							return;
						}
					// Keys without a check mark rule end here and leave the check mark untouched.
					default:
						break;
				}
			}
		}
	}
}
