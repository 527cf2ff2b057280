/*
 * Reads the device's first gyroscope and first accelerometer through SensorManager and keeps their
 * latest values for other code to poll. Start registers this object as the listener for both
 * sensors at game rate. OnSensorChanged stores acceleration in units of g and angular rate in
 * degrees per second. It also keeps a running per-axis sum of rate times interval, giving
 * accumulated degrees. Stop unregisters the listener and zeroes every reading and all integration
 * state, so the next Start begins a fresh integral.
 */
using Aid.Geometry;
using Android.Content;
using Android.Hardware;
using Android.Runtime;
using System;
using System.Linq;

namespace Aid.AgriBusNavi
{
    public class InternalImuManager : Java.Lang.Object, ISensorEventListener
    {
        private Context Context { get; set; } = null!;

        private SensorManager? SensorManager { get; set; } = null;

        /// <summary>
        /// Guards Start so that a second call does not register the listener twice; Stop clears it.
        /// </summary>
        public bool Registerd { get; set; } = false;

        private Sensor? GyroSensor { get; set; } = null;

        private Sensor? AccSensor { get; set; } = null;

        /// <summary>
        /// Set by Start when either sensor type is missing, while the other sensor may still be
        /// registered.
        /// </summary>
        public bool SenserUnAvailable { get; set; } = false;


        #region データ

        /// <summary>
        /// Acceleration divided by standard gravity, so a reading of 9.80665 m/s² on an axis
        /// becomes 1.0.
        /// </summary>
        public Vector3 AccelRaw { get; set; } = Vector3.Zero;



        private const double Gravity = 9.80665d;
        public Attitude GyroRaw { get; set; } = Attitude.Zero;

        // Integration Related Work
        private double GyroIntegralRawX { get; set; } = 0d;
        private double GyroIntegralRawY { get; set; } = 0d;
        private double GyroIntegralRawZ { get; set; } = 0d;
        /// <summary>
        /// Degrees turned on each axis since the first gyro event after Start or Stop.
        /// </summary>
        public Attitude GyroIntegralRaw { get; set; } = Attitude.Zero;
        /// <summary>
        /// Nanosecond timestamp of the previous gyro event. A value of 0 means there is none yet,
        /// which skips integration for the first event.
        /// </summary>
        private long LastTimeStamp { get; set; } = 0;
        #endregion

        public Attitude MountingAttitude { get; set; }


        public InternalImuManager ( Context context )
        {
            Context = context!;
        }

        /// <summary>
        /// デバイス内蔵ジャイロセンサー開始
        /// </summary>
        public void Start ( )
        {
            if ( Registerd )
                return;

            // GetSystemService returns a Java object, which is cast here to SensorManager.
            SensorManager = (SensorManager)Context.GetSystemService ( global::Android.Content.Context.SensorService )!;

            if ( SensorManager == null)
                return;

            // Only the first listed sensor of each type is used.
            var auditList = SensorManager.GetSensorList ( SensorType.Gyroscope);
            if ( 0 < auditList.Count)
            {
                GyroSensor = auditList[ 0];
                SensorManager.RegisterListener ( this, GyroSensor, SensorDelay.Game ); // Game 50Hz
            }
            else
            {
                GyroSensor = null;
            }

            auditList = SensorManager.GetSensorList ( SensorType.Accelerometer );
            if ( 0 < auditList.Count )
            {
                AccSensor = auditList[ 0 ];
                SensorManager.RegisterListener ( this, AccSensor, SensorDelay.Game ); // Game 50Hz
            }
            else
            {
                AccSensor = null;
            }

            if ( GyroSensor == null || AccSensor == null )
                SenserUnAvailable = true;

            Registerd = true;

        }

        /// <summary>
        /// デバイス内蔵ジャイロセンサー終了
        /// </summary>
        public void Stop ( )
        {

            // Resetting LastTimeStamp to 0 keeps the first event after a restart from being
            // integrated over the whole paused interval.
            SensorManager?.UnregisterListener ( this );
            Registerd = false;
            GyroSensor = null;
            AccSensor = null;
            AccelRaw = Vector3.Zero;
            GyroRaw = Attitude.Zero;
            GyroIntegralRaw = Attitude.Zero;
            GyroIntegralRawX = 0d;
            GyroIntegralRawY = 0d;
            GyroIntegralRawZ = 0d;
            LastTimeStamp = 0;
        }





        #region Implement ISensorEventListener
        void ISensorEventListener.OnAccuracyChanged ( Sensor? sensor, [GeneratedEnum] SensorStatus accuracy )
        {
        }

        void ISensorEventListener.OnSensorChanged(SensorEvent? e) 
        {
            // A null event or sensor is not expected here.
            switch(e!.Sensor!.Type)
            {
                case SensorType.Accelerometer:
                    {
                        // Dividing each axis by Gravity turns m/s² into g.
                        double x = e.Values![ 0 ] / Gravity;
                        double y = e.Values[1] / Gravity;
                        double z = e.Values[2] / Gravity;
                        AccelRaw = new Vector3 ( x, y, z );
                    }
                    break;
                case SensorType.Gyroscope:
                    {
                        // Event timestamps are in nanoseconds; the interval keeps fractional
                        // milliseconds, e.g. 20,999,999 ns gives 20.999999 ms.
                        double elapsedTimeMillisec = ( e.Timestamp - LastTimeStamp ) / 1000000d;
                        // Android reports rad/s, and multiplying by 180/π gives deg/s, so 1 rad/s
                        // becomes about 57.3 deg/s.
                        double x = e.Values![ 0 ] * 180d / Math.PI;
                        double y = e.Values[ 1 ] * 180d / Math.PI;
                        double z = e.Values[ 2 ] * 180d / Math.PI;
                        GyroRaw = new Attitude ( x, y, z );
                        if ( LastTimeStamp != 0 )
                        {
                            // Adds rate times the interval in seconds; for example, 90 deg/s over
                            // 20 ms adds 1.8 degrees.
                            GyroIntegralRawX += x * elapsedTimeMillisec / 1000d;
                            GyroIntegralRawY += y * elapsedTimeMillisec / 1000d;
                            GyroIntegralRawZ += z * elapsedTimeMillisec / 1000d;
                            GyroIntegralRaw = new Attitude ( GyroIntegralRawX, GyroIntegralRawY, GyroIntegralRawZ );
                        }
                        LastTimeStamp = e.Timestamp;
                    }
                    break;
            }
        }
        #endregion
    }

}
