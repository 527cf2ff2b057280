using System;

using Aid.Geometry;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// IMU の取付面とデバイス面から、IMU の軸の値を車体の軸（X:右、Y:前、Z:重力の向き）に直します。
    /// </summary>
    public class ImuDimensionConverter
    {
        public ImuMountingFaceEnum MountingFace { get; set; } = ImuMountingFaceEnum.Floor;

        public ImuDeviceFaceEnum DeviceFace { get; set; } = ImuDeviceFaceEnum.Top;

        /// <summary>
        /// IMU の軸の値を車体の軸に直します。取付面が重力を受ける軸を Z に、デバイス面が Z 周りの向きを決めます。
        /// </summary>
        public Vector3 Convert(Vector3 v)
        {
            Vector3 m;
            switch (this.MountingFace)
            {
                case ImuMountingFaceEnum.Ceiling: m = new Vector3(-v.X, v.Y, -v.Z); break;
                case ImuMountingFaceEnum.Back: m = new Vector3(v.X, -v.Z, v.Y); break;
                case ImuMountingFaceEnum.Front: m = new Vector3(v.X, v.Z, -v.Y); break;
                case ImuMountingFaceEnum.Right: m = new Vector3(-v.Z, v.Y, v.X); break;
                case ImuMountingFaceEnum.Left: m = new Vector3(v.Z, v.Y, -v.X); break;
                default: m = v; break;
            }
            switch (this.DeviceFace)
            {
                case ImuDeviceFaceEnum.Bottom: return new Vector3(-m.X, -m.Y, m.Z);
                case ImuDeviceFaceEnum.Right: return new Vector3(m.Y, -m.X, m.Z);
                case ImuDeviceFaceEnum.Left: return new Vector3(-m.Y, m.X, m.Z);
                default: return m;
            }
        }

        /// <summary>
        /// 静止時の加速度（重力）から取付姿勢（ピッチ、ロール、度）を求めます。
        /// </summary>
        public Attitude CalcAttitude(Vector3 accel)
        {
            var g = this.Convert(accel);
            var roll = Math.Atan2(-g.X, g.Z) * (180d / Math.PI);
            var pitch = Math.Atan2(g.Y, g.Z) * (180d / Math.PI);
            return new Attitude(pitch, roll, 0);
        }
    }
}
