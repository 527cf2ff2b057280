/*
 * Runs a calibration drive as a state machine that the caller steps by calling
 * Update(elapsedTime). After Start, it waits for a standstill and drives about TripLength metres
 * out. It then stops and averages IMU readings until MeasuringTimer fires, waits for a turn that
 * leaves the heading offset between 175° and 185°, and measures again. Finally it drives
 * TripLength back and stops. At the standstill phases (start point, after the outward trip, after
 * the turn and after the return), the run advances only when ContinueAvailable is true and
 * Continue has cleared Paused. The results go into the vehicle and IMU settings documents and the
 * auto-steer settings: mounting faces and attitude, gyro drift, antenna X position, multi-antenna
 * heading offset and steer-to-gyro ratio. When IsDemo is set, DemoTimer firings replace the sensor
 * checks and every settings write after Start is skipped.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;

using Aid.AgriBusConnect;
using Aid.AgriBusCore;
using Aid.AgriBusNavi.Guidance;
using Aid.Geometry;
using Aid.GeoInfo;
using Aid.Navigation;
using Aid.Utility;

namespace Aid.AgriBusNavi
{
	public class VehicleSettingsAssistant
	{
		#region 定数

		/// <summary>
		/// 計測時間 ms
		/// </summary>
		private const int MeasureingTime = 3000;

		/// <summary>
		/// Demo用時間 ms
		/// </summary>
		private const int DemoTimeInterval = 3000;

		/// <summary>
		/// 停止時速度しきい値 m/s
		/// </summary>
		private const double StoppingVelocityThreshold = 0.1;

		/// <summary>
		/// 移動中速度しきい値 m/s
		/// </summary>
		private const double MovingVelocityThreshold = 0.2;

		/// <summary>
		/// 進行中ヘディングオフセットしきい値 deg
		/// </summary>
		private const double HeadingOffsetThreshold = 5;

		/// <summary>
		/// 往復走行距離 m
		/// </summary>
		private const double TripLength = 10;

		/// <summary>
		/// 基準ホイールベース m
		/// </summary>
		private const double ReferenceWheelBase = 1;

		/// <summary>
		/// 旋回率計算用ジャイロ値平均値フィルタ：ローパス比率
		/// </summary>
		private const double SteeeAverageGyroFilterLowPassRatio = 0.5d;

		#endregion

		#region ステータス

		/// <summary>
		/// Update has no case for WaitStart, so an idle or finished assistant ignores Update until
		/// Start sets Started. MakeUTurn is entered from FirstMeasurementWait, not from
		/// StopOutwardTrip.
		/// </summary>
		public enum VehicleSettingsStatusEnum
		{
			/// <summary>
			/// スタート待ち
			/// </summary>
			WaitStart,

			/// <summary>
			/// スタートした
			/// </summary>
			Started,

			/// <summary>
			/// スタート位置待ち
			/// </summary>
			WaitSetStartPoint,

			/// <summary>
			/// 往路走行中
			/// </summary>
			OutwardTrip,

			/// <summary>
			/// 往路走行停止
			/// </summary>
			StopOutwardTrip,

			/// <summary>
			/// 第一計測中
			/// </summary>
			FirstMeasurementWait,

			/// <summary>
			/// 転舵終了。
			/// 任意の技術（自動転舵、手動転舵）を使って転舵
			/// </summary>
			MakeUTurn,

			/// <summary>
			/// 第二計測中
			/// </summary>
			SecondMeasurementWait,

			/// <summary>
			/// 往路に戻る走行
			/// </summary>
			BackwardTrip,

			/// <summary>
			/// 往路に戻る路停止
			/// </summary>
			StopBackwardTrip,

			/// <summary>
			/// キャリブレーション終了
			/// </summary>
			Finished
		}

		/// <summary>
		/// Demo mode advances CurrentMessage by adding 1 on each DemoTimer firing and stops the
		/// trip once it equals ErrorNotGoingSlalom. Declaration order is therefore the demo
		/// sequence, and ErrorNotGoingSlalom must stay last.
		/// </summary>
		public enum VehicleSettingsMessageEnum
		{
			NoMessage,
			/// <summary>
			/// 建機未停止
			/// </summary>
			ErrorNotStopped,
			/// <summary>
			/// 約10mを直進で進んでいない
			/// </summary>
			ErrorNotGoingStraight,
			/// <summary>
			/// 180±5°定回頭できていない
			/// </summary>
			ErrorNotTurnedHeadingCorrectly,
			/// <summary>
			/// 終了時の位置が開始時とずれている
			/// </summary>
			ErrorNotTurnedPositionCorrectly,
			/// <summary>
			/// 中央で計測していない
			/// </summary>
			ErrorNotGoingSlalom,
		}

		#endregion

		#region イベント

		/// <summary>
		/// Raised only from ChangeStatus. Start, Cancel and OnFinished assign CurrentStatus
		/// directly and do not raise it.
		/// </summary>
		public event EventHandler<EventArgs> StatusChanged;
		/// <summary>
		/// Raised by UpdateContinueAvailable only when the value actually changes, so the repeated
		/// readiness checks made on every Update do not flood handlers.
		/// </summary>
		public event EventHandler<EventArgs> ContinueAvailableUpdated;
		/// <summary>
		/// Raised in demo mode each time CurrentMessage is advanced during the outward or return
		/// trip.
		/// </summary>
		public event EventHandler<EventArgs> MessageRaised;
		/// <summary>
		/// Raised at the very start of Cancel, so handlers still see the status that was active
		/// when the run was abandoned.
		/// </summary>
		public event EventHandler<EventArgs> Cancelled;
		public event EventHandler<EventArgs> Finished;

		#endregion

		#region プロパティ

		/// <summary>
		/// ステータス情報
		/// </summary>
		public VehicleSettingsStatusEnum CurrentStatus { get; private set; }

		/// <summary>
		/// Changed only by the demo branches; outside demo mode it stays at its default, NoMessage.
		/// </summary>
		public VehicleSettingsMessageEnum CurrentMessage { get; private set; }

		/// <summary>
		/// 一時停止要求中
		/// </summary>
		public bool Paused { get; private set; }

		/// <summary>
		/// Set true when the current waiting phase's check passes: a standstill, a turn plus a
		/// standstill, or a DemoTimer firing. It is cleared whenever a phase requests a stop, and
		/// Continue has no effect while it is false.
		/// </summary>
		public bool ContinueAvailable { get; private set; } = false;

		#endregion

		#region プロパティ（非公開）

		/// <summary>
		/// 自動運転サービス
		/// </summary>
		private AgriBusNaviService NaviService { get; set; }

		/// <summary>
		/// AgriBusデバイス
		/// </summary>
		private AgriBusDevice AgriBusDevice { get { return this.NaviService.AgriBusDevice; } }

		/// <summary>
		/// ガイダンスコントローラー
		/// </summary>
		private Guidance.GuidanceController GuidanceController { get { return this.NaviService.GuidanceController; } }

		/// <summary>
		/// 建機設定リスト要素
		/// </summary>
		private NaviVehicleSettingsDocument VehicleSettingsItem { get; set; }

		/// <summary>
		/// Receives mounting face, device face, mounting attitude and gyro drift during the run.
		/// Start stores it without a null check, so it must be non-null before the first non-demo
		/// Update.
		/// </summary>
		private NaviImuSettingsDocument ImuSettingsItem { get; set; }

		/// <summary>
		/// デモか否か
		/// </summary>
		private bool IsDemo { get; set; } = true;

		/// <summary>
		/// デモを設定後Update呼び出し毎にカウントアップするタイマー制御
		/// </summary>
		private Aid.Utility.CountUpTimer DemoTimer { get; } = new CountUpTimer(DemoTimeInterval);

		/// <summary>
		/// 固定取り付け面
		/// </summary>
		private FixedMountingFaceEnum FixedMountingFace { get; set; }

		/// <summary>
		/// 計測タイマー
		/// </summary>
		private Aid.Utility.CountUpTimer MeasuringTimer { get; } = new CountUpTimer(MeasureingTime);

		/// <summary>
		/// ジャイロ値平均
		/// </summary>
		private Attitude GyroAverage { get; set; }

		/// <summary>
		/// 往路ロール・ピッチ角度平均
		/// </summary>
		private double RollAverageOutward { get; set; } = 0;
		private double PitchAverageOutward { get; set; } = 0;
		/// <summary>
		/// 復路ロール・ピッチ角度平均
		/// </summary>
		private double RollAverageBackward { get; set; } = 0;
		/// <summary>
		/// Seeded from the current readings when the turn is accepted, then smoothed during the
		/// second measurement. Half the sum of these and the outward values becomes the stored
		/// attitude.
		/// </summary>
		private double PitchAverageBackward { get; set; } = 0;

		/// <summary>
		/// 加速度積分値（m/s）
		/// </summary>
		private Vector3 AccelIntegral { get; set; }

		#region マルチアンテナオフセット

		/// <summary>
		/// マルチアンテナオフセット
		/// </summary>
		private double MultiAntennaOffset { get; set; }
		/// <summary>
		/// Number of multi-antenna heading samples accepted on the outward trip. While it is 0, the
		/// next sample replaces MultiAntennaOffset outright. It is reset to 0 when the outward trip
		/// starts.
		/// </summary>
		private int MultiAntennaOffsetCount { get; set; } = 0;

		#endregion

		#region アンテナ位置

		/// <summary>
		/// GNSSアンテナ位置（車体参照系）
		/// 往路走行開始時に設定で編集した値を代入して、転舵後に再度計算して書き戻す
		/// </summary>
		private Vector3 InitialGnssAntennaPosition { get; set; }

		#endregion

		#region ターン旋回率計算

		/// <summary>
		/// 復路走行の開始点となる緯度経度
		/// </summary>
		private UtmPoint BackwardTripStartingPoint { get; set; }
		/// <summary>
		/// 旋回率計算用計算回数
		/// </summary>
		private int SteerAverageCalcCount { get; set; }
		/// <summary>
		/// 旋回率計算用左ジャイロ値平均
		/// </summary>
		private double SteerAverageGyroLeft { get; set; }
		/// <summary>
		/// 旋回率計算用右ジャイロ値平均
		/// </summary>
		private double SteerAverageGyroRight { get; set; }
		/// <summary>
		/// 旋回率計算用ステア角計算初期値
		/// </summary>
		private double SteerAverageSteerLeft { get; set; }
		/// <summary>
		/// 旋回率計算用ステア角計算初期値
		/// </summary>
		private double SteerAverageSteerRight { get; set; }
		/// <summary>
		/// 旋回率計算用ジャイロ値平均値フィルタ
		/// </summary>
		private Aid.Utility.LowPassFilter SteeeAverageGyroFilter { get; } = new Aid.Utility.LowPassFilter();

		/// <summary>
		/// 旋回率
		/// </summary>
		private double SteerGyroRatio { get; set; }

		#endregion

		#region IMU次元変換

		/// <summary>
		/// IMU次元変換
		/// </summary>
		private ImuDimensionConverter ImuDimensionConverter { get; } = new ImuDimensionConverter();

		#endregion

		#endregion

		#region コンストラクタ

		/// <summary>
		/// Only the service is captured here; the documents arrive through Start. Until then
		/// CurrentStatus is WaitStart, its default value, so Update does nothing.
		/// </summary>
		public VehicleSettingsAssistant(AgriBusNaviService naviService)
		{
			if (naviService == null)
			{
				throw new ArgumentNullException();
			}
			this.NaviService = naviService;
		}

		#endregion

		#region メソッド

		/// <summary>
		/// 建機設定開始
		/// </summary>
		/// <param name="vehicleSettingsItem">建機設定対象要素</param>
		/// <param name="imuSettingsItem">IMU設定対象要素</param>
		public void Start(NaviVehicleSettingsDocument vehicleSettingsItem, NaviImuSettingsDocument imuSettingsItem)
		{
			// Later phases call setters on these same objects, so the calibration results land in
			// the documents the caller passed in.
			this.VehicleSettingsItem = vehicleSettingsItem;
			this.ImuSettingsItem = imuSettingsItem;

			// Saved so OnMakeUTurn can restore Y and Z while recalculating only X. A run cancelled
			// before that point leaves the position at zero.
			InitialGnssAntennaPosition = vehicleSettingsItem.GnssAntennaPosition;
			// 設定値は転舵後に再度ジャストで計算する。
			vehicleSettingsItem.SetGnssAntennaPosition(Vector3.Zero);

			// Assigned directly, so no StatusChanged fires here. The next Update runs OnStarted,
			// which moves to WaitSetStartPoint and raises the event.
			CurrentStatus = VehicleSettingsStatusEnum.Started;
		}

		/// <summary>
		/// 建機設定継続
		/// </summary>
		public void Continue()
		{
			// Calls made before the current phase's readiness check has passed are ignored and
			// leave Paused set.
			if (ContinueAvailable)
			{
				Paused = false;
			}
		}

		/// <summary>
		/// 建機設定キャンセル
		/// </summary>
		public void Cancel()
		{
			Cancelled?.Invoke(this, new EventArgs());
			// Returns to WaitStart without raising StatusChanged. Values already written to the
			// documents, such as the zeroed antenna position, are not rolled back.
			CurrentStatus = VehicleSettingsStatusEnum.WaitStart;
			Paused = false;
		}

		/// <summary>
		/// 状態を更新
		/// </summary>
		/// <param name="elapsedTime">経過時間[ms]</param>
		public void Update(int elapsedTime)
		{
			// Only one handler runs per call. A status that a handler sets is acted on at the next
			// Update, not within the same call.
			switch (CurrentStatus)
			{
				case VehicleSettingsStatusEnum.Started: // 設定開始
					OnStarted();
					break;
				case VehicleSettingsStatusEnum.WaitSetStartPoint: // 開始位置入力完了、往路開始位置待ち
					OnWaitArriveStartPoint();
					break;
				case VehicleSettingsStatusEnum.OutwardTrip: // 往路移動中
					// Only the outward-trip handler uses elapsedTime, to integrate acceleration
					// over time.
					OnOutwardTrip(elapsedTime);
					break;
				case VehicleSettingsStatusEnum.StopOutwardTrip: // 往路移動完了
					OnStopOutwardTrip();
					break;
				case VehicleSettingsStatusEnum.FirstMeasurementWait: // 第一判定中
					OnFirstMeasurementWait();
					break;
				case VehicleSettingsStatusEnum.MakeUTurn: // ターン
					OnMakeUTurn();
					break;
				case VehicleSettingsStatusEnum.SecondMeasurementWait: // 第二判定中
					OnSecondMeasurementWait();
					break;
				case VehicleSettingsStatusEnum.BackwardTrip: // 復路移動中
					OnBackwardTrip();
					break;
				case VehicleSettingsStatusEnum.StopBackwardTrip: // 復路移動完了
					OnStopBackwardTrip();
					break;
				case VehicleSettingsStatusEnum.Finished: // 設定完了
					OnFinished();
					break;
			}
		}

		/// <summary>
		/// 建機設定開始
		/// </summary>
		private void OnStarted()
		{
			// Pausing here means the operator must call Continue once the vehicle is at rest at
			// the start point.
			this.Paused = true;
			this.UpdateContinueAvailable(false);
			this.ChangeStatus(VehicleSettingsStatusEnum.WaitSetStartPoint);

			if (IsDemo)
			{
				// Restarts the demo wait so that its first firing marks the start point as ready.
				DemoTimer.Reset();
			}
		}

		/// <summary>
		/// 開始位置待ち
		/// </summary>
		private void OnWaitArriveStartPoint()
		{
			// Readiness is only ever set here, never withdrawn, so moving off again before
			// Continue does not block the transition.
			if (IsDemo)
			{
                if (DemoTimer.Fired)
                    this.UpdateContinueAvailable(true);
            }
			else
			{
                if (this.Stopped)
                    this.UpdateContinueAvailable(true);
            }
			// Once ready, the phase advances only after Continue clears Paused. Until then each
			// Update repeats the readiness check.
			if (this.ContinueAvailable)
			{
				if (this.Paused == false)
				{
					if (IsDemo)
					{
						this.CurrentMessage = VehicleSettingsMessageEnum.NoMessage;
						DemoTimer.Reset();
						this.ChangeStatus(VehicleSettingsStatusEnum.OutwardTrip);
					}
					else
					{
						// 取り付け角度推定開始
						this.UpdateDeviceMountingAttitude();
						// The face chosen from gravity is used immediately to compute an initial
						// mounting attitude. Both the face and the attitude are refined when the
						// outward trip reaches its length.
						this.MeasureAttitudeAsTempDevMountAttitude();

						// Zeroing the integral and the sample count makes the outward-trip
						// accumulation start at this standstill.
						this.AccelIntegral = Vector3.Zero;
						MultiAntennaOffsetCount = 0;

						// 開始位置セット
						if (this.NaviService.GuidanceController.AutoDriveModule.SetPointA())
						{
							this.NaviService.GuidanceController.AutoDriveModule.RefLine.ForDemo = true;

							this.ChangeStatus(VehicleSettingsStatusEnum.OutwardTrip);
						}
						else
						{
							// If point A cannot be set, the whole run is abandoned through Cancel
							// and returns to WaitStart.
							this.Cancel();
						}
					}
				}
			}
		}

		/// <summary>
		/// 往路走行中
		/// </summary>
		/// <param name="elapsedTime">経過時間[ms]</param>
		private void OnOutwardTrip(int elapsedTime)
		{
			if (IsDemo)
			{
				if (DemoTimer.Fired)
				{
					DemoTimer.Reset();
					// Starting from NoMessage, five firings step the message to
					// ErrorNotGoingSlalom, raising MessageRaised each time; the sixth firing
					// requests the stop instead.
					if (this.CurrentMessage != VehicleSettingsMessageEnum.ErrorNotGoingSlalom)
					{
						this.CurrentMessage = this.CurrentMessage + 1;
						this.MessageRaised?.Invoke(this, new EventArgs());
					}
					else
					{
						// 停止要求
						this.Paused = true;
						this.UpdateContinueAvailable(false);
						this.ChangeStatus(VehicleSettingsStatusEnum.StopOutwardTrip);
					}
				}
			}
			else
			{
				var AutoDriveModule = this.NaviService.GuidanceController.AutoDriveModule; // 自動運転モジュール
				var start = AutoDriveModule.RefLine.RefLineStart.Value; // 往路開始位置
				var position = AutoDriveModule.MobileStatus.Position; // 現在位置
				var distance = position - start; // 往路開始位置から現在位置のベクトル

				// On reaching TripLength from point A, the integrated acceleration refines the
				// mounting face, and the attitude is measured again with that face before the stop
				// request.
				if (TripLength <= distance.L) // 往路走行距離に到達した場合
				{
					// 往路走行停止
					this.FixDeviceMounting(); // 再度
					this.MeasureAttitudeAsTempDevMountAttitude(); // 計測
					// 停止要求
					this.Paused = true;
					this.UpdateContinueAvailable(false);
					this.ChangeStatus(VehicleSettingsStatusEnum.StopOutwardTrip);
				}
				else
				{
					// Accumulates acceleration multiplied by seconds: a reading of (0, 2, 0) over
					// an elapsedTime of 100 ms adds (0, 0.2, 0). FixDeviceMounting later reads
					// only X and Y.
					this.AccelIntegral += this.AgriBusDevice.ImuAccelRawConverted * (double)elapsedTime / 1000.0;

					var AgriBusDevice = this.NaviService.AgriBusDevice;
					var velocity = AutoDriveModule.MobileStatus.Velocity.L;

					// Heading samples are taken only while a multi-antenna heading exists and the
					// speed is 0.2 m/s or more, so slow or stationary readings do not enter the
					// offset.
					if (AgriBusDevice.MultiAntennaHeading.HasValue && MovingVelocityThreshold <= velocity)
					{
						var heading = AgriBusDevice.MultiAntennaHeading.Value; // マルチアンテナヘディング
						var headingFromPosition = AgriBusDevice.SingleAntennaHeadingFromPosition; // 進行方向ヘディング

						var multiAntennaOffset = heading - headingFromPosition; // オフセット値
						if (this.MultiAntennaOffsetCount == 0) // 初回
						{
							this.MultiAntennaOffset = multiAntennaOffset; // そのまま挿入
						}
						else // 二回目以降
						{
							// With the count incremented after each sample, samples 2, 4 and 7
							// give 2, then 2 + (4 − 2)/1 = 4, then 4 + (7 − 4)/2 = 5.5.
							this.MultiAntennaOffset += (multiAntennaOffset - this.MultiAntennaOffset) / this.MultiAntennaOffsetCount; // 平均値計算に加算
						}

						this.MultiAntennaOffsetCount++;
					}
				}
			}
		}

		/// <summary>
		/// 往路走行停止
		/// </summary>
		private void OnStopOutwardTrip()
		{
			// Uses the same readiness rule as the start-point wait: a standstill, or a DemoTimer
			// firing in demo mode.
			if (IsDemo)
			{
				if (DemoTimer.Fired)
					this.UpdateContinueAvailable(true);
			}
			else
			{
                if (this.Stopped)
					this.UpdateContinueAvailable(true);
            }

			if (this.ContinueAvailable)
			{
				if (this.Paused == false)
				{
					// After Continue, the current gyro, roll and pitch readings seed the averages
					// that FirstMeasurementWait then smooths.
					if (IsDemo == false)
					{
						// ジャイロ値平均
						this.GyroAverage = this.AgriBusDevice.ImuGyroRaw;
						// ロール・ピッチ角度平均
						this.RollAverageOutward = this.AgriBusDevice.ImuRoll;
						this.PitchAverageOutward = this.AgriBusDevice.ImuPitch;
					}

					// リセット
					this.MeasuringTimer.Reset();
					// MeasuringTimer was reset just before, so the measurement window starts with
					// this transition.
					this.ChangeStatus(VehicleSettingsStatusEnum.FirstMeasurementWait);
				}
			}
		}

		/// <summary>
		/// 第一判定
		/// </summary>
		private void OnFirstMeasurementWait()
		{
			// 計測中
			if (this.MeasuringTimer.Fired == false)
			{
				// ジャイロ値平均
				this.GyroAverage += (this.AgriBusDevice.ImuGyro - this.GyroAverage) / TripLength;
				// ロール・ピッチ角度平均
				this.RollAverageOutward += (this.AgriBusDevice.ImuRoll - this.RollAverageOutward) / TripLength;
				// Like the two lines above, each sample moves the average a tenth of the way
				// toward the reading, using TripLength (10) as the divisor: an average of 2.0 and
				// a reading of 4.0 give 2.2.
				this.PitchAverageOutward += (this.AgriBusDevice.ImuPitch - this.PitchAverageOutward) / TripLength;
			}
			else // 計測完了
			{
				// In demo mode only the demo timer restarts, and nothing is written to the IMU
				// settings.
				if (IsDemo)
				{
					DemoTimer.Reset();
				}
				else
				{
					// ジャイロドリフト更新
					this.ImuSettingsItem.SetGyroDrift(this.GyroAverage);
					// Stores the outward averages as pitch and roll, with zero as the third
					// component. OnSecondMeasurementWait later overwrites this with the mean of
					// both passes.
					this.ImuSettingsItem.SetMountingAttitude(new Attitude(
						this.PitchAverageOutward,
						this.RollAverageOutward,
						0));
					// 直進補正 開始点セット
					this.GuidanceController.AutoDriveModule.SetRefPoint();
					// 終了位置セット
					if (this.NaviService.GuidanceController.AutoDriveModule.SetPointB())
					{
						this.NaviService.GuidanceController.AutoDriveModule.RefLine.ForDemo = true;

						this.ChangeStatus(VehicleSettingsStatusEnum.OutwardTrip);
					}
					else
					{
						this.Cancel();
						return;
					}
				}
				// Runs after either branch unless SetPointB failed and Cancel ran, so the state
				// then ends at MakeUTurn.
				this.Paused = true;
				// Clearing ContinueAvailable forces the turn check in OnMakeUTurn to pass again
				// before Continue has any effect.
				this.UpdateContinueAvailable(false);
				this.ChangeStatus(VehicleSettingsStatusEnum.MakeUTurn);
			}
		}

		/// <summary>
		/// 転舵中
		/// </summary>
		private void OnMakeUTurn()
		{
			if (IsDemo)
			{
				if (DemoTimer.Fired)
					this.UpdateContinueAvailable(true);
			}
			else
			{
                // The turn counts as complete only when the heading offset is within range and the
                // vehicle is at rest at the same moment.
                if (this.Turned && this.Stopped)
					this.UpdateContinueAvailable(true);
            }
			if (ContinueAvailable)
			{
				if (Paused == false)
				{
					if (IsDemo)
					{
						this.CurrentMessage = VehicleSettingsMessageEnum.NoMessage;
						DemoTimer.Reset();
					}
					else
					{
						// Antenna X becomes half the cross-track error, keeping Y and Z from the
						// value saved in Start; a 0.6 m error gives X = 0.3 m.
						var offset = this.GuidanceController.AutoDriveModule.CrossTrackErrorActual; // クロストラックエラー
						this.VehicleSettingsItem.SetGnssAntennaPosition(new Vector3(offset / 2, this.InitialGnssAntennaPosition.Y, this.InitialGnssAntennaPosition.Z)); // アンテナ位置設定
						// If no heading sample qualified on the outward trip, this stores whatever
						// MultiAntennaOffset already held, which is 0 on a new instance.
						this.VehicleSettingsItem.MultiAntennaGnssHeadingOffset = this.MultiAntennaOffset; // マルチアンテナオフセット設定
						// ロール・ピッチ角度平均
						this.RollAverageBackward = this.AgriBusDevice.ImuRoll;
						// Both return-pass averages are seeded from the readings taken when
						// Continue is accepted.
						this.PitchAverageBackward = this.AgriBusDevice.ImuPitch;
					}

					// Restarts the measuring window for the second measurement.
					this.MeasuringTimer.Reset();
					this.ChangeStatus(VehicleSettingsStatusEnum.SecondMeasurementWait);
				}
			}
		}

		/// <summary>
		/// 第二判定
		/// </summary>
		private void OnSecondMeasurementWait()
		{
			// 計測中
			if (this.MeasuringTimer.Fired == false)
			{
				// ジャイロ値平均
				this.GyroAverage += (this.AgriBusDevice.ImuGyro - this.GyroAverage) / TripLength;
				// ロール・ピッチ角度平均
				this.RollAverageBackward += (this.AgriBusDevice.ImuRoll - this.RollAverageBackward) / TripLength;
				// Uses the same tenth-step smoothing as the first measurement. GyroAverage is not
				// reseeded, so it carries on from the first measurement's value.
				this.PitchAverageBackward += (this.AgriBusDevice.ImuPitch - this.PitchAverageBackward) / TripLength;
			}
			else // 計測完了
			{
				if (IsDemo)
				{
					DemoTimer.Reset();
				}
				else
				{
					// Averages the two passes: an outward pitch of 1.2 and a return pitch of −0.8
					// give a stored pitch of 0.2.
					var pitch = (this.PitchAverageOutward + this.PitchAverageBackward) / 2;
					var roll = (this.RollAverageOutward + this.RollAverageBackward) / 2;

					this.ImuSettingsItem.SetMountingAttitude(new Attitude(
						pitch,
						roll,
						0));

					// 直進補正 開始点セット
					this.GuidanceController.AutoDriveModule.SetRefPoint();
					// 転舵率計算
					this.SteerAverageCalcCount = 0;
					// The return distance is measured from this position. The zero count makes the
					// first BackwardTrip call reset the filter and the extremes.
					this.BackwardTripStartingPoint = this.GuidanceController.AutoDriveModule.MobileStatus.Position;
				}
				// OnBackwardTrip checks neither Paused nor ContinueAvailable, so tracking starts
				// at the next Update without waiting for Continue.
				this.Paused = true;
				this.UpdateContinueAvailable(false);
				this.ChangeStatus(VehicleSettingsStatusEnum.BackwardTrip);
			}
		}

		/// <summary>
		/// 往路に戻る走行
		/// </summary>
		private void OnBackwardTrip()
		{
			// Uses the same demo message sequence as the outward trip, except that the timer is
			// reset after either branch.
			if (IsDemo)
			{
				if (DemoTimer.Fired)
				{
					if (this.CurrentMessage != VehicleSettingsMessageEnum.ErrorNotGoingSlalom)
					{
						this.CurrentMessage = this.CurrentMessage + 1;
						this.MessageRaised?.Invoke(this, new EventArgs());
					}
					else
					{
						// 停止要求
						this.Paused = true;
						this.UpdateContinueAvailable(false);
						this.ChangeStatus(VehicleSettingsStatusEnum.StopBackwardTrip);
					}
					DemoTimer.Reset();
				}
			}
			else
			{
				var gyroZ = this.NaviService.AgriBusDevice.ImuGyro.Z;
				var steerAngle = this.NaviService.AgriBusDevice.AutoDriveSteerCurrentSteeringAngle;
				var autoDriveModule = this.NaviService.GuidanceController.AutoDriveModule;
				var velocity = autoDriveModule.MobileStatus.Velocity.L;
				var direction = autoDriveModule.MobileStatus.Direction;
				// The steer angle is estimated from yaw rate, speed and direction with a
				// ReferenceWheelBase of 1 m. It is paired with the measured steering angle to
				// derive the ratio.
				var estimatedSteerAngle = AutoDriveModule.EstimateSteerAngleFromGyroValue(gyroZ, velocity, direction, ReferenceWheelBase).Value;

				// 計算初回
				if (this.SteerAverageCalcCount == 0)
				{
					// On the first call the filter gets its ratio and starts at the current
					// estimate, and the left and right extremes all start from the current values.
					this.SteeeAverageGyroFilter.Ratio = SteeeAverageGyroFilterLowPassRatio;
					this.SteeeAverageGyroFilter.Reset(estimatedSteerAngle);
					this.SteerAverageGyroLeft = this.SteeeAverageGyroFilter.FilteredValue;
					this.SteerAverageGyroRight = this.SteeeAverageGyroFilter.FilteredValue;
					this.SteerAverageSteerLeft = steerAngle;
					this.SteerAverageSteerRight = steerAngle;
				}
				else
				{
					var filteredGyroZ = this.SteeeAverageGyroFilter.SetNewValue(estimatedSteerAngle);
					// Left keeps the largest and right the smallest filtered estimate and steering
					// angle seen during the return trip.
					this.SteerAverageGyroLeft = Math.Max(filteredGyroZ, this.SteerAverageGyroLeft);
					this.SteerAverageGyroRight = Math.Min(filteredGyroZ, this.SteerAverageGyroRight);
					this.SteerAverageSteerLeft = Math.Max(steerAngle, this.SteerAverageSteerLeft);
					this.SteerAverageSteerRight = Math.Min(steerAngle, this.SteerAverageSteerRight);
				}
				this.SteerAverageCalcCount++;

				var start = this.BackwardTripStartingPoint; // 往路開始位置
				var position = autoDriveModule.MobileStatus.Position; // 現在位置
				var distance = position - start; // 往路開始位置から現在位置のベクトル

				// The ratio is computed once the vehicle is TripLength from
				// BackwardTripStartingPoint.
				if (TripLength <= distance.L) // 往路走行距離に到達した場合
				{
					// 転舵率計算
					if ((this.SteerAverageGyroLeft != 0) && (this.SteerAverageGyroRight != 0))
					{
						var left = this.SteerAverageSteerLeft / this.SteerAverageGyroLeft;
						var right = this.SteerAverageSteerRight / this.SteerAverageGyroRight;

						// Averages the magnitudes of both sides: left 20/10 = 2 and right −18/−12
						// = 1.5 give a ratio of 1.75.
						this.SteerGyroRatio = (Math.Abs(left) + Math.Abs(right)) / 2.0;

						// Written into the current auto-steer settings, not into the vehicle or
						// IMU document.
						this.NaviService.NaviSettings.CurrentAutoSteerSetting.SteerGyroRatio = this.SteerGyroRatio;
					}

					// 往路走行停止
					// 停止要求
					this.Paused = true;
					this.UpdateContinueAvailable(false);
					this.ChangeStatus(VehicleSettingsStatusEnum.StopBackwardTrip);
				}
			}
		}

		/// <summary>
		/// 往路に戻る走行停止
		/// </summary>
		private void OnStopBackwardTrip()
		{
			if (IsDemo)
			{
				if (DemoTimer.Fired)
					this.UpdateContinueAvailable(true);
			}
			else
			{
                if (this.Stopped)
					this.UpdateContinueAvailable(true);
            }
			if (ContinueAvailable)
			{
				if (Paused == false)
				{
					// The next Update runs OnFinished, which sets WaitStart directly, so that
					// return raises no StatusChanged.
					this.ChangeStatus(VehicleSettingsStatusEnum.Finished);
				}
			}
		}

		/// <summary>
		/// 建機設定完了
		/// </summary>
		private void OnFinished()
		{
			this.CurrentStatus = VehicleSettingsStatusEnum.WaitStart;
			this.Paused = false;
		}

		#endregion

		#region 取り付け角度計測

		/// <summary>
		/// 取り付け固定面
		/// </summary>
		private enum FixedMountingFaceEnum
		{
			/// <summary>
			/// 建機設置面　True 固定面
			/// </summary>
			MountingFaceFloor,

			/// <summary>
			/// 建機設置天井　True 固定面
			/// </summary>
			MountingFaceCeiling,

			/// <summary>
			/// デバイス背面　True 固定面
			/// </summary>
			DeviceFaceBack,

			/// <summary>
			/// デバイス前面　True 固定面
			/// </summary>
			DeviceFaceFront,

			/// <summary>
			/// デバイス左側面　True 固定面
			/// </summary>
			DeviceFaceLeft,

			/// <summary>
			/// デバイス右側面　True 固定面
			/// </summary>
			DeviceFaceRight,
		}

		/// <summary>
		/// 設置されているデバイスの取り付け面を取得
		/// </summary>
		private void UpdateDeviceMountingAttitude()
		{
			// Picks the axis with the largest raw acceleration magnitude, read at standstill, and
			// uses its sign to choose the face. Ties favour Z over Y and Y over X; for example,
			// (0.1, −0.2, 9.8) selects positive Z, which gives Floor and Top.
			var accelVector = this.AgriBusDevice.ImuAccelRaw;
			var accelVectorX = accelVector.X;
			var accelVectorY = accelVector.Y;
			var accelVectorZ = accelVector.Z;

			var absAccelVectorX = Math.Abs(accelVectorX);
			var absAccelVectorY = Math.Abs(accelVectorY);
			var absAccelVectorZ = Math.Abs(accelVectorZ);

			if (absAccelVectorX <= absAccelVectorZ && absAccelVectorY <= absAccelVectorZ)
			{
				// Z軸参考
				if (0 < accelVectorZ)
				{
					// 下を向いた状態で固定: 建機設置面　True 固定面
					this.FixedMountingFace = FixedMountingFaceEnum.MountingFaceFloor;
					this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Floor;
					this.ImuSettingsItem.DeviceFace = ImuDeviceFaceEnum.Top;
				}
				else
				{
					// 上を向いた状態で固定: 建機天井面　True 固定面
					this.FixedMountingFace = FixedMountingFaceEnum.MountingFaceCeiling;
					this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Ceiling;
					this.ImuSettingsItem.DeviceFace = ImuDeviceFaceEnum.Bottom;
				}
			}
			else if (absAccelVectorX <= absAccelVectorY && absAccelVectorZ <= absAccelVectorY)
			{
				// Y軸参考
				if (0 < accelVectorY)
				{
					// 後を向いた状態で固定: デバイス背面　True 固定面
					this.FixedMountingFace = FixedMountingFaceEnum.DeviceFaceBack;
					this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Back;
					this.ImuSettingsItem.DeviceFace = ImuDeviceFaceEnum.Top;
				}
				else
				{
					// 前を向いた状態で固定: デバイス前面　True 固定面
					this.FixedMountingFace = FixedMountingFaceEnum.DeviceFaceFront;
					this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Front;
					this.ImuSettingsItem.DeviceFace = ImuDeviceFaceEnum.Bottom;
				}
			}
			else
			{
				// X軸参考
				if (0 < accelVectorX)
				{
					// 右を向いた状態で固定: デバイス右側面　True 固定面
					this.FixedMountingFace = FixedMountingFaceEnum.DeviceFaceRight;
					this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Right;
					this.ImuSettingsItem.DeviceFace = ImuDeviceFaceEnum.Right;
				}
				else
				{
					// 左を向いた状態で固定: デバイス左側面　True 固定面
					this.FixedMountingFace = FixedMountingFaceEnum.DeviceFaceLeft;
					this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Left;
					this.ImuSettingsItem.DeviceFace = ImuDeviceFaceEnum.Left;
				}
			}
		}

		/// <summary>
		/// IMUの加速度値を取得して、角度を計算して一時的に保存する
		/// </summary>
		private void MeasureAttitudeAsTempDevMountAttitude()
		{
			// 次元変換器設定
			this.ImuDimensionConverter.MountingFace = this.ImuSettingsItem.MountingFace;
			// The converter is given the current faces before CalcAttitude, so the attitude
			// follows the latest estimate from UpdateDeviceMountingAttitude or FixDeviceMounting.
			this.ImuDimensionConverter.DeviceFace = this.ImuSettingsItem.DeviceFace;
			// 現在IMU値セット
			var attitude = this.ImuDimensionConverter.CalcAttitude(this.AgriBusDevice.ImuAccelRaw);
			// 保存値セット
			this.ImuSettingsItem.SetMountingAttitude(attitude);
		}

		/// <summary>
		/// 加速度積分値をもとにデバイス取り付け面を推定
		/// </summary>
		private void FixDeviceMounting()
		{
			// Uses the horizontal integral from the outward trip: the larger of |X| and |Y| marks
			// the travel axis, and its sign gives the direction. Floor and ceiling mounts get a
			// new DeviceFace, while the four side mounts get a new MountingFace.
			var x = this.AccelIntegral.X;
			var y = this.AccelIntegral.Y;

			var absX = Math.Abs(x);
			var absY = Math.Abs(y);

			// Ties, including an all-zero integral, fall to the X branch, and an X of zero then
			// takes the negative case.
			if (absX < absY)
			{
				// 前後方向の移動が多い場合

				if (0 < y)
				{
					// 正の値になる場合
					switch (this.FixedMountingFace)
					{
						case FixedMountingFaceEnum.MountingFaceFloor:
							this.ImuSettingsItem.DeviceFace = ImuDeviceFaceEnum.Bottom;
							break;
						case FixedMountingFaceEnum.MountingFaceCeiling:
							this.ImuSettingsItem.DeviceFace = ImuDeviceFaceEnum.Top;
							break;
						case FixedMountingFaceEnum.DeviceFaceBack:
							this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Back;
							break;
						case FixedMountingFaceEnum.DeviceFaceFront:
							this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Front;
							break;
						case FixedMountingFaceEnum.DeviceFaceLeft:
							this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Left;
							break;
						case FixedMountingFaceEnum.DeviceFaceRight:
							this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Right;
							break;
					}
				}
				else
				{
					// 負の値になる場合
					switch (this.FixedMountingFace)
					{
						case FixedMountingFaceEnum.MountingFaceFloor:
							this.ImuSettingsItem.DeviceFace = ImuDeviceFaceEnum.Top;
							break;
						case FixedMountingFaceEnum.MountingFaceCeiling:
							this.ImuSettingsItem.DeviceFace = ImuDeviceFaceEnum.Bottom;
							break;
						case FixedMountingFaceEnum.DeviceFaceBack:
							this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Front;
							break;
						case FixedMountingFaceEnum.DeviceFaceFront:
							this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Back;
							break;
						case FixedMountingFaceEnum.DeviceFaceLeft:
							this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Right;
							break;
						case FixedMountingFaceEnum.DeviceFaceRight:
							this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Left;
							break;
					}
				}
			}
			else
			{
				// 左右方向の移動が多い場合

				if (0 < x)
				{
					// 正の値になる場合
					switch (this.FixedMountingFace)
					{
						case FixedMountingFaceEnum.MountingFaceFloor:
							this.ImuSettingsItem.DeviceFace = ImuDeviceFaceEnum.Right;
							break;
						// On the X axis, floor and ceiling mounts get the same DeviceFace, whereas
						// on the Y axis they get opposite faces.
						case FixedMountingFaceEnum.MountingFaceCeiling:
							this.ImuSettingsItem.DeviceFace = ImuDeviceFaceEnum.Right;
							break;
						case FixedMountingFaceEnum.DeviceFaceBack:
							this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Right;
							break;
						case FixedMountingFaceEnum.DeviceFaceFront:
							this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Left;
							break;
						case FixedMountingFaceEnum.DeviceFaceLeft:
							this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Back;
							break;
						case FixedMountingFaceEnum.DeviceFaceRight:
							this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Front;
							break;
					}
				}
				else
				{
					// 負の値になる場合
					switch (this.FixedMountingFace)
					{
						case FixedMountingFaceEnum.MountingFaceFloor:
							this.ImuSettingsItem.DeviceFace = ImuDeviceFaceEnum.Left;
							break;
						case FixedMountingFaceEnum.MountingFaceCeiling:
							this.ImuSettingsItem.DeviceFace = ImuDeviceFaceEnum.Left;
							break;
						case FixedMountingFaceEnum.DeviceFaceBack:
							this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Left;
							break;
						case FixedMountingFaceEnum.DeviceFaceFront:
							this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Right;
							break;
						case FixedMountingFaceEnum.DeviceFaceLeft:
							this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Front;
							break;
						case FixedMountingFaceEnum.DeviceFaceRight:
							this.ImuSettingsItem.MountingFace = ImuMountingFaceEnum.Back;
							break;
					}
				}
			}
		}

		#endregion

		#region プライベートメソッド

		/// <summary>
		/// ステータス変更
		/// </summary>
		/// <param name="newStatus">ステータス</param>
		private void ChangeStatus(VehicleSettingsStatusEnum newStatus)
		{
			// The status is set before the event fires, so handlers read the new status.
			this.CurrentStatus = newStatus;
			this.StatusChanged?.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// 続行可否状態を更新
		/// </summary>
		/// <param name="continueAvailable">続行可否状態</param>
		private void UpdateContinueAvailable(bool continueAvailable)
		{
			if (this.ContinueAvailable != continueAvailable)
			{
				this.ContinueAvailable = continueAvailable;

				ContinueAvailableUpdated?.Invoke(this, new EventArgs());
			}
		}

		/// <summary>
		/// 停止完了状態
		/// </summary>
		private bool Stopped
		{
			get
			{
				if (IsDemo)
				{
					return true;
				}
				else
				{
					var velocity = this.NaviService.GuidanceController.AutoDriveModule.MobileStatus.Velocity.L;
					// A speed of 0.1 m/s or less counts as stopped, and demo mode always reports
					// stopped.
					if (velocity <= StoppingVelocityThreshold)
					{
						return true;
					}
					return false;
				}
			}
		}

		/// <summary>
		/// 転舵完了状態
		/// </summary>
		private bool Turned
		{
			get
			{
				if (IsDemo)
				{
					return true;
				}
				else
				{
					var headingOffset = this.NaviService.GuidanceController.AutoDriveModule.HeadingOffset;
					// Accepts 175° to 185° inclusive, so an offset of 173°, or of −180°, is
					// rejected.
					if 
						(
							180 - HeadingOffsetThreshold <= headingOffset && 
							headingOffset <= 180 + HeadingOffsetThreshold 
						)
					{
						return true;
					}
					return false;
				}
			}
		}

		#endregion
	}
}
