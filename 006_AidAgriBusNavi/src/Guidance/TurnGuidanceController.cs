/*
 * Steers a U-turn from one guidance line to another along two circular arcs joined by a straight
 * segment. StartTurnGuidance fixes the two circle centres and the target line position from the
 * start point, heading, turning radius and the line spacing times SkipPath + 1. CalcSteerAngle
 * first calls DetermineTurnPhase, which classifies the position by its angle around each centre.
 * It then returns a steering command for the current phase, or null when no turn phase applies.
 * StopTurnGuidance clears the state, after which CalcSteerAngle keeps returning null until
 * StartTurnGuidance is called again.
 */
using System;

using Aid.AgriBusCore;
using Aid.GeoInfo;
using Aid.Geometry;

namespace Aid.AgriBusNavi.Guidance
{
    /// <summary>
    /// このクラスは、旋回制御を実現します。
    /// </summary>
    public class TurnGuidanceController
    {
        /// <summary>
        /// In degrees; StartTurnGuidance adds 180 when quadrant is 2, so every later calculation
        /// uses the reversed line direction.
        /// </summary>
        public double RefLineHeading { get; set; }
        public double WheelBase { get; set; }
        public double Radius { get; set; }
        public int SkipPath { get; set; }
        /// <summary>
        /// StraightPath1 and None do not count as turning, even though a turn has been started.
        /// </summary>
        public bool IsTurning { get { return (this.TurnPhase == TurnPhaseEnum.JustBeforeBoundary || this.TurnPhase == TurnPhaseEnum.WithinBoundary || this.TurnPhase == TurnPhaseEnum.JustAfterBoundary); } }
        public AgriBusNaviService NaviService { get; private set; }
        /// <summary>
        /// 旋回方向（左または右）を取得します。
        /// </summary>
        public TurnDirectionEnum TurnDirection { get; private set; }
        /// <summary>
        /// 旋回フェーズを取得します。
        /// </summary>
        public TurnPhaseEnum TurnPhase { get; private set; }
        /// <summary>
        /// 旋回のための回転中心１を取得します。
        /// </summary>
        public UtmPoint C1 { get; private set; }
        /// <summary>
        /// 旋回のための回転中心２を取得します。
        /// </summary>
        public UtmPoint C2 { get; private set; }
        /// <summary>
        /// 渡り基準線上の位置を取得または設定します。
        /// </summary>
        /// <remarks>
        /// 渡り基準線の再取得が必要になるタイミングで渡り基準線の座標を取得する必要があるため、
        /// 本プロパティを用意し更新する。
        /// 本プロパティを更新することにより次の作業基準線の始端座標より外側に座標を更新する。
        /// </remarks>
        public UtmPoint TargetRefLine { get; set; }
        /// <summary>
        ///  TurnGuidanceController クラスの初期化を行います。
        /// </summary>
        public TurnGuidanceController() : base()
        {
            // Settings are read from the shared service instance each time a turn starts or a
            // steer angle is computed.
            this.NaviService = AgriBusNaviService.Instance;
        }
        /// <summary>
        /// 旋回制御を終了します。
        /// </summary>
        public void StopTurnGuidance()
        {
            // With TurnDirection None, DetermineTurnPhase matches neither direction and leaves the
            // phase at None, so CalcSteerAngle returns null.
            this.TurnDirection = TurnDirectionEnum.None;
            this.TurnPhase = TurnPhaseEnum.None;
            this.C1 = UtmPoint.Zero;
            this.C2 = UtmPoint.Zero;
            this.TargetRefLine = UtmPoint.Zero;

        }
        /// <summary>
        /// 旋回制御を開始します。
        /// </summary>
        /// <param name="turnDirection">旋回方向。</param>
        /// <param name="utmPoint">旋回制御開始位置。</param>
        /// <param name="velocity">車両の速度 [m/s]。</param>
        /// <param name="refLineHeading">現在の作業基準方位。</param>
        /// <param name="quadrant">車両が向く旋回方向の象限。</param>
        /// <param name="crossTrackErrorV">侵入ベクトル。</param>
        public void StartTurnGuidance(TurnDirectionEnum turnDirection, UtmPoint utmPoint, double velocity, double refLineHeading, int quadrant, Vector3 crossTrackErrorV)
        {
            // 象限に応じて作業基準方位を反転します。
            RefLineHeading = refLineHeading + (quadrant == 2 ? 180 : 0);
            WheelBase = NaviService.NaviSettings.CurrentAutoSteerSetting.WheelBase;
            Radius = NaviService.NaviSettings.CurrentAutoSteerSetting.TurningRadius;
            SkipPath = NaviService.NaviSettings.CurrentAutoSteerSetting.TurningSkipPath;

            this.TurnDirection = turnDirection;
            // Distance covered in one second; both centres are pushed that far ahead along the
            // line. For example, at 2 m/s they lie 2 m forward of the start point.
            double distancePerSec = velocity * 1.0;

            // In line coordinates the first centre lies one turning radius to the side, signed by
            // (int)TurnDirection, and is rotated into UTM by the line heading.
            Vector3 c1 = new Vector3(Radius * (int)this.TurnDirection * -1.0, distancePerSec, 0);
            this.C1 = utmPoint + Matrix3.RotateAroundAxisZ(RefLineHeading * Aid.Utility.Calc.DegreeToRadian) * c1;

            // The second centre sits one radius short of the target line. For example, with
            // spacing 6 m, SkipPath 1 and radius 4 m, it lies 12 - 4 = 8 m across, while C1 lies 4
            // m across. Subtracting crossTrackErrorV measures C2 and TargetRefLine from the start
            // point shifted by that vector.
            Vector3 c2 = new Vector3(((SkipPath + 1) * NaviService.NaviSettings.CurrentImplementSetting.GuidanceInterval - Radius) * (int)this.TurnDirection * -1.0, distancePerSec, 0);
            this.C2 = utmPoint - crossTrackErrorV + Matrix3.RotateAroundAxisZ(RefLineHeading * Aid.Utility.Calc.DegreeToRadian) * c2;

            // The target line lies (SkipPath + 1) line spacings to the side, with no forward
            // offset.
            Vector3 tr = new Vector3((SkipPath + 1) * NaviService.NaviSettings.CurrentImplementSetting.GuidanceInterval * (int)this.TurnDirection * -1.0, 0, 0);
            this.TargetRefLine = utmPoint - crossTrackErrorV + Matrix3.RotateAroundAxisZ(RefLineHeading * Aid.Utility.Calc.DegreeToRadian) * tr;

        }
        /// <summary>
        /// 旋回制御フェーズを推定します。
        /// </summary>
        /// <param name="utmPoint">
        /// 旋回制御判定をする機械の現在位置。
        /// </param>
        private void DetermineTurnPhase(UtmPoint utmPoint)
        {
            // 始端左回りの円中心
            Vector3 refP1 = Matrix3.RotateAroundAxisZ(-RefLineHeading * Aid.Utility.Calc.DegreeToRadian) * (utmPoint - this.C1);
            float angle1 = (float)(System.Math.Atan2(refP1.Y, refP1.X) * Aid.Utility.Calc.RadianToDegree);
            // 終端名回りの円中心
            Vector3 refP2 = Matrix3.RotateAroundAxisZ(-RefLineHeading * Aid.Utility.Calc.DegreeToRadian) * (utmPoint - this.C2);
            float angle2 = (float)(System.Math.Atan2(refP2.Y, refP2.X) * Aid.Utility.Calc.RadianToDegree);

            // When automatic steering is not On, the turn is cancelled.
            if(this.NaviService.AutoDriveSteerControl == AutoDriveControlCommandEnum.On) {
                switch(this.TurnDirection) {
                    case TurnDirectionEnum.Left:
                    // 終端
                    if(75 <= angle2 && angle2 <= 135) {
                        // The exit arc is checked first, so when the angle ranges overlap the
                        // later phase wins.
                        this.TurnPhase = TurnPhaseEnum.JustAfterBoundary;
                    }
                    // 中間
                    else if(0 < angle2 && angle2 < 90 && 90 < angle1 && angle1 < 180) {
                        this.TurnPhase = TurnPhaseEnum.WithinBoundary;
                    }
                    // 始端
                    else if(0 <= angle1 && angle1 <= 90) {
                        // For a left turn, being at 0 to 90 degrees around C1 means the entry arc.
                        this.TurnPhase = TurnPhaseEnum.JustBeforeBoundary;
                    }
                    else if(-90 < angle1 && angle1 < 0) {
                        // Still on the straight before the entry arc; CalcSteerAngle returns null
                        // here.
                        this.TurnPhase = TurnPhaseEnum.StraightPath1;
                    }
                    else {
                        // A position outside every range ends the turn.
                        this.StopTurnGuidance();
                    }
                    return;
                    case TurnDirectionEnum.Right:
                    // 終端
                    if(45 <= angle2 && angle2 <= 105) {
                        this.TurnPhase = TurnPhaseEnum.JustAfterBoundary;
                    }
                    // 中間
                    else if(90 < angle2 && angle2 < 180 && 0 < angle1 && angle1 < 90) {
                        this.TurnPhase = TurnPhaseEnum.WithinBoundary;
                    }
                    // 始端
                    else if(90 <= angle1 && angle1 <= 180) {
                        this.TurnPhase = TurnPhaseEnum.JustBeforeBoundary;
                    }
                    else if(-180 < angle1 && angle1 < -90) {
                        this.TurnPhase = TurnPhaseEnum.StraightPath1;
                    }
                    else {
                        this.StopTurnGuidance();
                    }
                    return;
                }
            }
            else {
                this.StopTurnGuidance();
            }
        }

        /// <summary>
        /// ステア角を計算します。
        /// </summary>
        /// <param name="refPoint">
        /// ステア角計算の参照位置情報を指定します。
        /// </param>
        /// <param name="heading">
        /// 機械のヘディングを指定します。
        /// </param>
        public double? CalcSteerAngle(UtmPoint refPoint, double heading)
        {
            // Each phase fills only the terms it uses; the rest stay 0, and both error gains are
            // fixed at 1.
            double steerPhase1 = 0;
            double steerHeading = 0;
            double steerCrossTrackError = 0;
            double gainPhase1 = 1;
            double gainPhase2 = 1;

            // The phase is updated from this position before the phase switch below reads it.
            this.DetermineTurnPhase(refPoint);

            switch(this.TurnPhase) {
                case TurnPhaseEnum.JustBeforeBoundary:
                case TurnPhaseEnum.JustAfterBoundary:

                // 旋回制御パラメータの取得
                UtmPoint C = (TurnPhase == TurnPhaseEnum.JustBeforeBoundary) ? this.C1 : this.C2;

                // 旋回制御パラメータの計算
                // P1：旋回ステア角の初期値計算
                steerPhase1 = (Math.Atan(this.WheelBase / this.Radius)) * Aid.Utility.Calc.RadianToDegree * (double)this.TurnDirection;

                // DHを計算
                var subABC = refPoint - C;
                // The centre-to-point angle minus 90, plus 90 signed by direction, gives the arc's
                // tangent heading, and the machine heading is subtracted from it.
                steerHeading = ((float)(-90 + System.Math.Atan2(subABC.Y, subABC.X) * Aid.Utility.Calc.RadianToDegree)) + 90 * (double)this.TurnDirection - heading;
                // Wraps the difference into the range up to 180; for example, 350 becomes -10.
                steerHeading = (steerHeading + 360) % 360;
                steerHeading = (180 < steerHeading) ? steerHeading - 360 : steerHeading;

                // DLを計算
                var vec = refPoint - C;
                // Radial error: for example, 5.3 m from the centre with a 5 m radius gives 0.3
                // signed by direction.
                steerCrossTrackError = (vec.L - this.Radius) * (double)this.TurnDirection;
                break;
                case TurnPhaseEnum.WithinBoundary:
                // On the straight between the arcs there is no feed-forward and no radial term;
                // only the heading error toward the line from C1 to C2 is used.
                steerPhase1 = 0.0;

                // 回転中心間のベクトル
                var subCC = this.C2 - this.C1;
                // 回転中心間の方位からDHを計算
                steerHeading = ((float)(-90 + System.Math.Atan2(subCC.Y, subCC.X) * Aid.Utility.Calc.RadianToDegree)) - heading;
                // The same wrap into the range up to 180 as on the arcs.
                steerHeading = (steerHeading + 360) % 360;
                steerHeading = (180 < steerHeading) ? steerHeading - 360 : steerHeading;
                break;
                // Covers None and StraightPath1; null tells the caller that no turn steering
                // applies.
                default:
                // 処理を中断する。
                return null;
            }

            // ゲイン計算

            return steerPhase1 * NaviService.NaviSettings.CurrentAutoSteerSetting.TurningGain + steerHeading * gainPhase1 + steerCrossTrackError * gainPhase2 + NaviService.NaviSettings.CurrentAutoSteerSetting.DeadZone * (double)this.TurnDirection;
        }
    }
}
