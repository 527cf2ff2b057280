/*
 * Maps IMU axes onto vehicle axes with a 3x3 matrix built from the mounting face and the device
 * face, applies it to vectors, and derives pitch and roll from a resting accelerometer reading.
 * The matrix is rebuilt on every read, so a changed face takes effect on the next Convert or
 * CalcAttitude.
 */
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
        /// IMU の軸から車体の軸への変換行列。取付面が重力を受ける軸を Z に、デバイス面が Z 周りの向きを決めます。
        /// </summary>
        public Matrix3 DimensionConversionMatrix
        {
            get
            {
                Matrix3 mounting;
                // Floor and any unlisted face give the identity matrix; Ceiling, for example, maps
                // (x, y, z) to (-x, y, -z).
                switch (this.MountingFace)
                {
                    case ImuMountingFaceEnum.Ceiling: mounting = new Matrix3(-1, 0, 0, 0, 1, 0, 0, 0, -1); break;
                    case ImuMountingFaceEnum.Back: mounting = new Matrix3(1, 0, 0, 0, 0, -1, 0, 1, 0); break;
                    case ImuMountingFaceEnum.Front: mounting = new Matrix3(1, 0, 0, 0, 0, 1, 0, -1, 0); break;
                    case ImuMountingFaceEnum.Right: mounting = new Matrix3(0, 0, -1, 0, 1, 0, 1, 0, 0); break;
                    case ImuMountingFaceEnum.Left: mounting = new Matrix3(0, 0, 1, 0, 1, 0, -1, 0, 0); break;
                    default: mounting = Matrix3.Identity; break;
                }
                switch (this.DeviceFace)
                {
                    // The device turn multiplies from the left, so it is applied after the
                    // mounting. Bottom negates X and Y, and Top or an unlisted face adds nothing.
                    case ImuDeviceFaceEnum.Bottom: return new Matrix3(-1, 0, 0, 0, -1, 0, 0, 0, 1) * mounting;
                    case ImuDeviceFaceEnum.Right: return new Matrix3(0, 1, 0, -1, 0, 0, 0, 0, 1) * mounting;
                    case ImuDeviceFaceEnum.Left: return new Matrix3(0, -1, 0, 1, 0, 0, 0, 0, 1) * mounting;
                    default: return mounting;
                }
            }
        }

        /// <summary>
        /// IMU の軸の値を車体の軸に直します。
        /// </summary>
        public Vector3 Convert(Vector3 v)
        {
            return this.DimensionConversionMatrix * v;
        }

        /// <summary>
        /// 静止時の加速度（重力）から取付姿勢（ピッチ、ロール、度）を求めます。
        /// </summary>
        public Attitude CalcAttitude(Vector3 accel)
        {
            var g = this.Convert(accel);
            // Example: a converted reading of (0, 1, 1) gives roll 0 and pitch 45 degrees; the
            // heading stays 0 because gravity carries none.
            var roll = Math.Atan2(-g.X, g.Z) * (180d / Math.PI);
            var pitch = Math.Atan2(g.Y, g.Z) * (180d / Math.PI);
            return new Attitude(pitch, roll, 0);
        }
    }
}
