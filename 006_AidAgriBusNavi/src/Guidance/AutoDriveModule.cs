/*
 * Turns the tractor's position and heading into a steering target that follows a reference line.
 * The line can be a straight A-B line, a line built from a point and a heading, or a curve
 * recorded point by point between setting A and B. Each DoTasks call copies the parent's status
 * and predicts the guidance point AdvanceTime seconds ahead. It then appends curve points while B
 * is unset, measures the current errors through FindRefLine, and runs UpdateSteeringAngle on the
 * predicted point. Both measurements share Measure and GetNearestSegment, and the integral term
 * accumulates apart from the target in GainedOffsetIntegral.
 */
using System;

using Aid.AgriBusCore;
using Aid.GeoInfo;
using Aid.Geometry;
using Aid.Navigation;
using Aid.Utility;

namespace Aid.AgriBusNavi.Guidance
{
    /// <summary>
    /// 自動運転のモジュールです。親（トラクター）の状態から、参照線（A-B 直線、曲線）に平行な最寄りの誘導線への
    /// 横ずれ（クロストラックエラー）と方位のずれを求め、自動操舵に送る目標操舵角を計算します。
    /// 方位は北を 0 として反時計回り（度）、横ずれは進行方向に向かって右を正とします。
    /// </summary>
    public class AutoDriveModule : MobileModule
    {
        /// <summary>
        /// A 点と B 点の最短距離 [m]
        /// </summary>
        public const double MinRefLineLength = 1.0;

        /// <summary>
        /// 走行方位から参照線を作れる最低速度 [m/s]
        /// </summary>
        public const double MinVelocityForHeading = 0.5;

        /// <summary>
        /// 方位から作る直線の A 点から B 点までの長さ [m]
        /// </summary>
        public const double DirectionRefLineLength = 10.0;

        /// <summary>
        /// 可変ゲイン（VariableRateParams）で高速用のゲインに切り替える速度 [m/s]
        /// </summary>
        public const double HighSpeedThreshold = 2.0;

        protected IAgriBusNaviService NaviService { get; private set; }

        public AutoDriveModule(IAgriBusNaviService naviService)
        {
            this.NaviService = naviService;
        }

        #region 設定

        /// <summary>
        /// Copied onto the line by SetPointA; Curved makes DoTasks record the driven path until B
        /// is set, while CreateRefLineFromDirection always builds a straight line.
        /// </summary>
        public RefLineItem.RefLineTypeEnum RefLineType { get; set; }

        /// <summary>
        /// 誘導線の間隔 [m]（参照線に間隔がないときに使います）
        /// </summary>
        public float GuidanceInterval { get; set; }

        /// <summary>
        /// 作業中の最大操舵角 [deg]
        /// </summary>
        public float MaxSteeringAngleOnWorking { get; set; }

        /// <summary>
        /// Added after the dead zone in GetSteeringAngleTargetValue, before clipping, only when the
        /// caller asks for it.
        /// </summary>
        public float SteeringCenterOffset { get; set; }

        /// <summary>
        /// Added in the direction of the angle's sign, so 3° with a 2° dead zone becomes 5° and -3°
        /// becomes -5°; a zero angle gets none.
        /// </summary>
        public float SteerDeadZone { get; set; }

        /// <summary>
        /// 速度で高速用のゲインに切り替えるかどうか
        /// </summary>
        public bool VariableRateParams { get; set; }

        /// <summary>
        /// Used in the pure-pursuit formula of UpdateSteeringAngle, which treats anything below 0.1
        /// m as 0.1 m.
        /// </summary>
        public double WheelBase { get; set; }

        /// <summary>
        /// 注視点までの距離 [m]
        /// </summary>
        public double SightPointOffset { get; set; }

        /// <summary>
        /// 位置を予測する先の時間 [s]
        /// </summary>
        public double AdvanceTime { get; set; }

        /// <summary>
        /// The High gains replace SteeringAnglePGain and SteeringAngleIGain only while
        /// VariableRateParams is set and the speed is at least HighSpeedThreshold.
        /// </summary>
        public double SteeringAnglePGainHigh { get; set; }

        public double SteeringAnglePGain { get; set; }

        public double SteeringAngleIGainHigh { get; set; }

        public double SteeringAngleIGain { get; set; }

        public double SteeringAngleDGain { get; set; }

        /// <summary>
        /// 比例ゲインに掛ける調整比率
        /// </summary>
        public double SteeringAnglePGainAdjustment { get; set; } = 1;

        public bool MaxSteeringAngleAutoAdjustment { get; set; }

        /// <summary>
        /// Implement moves the guidance point from the tractor position to the implement centre
        /// through ImplmentOffset; see GetRefPoint.
        /// </summary>
        public AutoDriveRefPointTypeEnum RefPointType { get; set; }

        /// <summary>
        /// トラクターの基準点から後部ヒッチまで（車体座標、m）
        /// </summary>
        public Vector3 TractorImplmentHitchPointRear { get; set; }

        /// <summary>
        /// 後部ヒッチから作業機の中心まで（車体座標、m）
        /// </summary>
        public Vector3 ImplmentCenterPointFromTractorHitchRear { get; set; }

        public AutoDriveSteeringSystemEnum SteeringSystem { get; set; }

        public AutoDriveControlCommandEnum AutoSteerControlCommand { get; set; }

        public bool ForDemo { get; set; }

        /// <summary>
        /// 旋回制御中かどうか（旋回中は目標操舵角を旋回制御が決めます）
        /// </summary>
        public bool IsTurning { get; set; }

        /// <summary>
        /// 旋回制御が求めた操舵角 [deg]（旋回中でなければ null）
        /// </summary>
        public double? TurnSteeringAngle { get; set; }

        #endregion

        #region 状態

        /// <summary>
        /// While RefLineExists is false, GetNearestSegment reports no line and UpdateSteeringAngle
        /// sets the target to null unless a turn angle is supplied.
        /// </summary>
        public RefLineItem RefLine { get; set; }

        /// <summary>
        /// 基準点の最寄りの誘導線からの横ずれ [m]
        /// </summary>
        public double CrossTrackErrorActual { get; private set; }

        /// <summary>
        /// 参照線の方位に対する機体の方位のずれ [deg]（(-180, 180]。参照線と逆向きに走ると 180 付近）
        /// </summary>
        public double HeadingOffset { get; private set; }

        /// <summary>
        /// 最寄りの参照線の区間の方位 [deg]
        /// </summary>
        public double RefLineHeading { get; private set; }

        /// <summary>
        /// 参照線に対する進行方向の象限（0:同じ向き、1:左向き、2:逆向き、3:右向き）
        /// </summary>
        public int Quadrant { get; private set; }

        /// <summary>
        /// AdvanceTime 秒後の基準点の予測位置
        /// </summary>
        public UtmPoint EstimatedRefPoint { get; private set; }

        /// <summary>
        /// Set to the current heading in each DoTasks call; only the position is predicted ahead.
        /// </summary>
        public double EstimatedHeading { get; private set; }

        /// <summary>
        /// トラクターの基準点から作業機の中心まで（車体座標、m）
        /// </summary>
        public Vector3 ImplmentOffset => this.TractorImplmentHitchPointRear + this.ImplmentCenterPointFromTractorHitchRear;

        /// <summary>
        /// 位置が得られていて、参照線からのずれが有効かどうか
        /// </summary>
        public bool IsValidOffset => this.MobileStatus.IsActive;

        /// <summary>
        /// 曲線の参照線で最寄りだった区間の始まりの点の番号
        /// </summary>
        public int TargetSearchStartIndex { get; private set; }

        /// <summary>
        /// 横ずれの積分で足し込む操舵角 [deg]
        /// </summary>
        public double GainedOffsetIntegral { get; set; }

        /// <summary>
        /// 目標操舵角 [deg]（左が正。参照線がないときは null）
        /// </summary>
        public ControllingValue<double> SteeringAngle { get; } = new ControllingValue<double>(-90, 90);

        /// <summary>
        /// 目標ギア（-1:後進、0:中立、1:前進）
        /// </summary>
        public ControllingValue<int> GearPosition { get; } = new ControllingValue<int>(-1, 1);

        /// <summary>
        /// 目標の作業スイッチ（0:OFF、1:ON）
        /// </summary>
        public ControllingValue<int> ImplementSwitch { get; } = new ControllingValue<int>(0, 1);

        /// <summary>
        /// True after UpdateSteeringAngle found a line or took a turn angle; false after
        /// ClearRefLine or when no line could be measured.
        /// </summary>
        public bool SteeringAngleTargetValueEnabled => this.SteeringAngle.TargetValue.HasValue;

        /// <summary>
        /// 走行方位から参照線を作れるかどうか
        /// </summary>
        public bool MayFindRefLine => this.MobileStatus.IsActive && MinVelocityForHeading <= this.MobileStatus.Velocity.L;

        /// <summary>
        /// Last point appended to a curve being recorded; SetPointA seeds it with A, and DoTasks
        /// adds the next point only after the guidance point has moved TrackPointInterval (1 m)
        /// from it.
        /// </summary>
        private UtmPoint? LastCurvePoint { get; set; }

        #endregion

        #region 参照線

        /// <summary>
        /// Clearing the target as well as the line makes GetSteeringAngleTargetValue return null at
        /// once, before the next DoTasks.
        /// </summary>
        public void ClearRefLine()
        {
            this.RefLine = null;
            this.SteeringAngle.TargetValue = null;
        }

        /// <summary>
        /// 現在の基準点を A 点とする参照線を作ります。
        /// </summary>
        public bool SetPointA()
        {
            if (!this.MobileStatus.IsActive)
            {
                return false;
            }
            // The new polyline holds only point A; the curve recording in DoTasks and SetPointB
            // append the rest, and RefLineEndIndex stays unset until B.
            var shape = new Polyline(AutoDrivePathNumericAttributeInfo.NumericAttriuteSettings);
            shape.AddNew(this.GetRefPoint());
            this.RefLine = new RefLineItem(new GeoInfoModule(shape), null, this.GuidanceInterval, this.ForDemo)
            {
                RefLineType = this.RefLineType,
                RefLineStartIndex = 0,
            };
            this.LastCurvePoint = this.GetRefPoint();
            return true;
        }

        /// <summary>
        /// 現在の基準点を B 点として参照線を確定します。A 点から MinRefLineLength 未満では確定しません。
        /// </summary>
        public bool SetPointB()
        {
            var refLine = this.RefLine;
            // B needs an A point and a position fix; otherwise nothing changes and false is
            // returned.
            if (refLine?.RefLineStart == null || !this.MobileStatus.IsActive)
            {
                return false;
            }
            var pointB = this.GetRefPoint();
            var ab = pointB - refLine.RefLineStart.Value;
            // Height is dropped so only horizontal separation counts: A to B of (3, 4, 10) gives
            // length 5, not about 11.2.
            ab.Z = 0;
            if (ab.L < MinRefLineLength)
            {
                return false;
            }
            refLine.Module.Shape.AddNew(pointB);
            // For a curve, B lands after every point recorded since A, so the line runs from index
            // 0 to this last index.
            refLine.RefLineEndIndex = refLine.Module.Shape.Count - 1;
            // The direction comes from the straight A-to-B vector even for a curve, e.g. ab = (-3,
            // 4) gives atan2(3, 4) ≈ 36.9°, and any earlier direction trim is reset.
            refLine.RefDirection = (float)GetDirection(ab);
            refLine.RefDirectionTrim = 0;
            refLine.Update();
            return true;
        }

        /// <summary>
        /// 参照線を横に動かして、現在の基準点を通るようにします。
        /// </summary>
        public void SetRefPoint()
        {
            var refLine = this.RefLine;
            if (refLine?.TrimmedRefPoint == null || !this.MobileStatus.IsActive)
            {
                return;
            }
            // across is the unit vector pointing right of the trimmed direction: for direction 0
            // (north) it is (1, 0).
            var across = Matrix3.RotateAroundAxisZ(refLine.TrimmedRefDirection * Calc.DegreeToRadian) * Vector3.IdentityX;
            var diff = this.GetRefPoint() - refLine.TrimmedRefPoint.Value;
            // Only the sideways part of the offset is added to the trim, so the line moves across
            // but not along itself: diff (2, 5) at direction 0 adds (2, 0).
            refLine.RefPointTrim += Vector3.InnerProductXY(diff, across) * across;
        }

        /// <summary>
        /// 参照線を横に動かします。
        /// </summary>
        /// <param name="x">参照線の向きに対して右へ動かす距離 [m]</param>
        public void SetXTrim(float x)
        {
            var refLine = this.RefLine;
            if (refLine == null)
            {
                return;
            }
            // Rotating (x, 0, 0) by the line direction gives x metres to its right; a negative x
            // moves the line left.
            refLine.RefPointTrim += Matrix3.RotateAroundAxisZ(refLine.TrimmedRefDirection * Calc.DegreeToRadian) * new Vector3(x, 0, 0);
        }

        /// <summary>
        /// 点と方位から直線の参照線を作って使います。
        /// </summary>
        /// <param name="direction">方位 [deg]</param>
        /// <param name="point">A 点</param>
        public RefLineItem CreateRefLineFromDirection(float direction, UtmPoint point)
        {
            var shape = new Polyline(AutoDrivePathNumericAttributeInfo.NumericAttriuteSettings);
            shape.AddNew(point);
            // B lies DirectionRefLineLength (10 m) along the heading; rotating (0, 10, 0) by 90°
            // gives (-10, 0), i.e. west, matching the counter-clockwise-from-north convention.
            shape.AddNew(point + Matrix3.RotateAroundAxisZ(direction * Calc.DegreeToRadian) * new Vector3(0, DirectionRefLineLength, 0));
            var refLine = new RefLineItem(new GeoInfoModule(shape), null, this.GuidanceInterval, this.ForDemo)
            {
                RefLineType = RefLineItem.RefLineTypeEnum.Straight,
                RefLineStartIndex = 0,
                RefLineEndIndex = 1,
                RefDirection = direction,
            };
            refLine.Update();
            this.RefLine = refLine;
            return refLine;
        }

        /// <summary>
        /// 走行中の位置と方位から直線の参照線を作ります。
        /// </summary>
        public void CreateRefLineInAutoMode()
        {
            // Does nothing unless there is a fix and the speed is at least MinVelocityForHeading
            // (0.5 m/s).
            if (this.MayFindRefLine)
            {
                this.CreateRefLineFromDirection(this.MobileStatus.Heading, this.GetRefPoint());
            }
        }

        /// <summary>
        /// 自動操舵機のボタンでの誘導開始。参照線がなければ A 点を、A 点だけなら B 点を設定します。
        /// </summary>
        public void StartGuidance()
        {
            // Each press advances one step: no start point sets A, A without a full line sets B,
            // and a complete line is left alone.
            if (this.RefLine?.RefLineStart == null)
            {
                this.SetPointA();
            }
            else if (!this.RefLine.RefLineExists)
            {
                this.SetPointB();
            }
        }

        /// <summary>
        /// 作業再開時、曲線の最寄り区間の探索を始めからやり直します。
        /// </summary>
        public void RecalcTargetSearchStartIndexForResume()
        {
            // For a straight line the index stays 0; for a curve GetNearestSegment overwrites it
            // with the nearest segment's start.
            this.TargetSearchStartIndex = 0;
            this.FindRefLine(out _, out _, out _, out _);
        }

        /// <summary>
        /// 現在の基準点について、最寄りの誘導線を求め、横ずれ・方位のずれ・象限を更新します。
        /// </summary>
        /// <returns>参照線があるかどうか</returns>
        public bool FindRefLine(out double crossTrackError, out double headingOffset, out int quadrant, out double refLineHeading)
        {
            // Measures the current, not predicted, guidance point; on failure the stored
            // properties keep their previous values and the out values are zero.
            if (!this.Measure(this.GetRefPoint(), this.MobileStatus.Heading, out crossTrackError, out headingOffset, out quadrant, out refLineHeading))
            {
                return false;
            }
            this.CrossTrackErrorActual = crossTrackError;
            this.HeadingOffset = headingOffset;
            this.Quadrant = quadrant;
            this.RefLineHeading = refLineHeading;
            return true;
        }

        /// <summary>
        /// 点に最寄りの参照線の区間を求めます。直線は参照点と方位、曲線は始点から終点までの点列の最寄りの区間です。
        /// </summary>
        private bool GetNearestSegment(UtmPoint point, out UtmPoint origin, out double direction, out bool curved)
        {
            origin = point;
            direction = 0;
            var refLine = this.RefLine;
            curved = refLine?.RefLineType == RefLineItem.RefLineTypeEnum.Curved;
            if (refLine == null || !refLine.RefLineExists || refLine.TrimmedRefPoint == null)
            {
                return false;
            }
            if (!curved)
            {
                origin = refLine.TrimmedRefPoint.Value;
                direction = refLine.TrimmedRefDirection;
                return true;
            }
            var shape = refLine.Module.Shape;
            // Start and end may be stored in either order; the search walks from the lower to the
            // higher index.
            var start = Math.Min(refLine.RefLineStartIndex.Value, refLine.RefLineEndIndex.Value);
            var end = Math.Max(refLine.RefLineStartIndex.Value, refLine.RefLineEndIndex.Value);
            // The trim moves each curve point by the same vector, shifting the whole curve.
            var trim = refLine.RefPointTrim;
            double nearest = double.MaxValue;
            for (int i = start; i < end; i++)
            {
                var a = shape[i].UtmPoint + trim;
                var ab = shape[i + 1].UtmPoint - shape[i].UtmPoint;
                ab.Z = 0;
                // Zero-length segments, such as repeated points, have no direction and are
                // skipped.
                if (ab.L == 0)
                {
                    continue;
                }
                var ap = point - a;
                ap.Z = 0;
                // ratio is the point's projection onto the segment, clamped to it: for a = (0, 0),
                // ab = (0, 10) and point (2, 13), ratio 1.3 becomes 1, and the distance to (0, 10)
                // is √13 ≈ 3.6.
                var ratio = Calc.TrimValue(Vector3.InnerProductXY(ap, ab) / (ab.L * ab.L), 0.0, 1.0);
                var distance = (ap - ab * ratio).L;
                // Strict comparison keeps the earlier segment on ties; the winner's start index is
                // also written to TargetSearchStartIndex.
                if (distance < nearest)
                {
                    nearest = distance;
                    origin = a;
                    direction = GetDirection(ab) + refLine.RefDirectionTrim;
                    this.TargetSearchStartIndex = i;
                }
            }
            // False only when the index range was empty or every segment in it had zero length.
            return nearest < double.MaxValue;
        }

        /// <summary>
        /// 点と方位について、最寄りの誘導線からの横ずれ（進行方向に向かって右が正）と、参照線に対する方位のずれを求めます。
        /// 直線では誘導間隔ごとに平行な誘導線のうち最寄りのものを使います。
        /// </summary>
        private bool Measure(UtmPoint point, double heading, out double crossTrackError, out double headingOffset, out int quadrant, out double refLineHeading)
        {
            crossTrackError = 0;
            headingOffset = 0;
            quadrant = 0;
            if (!this.GetNearestSegment(point, out var origin, out refLineHeading, out var curved))
            {
                return false;
            }
            // across points right of the line direction, so side is positive when the point lies
            // right of the line as seen along the reference direction.
            var across = Matrix3.RotateAroundAxisZ(refLineHeading * Calc.DegreeToRadian) * Vector3.IdentityX;
            var side = Vector3.InnerProductXY(point - origin, across);
            // The line's own interval is used when positive; otherwise the module's
            // GuidanceInterval.
            var interval = 0 < this.RefLine.GuidanceInterval ? this.RefLine.GuidanceInterval : this.GuidanceInterval;
            if (!curved && 0 < interval)
            {
                // Subtracting the nearest whole number of intervals gives the offset to the
                // closest parallel line: interval 3 and side 7.4 give 1.4, and side 8 gives -1.
                // Curves keep the raw offset.
                side -= Math.Round(side / interval) * interval;
            }
            headingOffset = WrapAngle(heading - refLineHeading);
            // For example, an offset of 10° gives 0, 90° gives 1, 170° gives 2 and -90° gives 3.
            quadrant = 45 <= headingOffset && headingOffset < 135 ? 1 : (-135 <= headingOffset && headingOffset < -45 ? 3 : (Math.Abs(headingOffset) < 45 ? 0 : 2));
            // Travelling against the line swaps left and right, so the sign flips to keep right of
            // travel positive; quadrants 1 and 3 keep the line's sign.
            crossTrackError = quadrant == 2 ? -side : side;
            return true;
        }

        #endregion

        #region 操舵

        /// <summary>
        /// 目標操舵角を取得します。
        /// </summary>
        /// <param name="withOffsetIntegral">横ずれの積分を足すかどうか（運動制御型は操舵側で積分するので足しません）</param>
        /// <param name="withDeadZone">不感帯を足すかどうか（自動操舵機が設定を受け付けないときはここで足します）</param>
        /// <param name="withCenterOffset">中心のオフセットを足すかどうか</param>
        /// <returns>目標操舵角 [deg]（参照線がないときは null）</returns>
        public float? GetSteeringAngleTargetValue(bool withOffsetIntegral, bool withDeadZone, bool withCenterOffset)
        {
            var target = this.SteeringAngle.TargetValue;
            if (target == null)
            {
                return null;
            }
            var angle = target.Value;
            if (withOffsetIntegral)
            {
                angle += this.GainedOffsetIntegral;
            }
            if (withDeadZone && angle != 0)
            {
                angle += Math.Sign(angle) * this.SteerDeadZone;
            }
            if (withCenterOffset)
            {
                angle += this.SteeringCenterOffset;
            }
            // With a 10° limit, target 3, integral 1, dead zone 2 and centre offset 0.5 give 4,
            // then 6, then 6.5, which is within ±10 and returned.
            return (float)this.TrimSteeringAngle(angle);
        }

        public void ResetGainedOffsetIntegral()
        {
            this.GainedOffsetIntegral = 0;
        }

        /// <summary>
        /// ジャイロの角速度から操舵角を推定します（二輪モデル）。
        /// </summary>
        /// <param name="gyroZ">ヨー角速度 [deg/s]（左旋回が正）</param>
        /// <param name="velocity">速度 [m/s]</param>
        /// <param name="direction">進行方向</param>
        /// <param name="wheelBase">ホイールベース [m]</param>
        /// <returns>操舵角 [deg]（左が正。止まって回っていなければ 0、ホイールベースが正でなければ null）</returns>
        public static double? EstimateSteerAngleFromGyroValue(double gyroZ, double velocity, MobileStatus.DirectionEnum direction, double wheelBase)
        {
            // With no positive wheel base there is no angle to derive, so null is returned.
            if (wheelBase <= 0)
            {
                return null;
            }
            // Bicycle model yaw rate = v·tan(δ)/L, so δ = atan2(L·ω, v): L = 2.5 m, ω = 10°/s and
            // v = 2 m/s give atan2(0.436, 2) ≈ 12.3°; ω and v both 0 give 0.
            var angle = Math.Atan2(wheelBase * gyroZ * Calc.DegreeToRadian, velocity) * Calc.RadianToDegree;
            return direction == MobileStatus.DirectionEnum.Backward ? -angle : angle;
        }

        /// <summary>
        /// 予測した基準点から注視点の距離で最寄りの誘導線に乗る操舵角（純追従）を求め、比例ゲインを掛けます。
        /// 横ずれは積分して GainedOffsetIntegral に足し込みます。
        /// </summary>
        private void UpdateSteeringAngle(double elapsedSeconds)
        {
            // 旋回中は、旋回制御の操舵角を目標にします。
            if (this.IsTurning && this.TurnSteeringAngle.HasValue)
            {
                // A turn angle overrides line following and leaves GainedOffsetIntegral untouched.
                this.SteeringAngle.TargetValue = this.TurnSteeringAngle;
                return;
            }
            // The predicted point and heading from DoTasks are measured, so steering leads the
            // vehicle by AdvanceTime; with no line the target becomes null.
            if (!this.Measure(this.EstimatedRefPoint, this.EstimatedHeading, out var crossTrackError, out var headingOffset, out var quadrant, out _))
            {
                this.SteeringAngle.TargetValue = null;
                return;
            }
            // In quadrant 2 the offset is near 180°, so 180 is removed to get the error against
            // the direction of travel: 175° becomes -5°.
            var travelHeadingError = WrapAngle(headingOffset - (quadrant == 2 ? 180 : 0));
            // Both are floored, at 1 m and 0.1 m, so neither can reach zero in the formula below.
            var sightDistance = Math.Max(this.SightPointOffset, 1.0);
            var wheelBase = Math.Max(this.WheelBase, 0.1);
            var high = this.VariableRateParams && HighSpeedThreshold <= this.MobileStatus.Velocity.L;
            var pGain = (high ? this.SteeringAnglePGainHigh : this.SteeringAnglePGain) * this.SteeringAnglePGainAdjustment;
            var iGain = high ? this.SteeringAngleIGainHigh : this.SteeringAngleIGain;

            // 注視点（誘導線上、sightDistance 先）への向きと機体の向きの差
            var alpha = Math.Atan2(crossTrackError, sightDistance) - travelHeadingError * Calc.DegreeToRadian;
            // Pure pursuit δ = atan(2·L·sin α / Ld): cross-track 1 m, sight 5 m, no heading error
            // and L = 2.5 m give α ≈ 0.197 rad and δ ≈ 11.1°, then scaled by the adjusted P gain;
            // a vehicle right of the line gets a positive, leftward angle.
            var angle = Math.Atan(2 * wheelBase * Math.Sin(alpha) / sightDistance) * Calc.RadianToDegree * pGain;
            if (this.MobileStatus.Direction == MobileStatus.DirectionEnum.Backward)
            {
                angle = -angle;
            }
            this.SteeringAngle.TargetValue = this.TrimSteeringAngle(angle);

            // The integral grows only while moving and is clipped to the steering limit: iGain
            // 0.1, cross-track 1 m and sight 5 m over 0.1 s add 0.1 × 11.31° × 0.1 ≈ 0.11°.
            if (0 < this.MobileStatus.Velocity.L)
            {
                this.GainedOffsetIntegral = this.TrimSteeringAngle(this.GainedOffsetIntegral + iGain * Math.Atan2(crossTrackError, sightDistance) * Calc.RadianToDegree * elapsedSeconds);
            }
        }

        private double TrimSteeringAngle(double angle)
        {
            // A zero or negative limit disables clipping.
            return 0 < this.MaxSteeringAngleOnWorking ? Calc.TrimValue(angle, -this.MaxSteeringAngleOnWorking, this.MaxSteeringAngleOnWorking) : angle;
        }

        #endregion

        /// <summary>
        /// 誘導の基準点（トラクターの基準点、または作業機の中心）
        /// </summary>
        private UtmPoint GetRefPoint()
        {
            var position = this.MobileStatus.Position;
            if (this.RefPointType == AutoDriveRefPointTypeEnum.Implement)
            {
                // The offset's Y axis turns onto the heading, so (0, -3, 0) at heading 90° (west)
                // becomes (3, 0, 0), 3 m east.
                position += Matrix3.RotateAroundAxisZ(this.MobileStatus.Heading * Calc.DegreeToRadian) * this.ImplmentOffset;
            }
            return position;
        }

        /// <summary>
        /// ベクトルの方位（北を 0 として反時計回り、度）
        /// </summary>
        private static double GetDirection(Vector3 v)
        {
            // North (0, 1) gives 0°, west (-1, 0) gives 90° and east (1, 0) gives -90°.
            return Math.Atan2(-v.X, v.Y) * Calc.RadianToDegree;
        }

        private static double WrapAngle(double angle)
        {
            // Maps any angle into (-180, 180]: -190 gives 170, 350 gives -10, and 180 stays 180.
            angle = (angle % 360 + 360) % 360;
            return 180 < angle ? angle - 360 : angle;
        }

        public override void DoTasks(int elapsedTime, IPositionAndAttitudeHandler handler)
        {
            // The base call copies the parent's status and updates the distance before anything
            // here reads the position.
            base.DoTasks(elapsedTime, handler);
            var refPoint = this.GetRefPoint();
            // Velocity is a vector: 2 m/s north with AdvanceTime 0.5 predicts a point 1 m north.
            this.EstimatedRefPoint = refPoint + this.MobileStatus.Velocity * this.AdvanceTime;
            this.EstimatedHeading = this.MobileStatus.Heading;

            // 曲線の参照線は、A 点から B 点を設定するまで走った点を記録します。
            var refLine = this.RefLine;
            if (refLine?.RefLineType == RefLineItem.RefLineTypeEnum.Curved && refLine.RefLineStart != null && refLine.RefLineEndIndex == null && this.MobileStatus.IsActive)
            {
                // Without a previous curve point the distance counts as infinite, so the first
                // point is always added.
                var moved = this.LastCurvePoint.HasValue ? (refPoint - this.LastCurvePoint.Value).L : double.MaxValue;
                if (TrackPointInterval <= moved)
                {
                    refLine.Module.Shape.AddNew(refPoint);
                    this.LastCurvePoint = refPoint;
                }
            }

            // When the current-position measurement fails the errors are zeroed, while Quadrant
            // and RefLineHeading keep their last values.
            if (!this.FindRefLine(out _, out _, out _, out _))
            {
                this.CrossTrackErrorActual = 0;
                this.HeadingOffset = 0;
            }
            // Milliseconds become seconds for the integral, 100 ms giving 0.1 s; this second
            // Measure on the predicted point leaves TargetSearchStartIndex at that point's
            // segment.
            this.UpdateSteeringAngle(elapsedTime / 1000.0);
            // The track records the MobileStatus position, not the guidance point.
            this.AppendTrackPoint();
        }
    }

    /// <summary>
    /// 2022-11-11b 版の自動運転モジュール。設定画面で版を選ぶと、誘導の設定値はこちらに渡されます。
    /// </summary>
    public class AutoDriveModule20221111b : AutoDriveModule
    {
        /// <summary>
        /// Only forwards the service to AutoDriveModule; nothing else is added.
        /// </summary>
        public AutoDriveModule20221111b(IAgriBusNaviService naviService) : base(naviService)
        {
        }
    }
}
