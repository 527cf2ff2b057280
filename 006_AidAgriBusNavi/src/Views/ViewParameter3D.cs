/*
 * Holds the 3D camera state for the map: a target point, a camera point and four animated values
 * for reference direction, camera rotation, distance and elevation. Each setter starts a linear
 * animation from the value now shown to the new one, so the getters return in-between values while
 * it runs. Angles take the shorter way round. Distance and elevation are clamped, and their set
 * values are saved to shared preferences and restored at construction. UpdateFromTarget derives
 * the camera from the target, and UpdateFromCamera derives the target from the camera, both in
 * render units scaled by PixelPerMeter.
 */
using Android.Content;
using Android.Graphics;
using Aid.GeoInfo;
using Aid.GeoInfo.View;
using Aid.Geometry;
using Aid.Utility;

namespace Aid.AgriBusNavi.Views
{
	public class ViewParameter3D
	{
        /// <summary>
        /// Each animation holds exactly one element, added in the constructor; every setter
        /// rewrites that element's start and end values.
        /// </summary>
        private Animation<double> _CameraRotationAnimation = new Animation<double>();
        private Animation<double> _CameraDistanceAnimation = new Animation<double>();
        private Animation<double> _CameraElevationAnimation = new Animation<double>();
        private Animation<double> _RefDirectionAnimation = new Animation<double>();

        public double RefDirection
        {
            // The animated value is not kept within 0–360, so % 360 folds it back. C# keeps the
            // sign of the dividend, so −10 stays −10 instead of becoming 350.
            get => _RefDirectionAnimation.GetValue() % 360;
            set
            {
                double startValue = _RefDirectionAnimation.GetValue();
                // Shortest turn from the value now shown. Example: start 350, new value 10 gives
                // (10 − 350 + 540) % 360 − 180 = 20, so the end is 370 and the getter reads 10
                // once the animation ends. Start 10, new value 350 gives 880 % 360 − 180 = −20, so
                // the end is −10.
                double diff = (value - startValue + 540) % 360 - 180;
                // Folds results outside (−180, 180], which occur when the sum above is negative.
                if (diff > 180)
                {
                    diff -= 360;
                }
                else if (diff<=-180)
                {
                    diff += 360;
                }

                double endValue = startValue + diff;
                if (180 < System.Math.Abs(diff)) //180°以上回転する場合は回り方を逆にする
                {
                    endValue += -1 * System.Math.Sign(diff) * 360;
                }

                // The animation restarts from the value currently shown, so a new target set
                // mid-turn continues from there instead of jumping.
                _RefDirectionAnimation[0].StartValue = startValue;
                _RefDirectionAnimation[0].EndValue = endValue;
                _RefDirectionAnimation.ResetRefTimerCount();
            }
        }

        private static double NormalizeAngle(double angle)
        {
            return (angle % 360 + 360) % 360;
        }

        public double CameraRotation
        {
            get => _CameraRotationAnimation.GetValue() % 360;
            set
            {
                double startValue = _CameraRotationAnimation.GetValue();
                // Same shortest-turn rule as RefDirection. Example: start 0, new value 270 gives
                // diff −90 and end −90, so the camera turns 90° back instead of 270° forward.
                double diff = (value - startValue + 540) % 360 - 180;
                if (diff > 180)
                {
                    diff -= 360;
                }
                else if (diff <= -180)
                {
                    diff += 360;
                }

                double endValue = startValue + diff;
                if (180 < System.Math.Abs(diff)) //180°以上回転する場合は回り方を逆にする
                {
                    endValue += -1 * System.Math.Sign(diff) * 360;
                }

                _CameraRotationAnimation[0].StartValue = startValue;
                _CameraRotationAnimation[0].EndValue = endValue;
                _CameraRotationAnimation.ResetRefTimerCount();
            }
        }

        public double CameraDistance
        {
            get => _CameraDistanceAnimation.GetValue();
            set
            {
                var startValue = _CameraDistanceAnimation.GetValue();
                // The distance is clamped to 5–5000 for the animation, but the unclamped value is
                // saved. For example, 6000 animates to 5000 and is stored as 6000, which is
                // clamped again when First reads it back. Each set commits the preferences
                // synchronously.
                var endValue = Calc.TrimValue(value,
                    MinCameraDistance, MaxCameraDistance);

                _CameraDistanceAnimation[0].StartValue = startValue;
                _CameraDistanceAnimation[0].EndValue = endValue;
                _CameraDistanceAnimation.ResetRefTimerCount();

                var prefs = AgriBusNaviApplication.Instance.GetSharedPreferences(
                    SharedPreferencesName, FileCreationMode.Private);
                prefs?.Edit()?.PutFloat(KeyDistance, (float)value)?.Commit();
            }
        }

        public double CameraElevation
        {
            get => _CameraElevationAnimation.GetValue();
            set
            {
                var startValue = _CameraElevationAnimation.GetValue();
                // Elevation is clamped to 0–80 degrees; at 0 the camera sits on the +Z axis above
                // the target (see UpdateFromTarget). The unclamped value is saved, as with
                // distance.
                var endValue = Calc.TrimValue(value,
                    MinCameraElevation, MaxCameraElevation);

                _CameraElevationAnimation[0].StartValue = startValue;
                _CameraElevationAnimation[0].EndValue = endValue;
                _CameraElevationAnimation.ResetRefTimerCount();

                var prefs = AgriBusNaviApplication.Instance.GetSharedPreferences(
                    SharedPreferencesName, FileCreationMode.Private);
                prefs?.Edit()?.PutFloat(KeyElevation, (float)value)?.Commit();
            }
        }
        #region Shared Preferences

        public const string SharedPreferencesName = "com.agri_info_design.AgriBusNavi_viewParameter3D";
        public const string KeyDistance = "Distance";
        public const string KeyElevation = "Elevation";

        #endregion

        public const double DefaultRefDirection = 0;
        public const double MinCameraDistance = 5;
        public const double MaxCameraDistance = 5000;
		public const double DefaultCameraDistance = 50;
        public const double FirstCameraDistance = 200;
        public const double MinCameraElevation = 0;
		public const double MaxCameraElevation = 80;
		public const double DefaultCameraElevation = 50;
        public const double FirstCameraElevation = 0;
        public const double DefaultCameraRotation = 0;
        public const double DefaultCenterHightRatio = .5;

        public UtmPoint TargetUtmPoint { get; set; } = UtmPoint.Zero;
        public UtmPoint CameraUtmPoint { get; set; } = UtmPoint.Zero;
		public double CenterHightRatio { get; set; }

		public ViewParameter3D()
		{
            // Each animation starts at its default with a single linear element of duration 500.
            // These elements must exist before the setters run below, because they all read and
            // write element [0].
            _CameraRotationAnimation.Add(AnimationElement.GetLinearAnimationDouble(
                DefaultCameraRotation, DefaultCameraRotation, 500));
            _CameraDistanceAnimation.Add(AnimationElement.GetLinearAnimationDouble(
                DefaultCameraDistance, DefaultCameraDistance, 500));
            _CameraElevationAnimation.Add(AnimationElement.GetLinearAnimationDouble(
                DefaultCameraElevation, DefaultCameraElevation, 500));
            _RefDirectionAnimation.Add(AnimationElement.GetLinearAnimationDouble(
                DefaultRefDirection, DefaultRefDirection, 500));

            TargetUtmPoint = UtmPoint.Zero;
            RefDirection = DefaultRefDirection;
            CameraUtmPoint = UtmPoint.Zero;
            CenterHightRatio = DefaultCenterHightRatio;
            // Because the animations start at the defaults, the saved distance and elevation are
            // animated in from 50 and 50.
            First();
        }

        #region UIによる変更
        public void MoveCameraRotarion(double offset)
        {
            // The offset is added to the end value, so repeated rotations add up; the setter then
            // picks the shortest turn from the angle now shown.
            double endValue = _CameraRotationAnimation[0].EndValue + offset;
            CameraRotation = endValue;
        }

        public void MoveCameraDistance(double offset)
        {
            // Offsets build on the end value rather than the displayed one, so fast repeated
            // gestures accumulate. For example, an end of 100 with +20 applied twice gives 140
            // even before the first animation finishes.
            double endValue = _CameraDistanceAnimation[0].EndValue + offset;
            // Clamping here also keeps the saved preference inside 5–5000, unlike a direct
            // CameraDistance assignment.
            endValue = Calc.TrimValue(endValue, MinCameraDistance, MaxCameraDistance);
            CameraDistance = endValue;
        }

        public void MoveCameraElevation(double offset)
        {
            double endValue = _CameraElevationAnimation[0].EndValue + offset;
            // Clamping here also keeps the saved preference inside 0–80.
            endValue = Calc.TrimValue(endValue, MinCameraElevation, MaxCameraElevation);
            CameraElevation = endValue;
        }
        #endregion


        #region 視点の初期化

        /// <summary>
        /// 視点を初期化します
        /// </summary>
        private void First()
        {
            var prefs = AgriBusNaviApplication.Instance.GetSharedPreferences(
                SharedPreferencesName, FileCreationMode.Private);
            // Saved values are read back as floats, and the defaults are used when nothing is
            // stored or the preferences object is null.
            CameraDistance = prefs?.GetFloat(KeyDistance, (float)DefaultCameraDistance)
                ?? DefaultCameraDistance;
            CameraElevation = prefs?.GetFloat(KeyElevation, (float)DefaultCameraElevation)
                ?? DefaultCameraElevation;
            CameraRotation = DefaultCameraRotation;
        }

        /// <summary>
        /// 視点をデフォルト設定に戻します。
        /// </summary>
        public void Reset()
        {
            // Going through the setters also saves the defaults to preferences and animates back
            // to them.
            CameraDistance = DefaultCameraDistance;
            CameraElevation = DefaultCameraElevation;
            CameraRotation = DefaultCameraRotation;
        }
        #endregion

        /// <summary>
        /// UtmPointをViewParameter上の座標に変換します。
        /// </summary>
        /// <param name="param"></param>
        /// <param name="utmPoint"></param>
        /// <returns></returns>
        public Vector3 GetRenderingPoint(GeoInfo.View.ViewParameter param, UtmPoint utmPoint)
        {
            // Example: a point 10 m east of RefUtmPoint at 2 px per metre becomes X = 20.
            return (utmPoint - param.RefUtmPoint) * param.PixelPerMeter;
        }

        /// <summary>
        /// ターゲットの座標からカメラの座標を更新します
        /// </summary>
        /// <param name="param">参照する 2D 用パラメーター</param>
        /// <param name="targetPoint">対象物の座標</param>
        /// <param name="cameraPosition">カメラの配置する座標。get 文は参照渡しで返却します。</param>
        /// <param name="cameraUp">カメラの仰角。get 文は参照渡しで返却します。</param>
        public void UpdateFromTarget(GeoInfo.View.ViewParameter param, out Vector3 targetPoint, out Vector3 cameraPosition, out Vector3 cameraUp)
        {
            cameraUp = new Vector3(0, 1, 0);

            // 対象の UTM 座標を平面直角座標に変換し、基準点を引いた後に、画像上の長さに変換している
            targetPoint = TargetUtmPoint - param.RefUtmPoint;
            targetPoint = targetPoint * param.PixelPerMeter;

            // カメラ座標のベースを指定、その後基準点を引いた座標に変換
            cameraPosition = new Vector3(0, 0, CameraDistance * param.PixelPerMeter);
            // mat = Rz(rotation + ref direction) · Rx(elevation), so a vector is tilted by the
            // elevation first and turned second. Example: distance 50 at 2 px/m with elevation 0
            // gives the base (0, 0, 100), which the matrix leaves unchanged, so the camera sits
            // 100 units straight above the target.
            Matrix3 mat = Matrix3.RotateAroundAxisZ((CameraRotation + RefDirection) * (System.Math.PI / 180)) *
                Matrix3.RotateAroundAxisX(CameraElevation * (System.Math.PI / 180));

            // カメラの回転行列を用いて、targetPoint を中心に回転する
            Vector3 tmp = mat * cameraPosition;
            // tmp is in render units, so it is scaled back to metres before it is added to the
            // UTM target.
            cameraPosition = targetPoint + tmp;

            //ターゲットのUtmPointからカメラ座標のオフセット
            CameraUtmPoint = TargetUtmPoint + tmp * (1d / param.PixelPerMeter);

            // カメラアップベクトルのベースを指定、その後、カメラの回転行列を用いて変換
            cameraUp = mat * cameraUp;
        }

        /// <summary>
        /// カメラの座標からターゲットの座標を更新します
        /// </summary>
        /// <param name="param">参照する 2D 用パラメーター</param>
        /// <param name="targetPoint">対象物の座標。get 文は参照渡しで返却します。</param>
        /// <param name="cameraPosition">カメラの配置する座標</param>
        /// <param name="cameraUp">カメラの仰角</param>
        public void UpdateFromCamera(GeoInfo.View.ViewParameter param, out Vector3 targetPoint, out Vector3 cameraPosition, out Vector3 cameraUp)
        {
            cameraUp = new Vector3(0, 1, 0);

            // カメラの UTM 座標を基準点を引いた後に、画像上の長さに変換
            cameraPosition = CameraUtmPoint - param.RefUtmPoint;
            cameraPosition = cameraPosition * param.PixelPerMeter;

            // カメラ座標のベースを指定
            targetPoint = new Vector3(0, 0, CameraDistance * param.PixelPerMeter);
            Matrix3 mat = Matrix3.RotateAroundAxisZ((CameraRotation + RefDirection) * (System.Math.PI / 180)) *
                Matrix3.RotateAroundAxisX(CameraElevation * (System.Math.PI / 180));

            // ターゲットの更新。カメラの回転行列を用いて、カメラの座標から変換する
            Vector3 tmp = -1d * mat * targetPoint;
            targetPoint = cameraPosition + tmp;

            //TargetUtmPointの更新。
            TargetUtmPoint = CameraUtmPoint + tmp * (1d / param.PixelPerMeter);

            // カメラアップベクトルのベースを指定、その後、カメラの回転行列を用いて校正
            cameraUp = mat * cameraUp;
        }
    }
}
