/*
 * When the tractor module has no parent, it pulls the estimator's position and attitude into its
 * MobileStatus before running the base tasks. It also holds bounded remote commands for gear,
 * speed and steering.
 */
using Aid.Geometry;
using Aid.Utility;

namespace Aid.AgriBusNavi.Guidance
{
    /// <summary>
    /// トラクターのモジュールです。位置・姿勢の推定機能から状態を受け取ります。
    /// シミュレーション用のものは、自動運転の指令（ギア、速度、操舵角）を遠隔操作の値として保持します。
    /// </summary>
    public class TractorModule : MobileModule
    {
        public bool IsInSimulationMode { get; set; }

        /// <summary>
        /// 遠隔操作のギア（-1:後進、0:中立、1:前進）
        /// </summary>
        public ControllingValue<int> DirectionRemote { get; } = new ControllingValue<int>(-1, 1);

        /// <summary>
        /// 遠隔操作の速度 [m/s]
        /// </summary>
        public ControllingValue<float> VehicleSpeedRemote { get; } = new ControllingValue<float>(-10f, 10f);

        /// <summary>
        /// 遠隔操作の操舵角 [deg]
        /// </summary>
        public ControllingValue<double> SteeringAngleRemote { get; } = new ControllingValue<double>(-90, 90);

        public override void DoTasks(int elapsedTime, IPositionAndAttitudeHandler handler)
        {
            // Only a module without a parent reads the estimator, with a zero reference offset. A
            // child module or a null handler skips this step.
            if (this.ParentMobileModule == null && handler != null)
            {
                handler.UpdateMobileStatus(this.MobileStatus, Vector3.Zero);
            }
            base.DoTasks(elapsedTime, handler);
        }
    }
}
