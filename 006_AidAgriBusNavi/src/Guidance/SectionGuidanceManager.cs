/*
 * Keeps double-buffered data for section control. UpdateTrackPointCache walks the recorded track
 * from its newest point backwards. Each pair of consecutive working points near the machine
 * becomes a four-vertex strip polygon in the write buffer, and the buffer is then published under
 * a lock. UpdateSectionStatus copies the published strips and lays the current working width as a
 * two-point segment across the machine heading. It turns the parts of that segment lying inside
 * strips into ratio ranges in [0, 1], left end to right end, and marks as Off each section wholly
 * inside such a range. It publishes that result into the second pair of buffers the same way.
 * UpdateSectionStatus finds strips only after at least one UpdateTrackPointCache call has been
 * published.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Aid.AgriBusCore;
using Aid.GeoInfo;
using Aid.Geometry;
using Aid.Utility;

using Range = Aid.Utility.Range;

namespace Aid.AgriBusNavi.Guidance
{
    /// <summary>
    /// 区画化制御を行うためのクラスです。
    /// </summary>
    public class SectionGuidanceManager
    {
        /// <summary>
        /// セクション数の最小値を表す定数値を取得します。
        /// </summary>
        public const int MinSections = 1;

        /// <summary>
        /// セクション数の最大値を表す定数値を取得します。
        /// </summary>
        public const int MaxSections = 64;

        /// <summary>
        /// GuidanceController の参照を取得または設定します。
        /// </summary>
        private GuidanceController GuidanceController
        { //getter/setter
            get;
            set;
        } // GuidanceController

        /// <summary>
        /// ImplementModule の参照を取得または設定します。
        /// </summary>
        private ImplementModule ImplementModule
        { //getter/setter
            get;
            set;
        } // ImplementModule

        /// <summary>
        /// NaviImplementSettingsDocument の参照を取得します。
        /// </summary>
        public NaviImplementSettingsDocument ImplementSettings
        { //getter
            get;
            private set;
        } // ImplementSettings

        /// <summary>
        /// 現在書き込み状態にない軌跡点重複判定情報領域へのポインタを取得または設定します。
        /// </summary>
        public TrackPointCache CurrentTrackPointCache
        { //getter/setter
            // The read-side track cache: UpdateSectionStatus copies its List and RefUtmPoint under
            // TrackPointBoundaryListSyncRoot, and UpdateTrackPointCache repoints it to the other
            // buffer after each rebuild.
            get;
            set;
        } // CurrentTrackPointCache

        /// <summary>
        /// 現在書き込み状態にある軌跡点重複判定情報領域へのポインタを取得または設定します。
        /// </summary>
        private TrackPointCache UpdatingTrackPointCache
        { //getter/setter
            // The write-side track cache; it is always the element of TrackPointCacheList that
            // CurrentTrackPointCache is not, so it can be rebuilt while readers use the other one.
            get;
            set;
        } // UpdatingTrackPointCache

        /// <summary>
        /// 軌跡点重複判定情報データの配列を取得します。
        /// </summary>
        private TrackPointCache[] TrackPointCacheList { //getter
            // Exactly two caches, both created in the constructor; the cursor 0 or 1 picks which
            // one is published.
            get;
        } = new TrackPointCache[2];

        /// <summary>
        /// TrackPointBoundaryListCursor´が指す要素を保護するオブジェクトを取得または設定します。
        /// </summary>
        private object TrackPointBoundaryListSyncRoot = new object();

        /// <summary>
        /// 軌跡点重複判定情報配列リストの宣言位置を示すカーソルを取得または設定します。
        /// </summary>
        private int TrackPointBoundaryListCursor;

        /// <summary>
        /// 現在書き込み状態にない区画制御情報領域へのポインタを取得または設定します。
        /// </summary>
        public SectionControlData CurrentSectionControlData
        { //getter
            get;
            private set; // CurrentSectionControlData
        } // CurrentSectionControlData

        /// <summary>
        /// 現在書き込み状態にある区画制御情報データへのポインタを取得または設定します。
        /// </summary>
        private SectionControlData UpdatingSectionControlData
        { //getter/setter
            get;
            set;
        } // UpdatingSectionControlData

        /// <summary>
        /// 区画制御情報データの配列を取得します。
        /// </summary>
        private SectionControlData[] SectionControlDataList { //getter
            get;
        } = new SectionControlData[2];

        /// <summary>
        /// SectionStatusListCursor´が指す要素を保護するオブジェクトを取得または設定します。
        /// </summary>
        private object SectionStatusSyncRoot { //getter/setter
            // Guards the swap of CurrentSectionControlData and UpdatingSectionControlData at the
            // end of UpdateSectionStatus.
            get;
            set;
        } = new object(); // SectionStatusSyncRoot

        /// <summary>
        /// 区画状態配列リストの宣言位置を示すカーソルを取得または設定します。
        /// </summary>
        private volatile int SectionStatusListCursor;

        /// <summary>
        /// 機械にとっての作業幅形状を取得します。
        /// </summary>
        private VectorizedPolyline WorkingWidthShape { //getter
            // A two-vertex polyline holding the working width's left end (index 0) and right end
            // (index 1), reused on every UpdateSectionStatus call.
            get;
        } = new VectorizedPolyline();

        /// <summary>
        /// SectionGuidanceManager クラスの既定のコンストラクタです。
        /// </summary>
        /// <param name="guidanceController">
        /// GuidanceController のインスタンスを指定します。
        /// </param>
        /// <param name="implementSettings">
        /// NaviImplementSettingsDocument のインスタンスを指定します。
        /// </param>
        public SectionGuidanceManager(GuidanceController guidanceController, NaviImplementSettingsDocument implementSettings)
        {
            // メンバ変数を初期化します。
            this.GuidanceController = guidanceController ?? throw new ArgumentNullException();
            // ImplementModule is read from the controller once here, so later calls keep using
            // this module even if the controller's reference changes.
            this.ImplementModule = this.GuidanceController.ImplementModule;
            this.ImplementSettings = implementSettings;

            // Cache 0 starts as the published, empty one and cache 1 as the first to be written.
            this.TrackPointCacheList[0] = new TrackPointCache();
            this.TrackPointCacheList[1] = new TrackPointCache();
            this.CurrentTrackPointCache = this.TrackPointCacheList[0];
            this.UpdatingTrackPointCache = this.TrackPointCacheList[1];

            this.SectionControlDataList[0] = new SectionControlData();
            this.SectionControlDataList[1] = new SectionControlData();
            this.CurrentSectionControlData = this.SectionControlDataList[0];
            this.UpdatingSectionControlData = this.SectionControlDataList[1];

            // SectionGuidanceManager のインスタンスを初期化します。
            this.WorkingWidthShape.Add(UtmPoint.Zero);
            // Creates slots 0 and 1 of WorkingWidthShape; UpdateSectionStatus only overwrites
            // these with SetUtmPointAt and never adds vertices.
            this.WorkingWidthShape.Add(UtmPoint.Zero);
        } // SectionGuidanceManager()

        /// <summary>
        /// 軌跡点の重複判定キャッシュデータを更新します。
        /// </summary>
        /// <param name="diffMeter">
        /// 移動距離増分 [m] を指定します。
        /// </param>
        public void UpdateTrackPointCache(double diffMeter)
        { //method
            /// 事前処理を行います。
            this.UpdatingTrackPointCache.List.Clear();
            // A null boundary means no strip is open, so the first working point found starts a
            // new one.
            this.UpdatingTrackPointCache.CurrentTrackPointBoundary = null;

            /// 機械位置情報を取得し、基準点情報を更新します。
            UtmPoint refPoint = this.ImplementModule.MobileStatus.Position;
            // Z is zeroed so that the reference point, the distance test and the strip corners are
            // all horizontal.
            refPoint.Z = 0.0;

            // The machine position becomes the reference point of this cache; the strips built
            // below are created with the same point.
            UpdatingTrackPointCache.UpdateRefUtmPoint(refPoint);

            /// 軌跡記録処理モジュールを取得します。
            GeoInfoModule trackModule = this.GuidanceController.TaskRecorderModule.TrackModule;
            // Without a track module the write buffer stays cleared and is not published, so
            // readers keep the previous cache.
            if(trackModule == null) {
                return;
            } // if

            /// 軌跡形状を取得します。
            Shape trackShape = trackModule.Shape;
            // A strip needs two points, so shorter tracks return early, before publication.
            if(trackShape.Count < 2) {
                return;
            } // if

            /// 終端軌跡点の値が2未満の場合は処理を終了します。
            int endTrackPointIndex = trackShape.Count;
            if(endTrackPointIndex < 2) {
                return;
            } // if

            /// 排他処理を行います。
            lock(trackShape.GeoPointRemovingSyncRoot) {
                // Walks from the newest point to the oldest with an index bound taken from Count.
                // It runs inside the shape's GeoPointRemovingSyncRoot lock.
                for(int i = endTrackPointIndex - 1; 0 <= i; i--) {
                    /// 軌跡点情報を取得します。
                    GeoPoint trackPoint = trackShape[i];

                    /// 作業中でない場合はスキップします。
                    if(trackShape.GetNumericAttributeValue(trackPoint, this.GuidanceController.IsWorkingInfo) == 0) {
                        // A point recorded while not working ends the current strip, so strips
                        // never bridge across non-working points.
                        this.SkipPoint();
                        continue;
                    } // if

                    /// 車輪認識位置からの水平位置距離差を取得します。
                    Vector3 diff = refPoint - trackPoint.UtmPoint;
                    // Only horizontal distance is compared with diffMeter.
                    diff.Z = 0.0;

                    /// 水平位置距離が閾値以上の場合はスキップします。
                    if(diff.L >= diffMeter) {
                        // A point at or beyond the diffMeter radius also closes the open strip.
                        // For example, with diffMeter 10 a point 12 m away is skipped, and the
                        // next near point starts afresh.
                        this.SkipPoint();
                        continue;
                    } // if

                    /// 軌跡点の矩形形状をキャッシュリストに追加します。
                    this.AddCachePoint(trackShape, trackPoint, refPoint);
                } // for

                /// ループを抜けた終端点についてスキップ処理を行います。
                this.SkipPoint(); // last only

            } // lock trackInfo.GeoPointRemovingSyncRoot

            /// 軌跡境界リストに対する排他処理を行います。
            lock(this.TrackPointBoundaryListSyncRoot) {
                /// APから読み取り中・APが読み取る予定のポインタをインクリメントします。
                this.TrackPointBoundaryListCursor = (this.TrackPointBoundaryListCursor + 1) % 2;
                /// APから読み取り中・APが読み取る予定の軌跡境界情報のポインタを更新します。
                this.CurrentTrackPointCache = this.TrackPointCacheList[this.TrackPointBoundaryListCursor];

                /// 次に書き込む軌跡情報のポインタを更新します。
                int updatingSectionCacheCursor = (this.TrackPointBoundaryListCursor + 1) % 2;
                // The cursor alternates 0 and 1. Starting at 0, the first rebuild writes cache 1,
                // the cursor becomes 1, cache 1 is published and cache 0 is the next to be cleared
                // and rewritten.
                this.UpdatingTrackPointCache = this.TrackPointCacheList[updatingSectionCacheCursor];
            } // lock

        } // UpdateTrackPointCache()

        /// <summary>
        /// 軌跡点とその前後の軌跡点情報から、作業範囲の矩形情報を生成しキャッシュに格納します。
        /// </summary>
        /// <param name="trackShape">
        /// 軌跡情報を指定します。
        /// </param>
        /// <param name="geoPoint">
        /// 軌跡点情報を指定します。
        /// </param>
        /// <param name="refPoint">
        /// 基準位置点情報を指定します。
        /// </param>
        private void AddCachePoint(Shape trackShape, GeoPoint geoPoint, UtmPoint refPoint)
        { //method
            // 作業機幅情報を取得します。
            float workWidth = trackShape.GetNumericAttributeValue(geoPoint, this.GuidanceController.WorkWidthInfo);
            // 軌跡点から左端までの左方向距離 [m] を取得します。
            float leftWidth = workWidth / 2;

            // 軌跡点から右端までの右方向距離 [m] を取得します。
            float rightWidth = workWidth / 2;

            // Unit vector (1, 0, 0) rotated about Z by the heading stored on this track point, in
            // degrees; the corners are placed along it, half the recorded work width to each side.
            Aid.Geometry.Vector3 left = Matrix3.RotateAroundAxisZ(trackShape.GetNumericAttributeValue(geoPoint, this.GuidanceController.HeadingInfo) * Calc.DegreeToRadian) * new Aid.Geometry.Vector3(1.0, 0.0, 0.0);

            // 作業機幅（＝車幅）の半分
            Aid.Geometry.Vector3 v1= System.Math.Abs(rightWidth) * left;
            // For example, with work width 4 and heading 0, v1 is (2, 0, 0) and v2 is (-2, 0, 0).
            Aid.Geometry.Vector3 v2 = (-1.0)*System.Math.Abs(leftWidth) * left;

            // 軌跡点の矩形位置座標を求めます。
            UtmPoint currentRectRightPoint = geoPoint.UtmPoint + v1;
            // These are the corners of this point's cross-section; Z is cleared so that
            // containment tests stay in the plane.
            UtmPoint currentRectLeftPoint = geoPoint.UtmPoint + v2;
            currentRectRightPoint.Z = 0;
            currentRectLeftPoint.Z = 0;

            // 新規ビルドの場合は先頭要素追加処理
            if(this.UpdatingTrackPointCache.CurrentTrackPointBoundary == null) {
                // The first point of a strip only stores its two corners; no polygon is added to
                // List until a second point arrives.
                this.UpdatingTrackPointCache.CurrentTrackPointBoundary = new VectorizedPolygon(refPoint);

                this.UpdatingTrackPointCache.CurrentTrackPointBoundary.Add(currentRectLeftPoint);
                this.UpdatingTrackPointCache.CurrentTrackPointBoundary.Add(currentRectRightPoint);
            } // if
            else {
                // 頂点数
                int count = this.UpdatingTrackPointCache.CurrentTrackPointBoundary.Count;
                // 頂点配列の中央に左右の頂点を挿入します。
                this.UpdatingTrackPointCache.CurrentTrackPointBoundary.Insert((count / 2), currentRectLeftPoint);
                // An open strip always holds exactly two vertices here (left0, right0). Inserting
                // at 1 and then at 2 gives left0, left1, right1, right0, a quadrilateral traced
                // down one side and back along the other.
                this.UpdatingTrackPointCache.CurrentTrackPointBoundary.Insert((count / 2) + 1, currentRectRightPoint);
                // 軌跡点重複判定領域の境界形状データ領域をシリアライズします。
                this.UpdatingTrackPointCache.CurrentTrackPointBoundary.Refresh();
                // The polygon is refreshed before it is stored, so readers get finished geometry.
                this.UpdatingTrackPointCache.CurrentTrackPointBoundary.RefreshPointInfoList();

                // 軌跡点重複判定領域リストに保存します。
                this.UpdatingTrackPointCache.List.Add(this.UpdatingTrackPointCache.CurrentTrackPointBoundary);

                // 情報クリアして、次の軌跡ビルディング
                this.UpdatingTrackPointCache.CurrentTrackPointBoundary = new VectorizedPolygon(refPoint);
                // The new strip reuses this point's corners as its first edge, so consecutive
                // strips share an edge and cover the track without gaps.
                this.UpdatingTrackPointCache.CurrentTrackPointBoundary.Add(currentRectLeftPoint);
                this.UpdatingTrackPointCache.CurrentTrackPointBoundary.Add(currentRectRightPoint);
            }
        } // AddCachePoint()

        /// <summary>
        /// 現在の情報をスキップし次の軌跡点ビルドに備えます。
        /// </summary>
        private void SkipPoint()
        { //method
            /// 次の作業経路領域を未捕捉状態に設定します。
            this.UpdatingTrackPointCache.CurrentTrackPointBoundary = null;

        } // SkipPoint()

        /// <summary>
        /// Builds a fixed segment from (-4, 1) to (6, 1) and a rectangle spanning x from -1 to 4
        /// and y from -2 to 2, then intersects them; it reads no instance state.
        /// </summary>
        private void IntersectTest()
        {
            #region 作業機位置
            // ベクトル化された折れ線を作成
            VectorizedPolyline polyline2 = new VectorizedPolyline(UtmPoint.Zero);
            // 作業機幅 [m] を取得
            float workWidth = 5;
            // 軌跡点から左端までの左方向距離 [m] を取得
            float leftWidth = 5;
            // パスの進行方向
            Vector3 right = Matrix3.RotateAroundAxisZ(0 * Calc.DegreeToRadian) * new Vector3(1, 0, 0);
            Vector3 right2 = System.Math.Abs(leftWidth) * right;
            Vector3 v2 = (-1.0) * System.Math.Abs(workWidth) * right;

            // 左端位置
            UtmPoint point = new UtmPoint(1, 1, 0, UtmPoint.Zero.Zone);
            UtmPoint currentRectLeftPoint = point + v2;
            polyline2.Add(currentRectLeftPoint);

            // 右端位置
            UtmPoint currentRectRightPoint = point + right2;
            polyline2.Add(currentRectRightPoint);

            polyline2.Refresh(); // シリアライズ
            polyline2.RefreshPointInfoList();

            #endregion


            #region 圃場境界線
            // ベクトル化された折れ線を作成
            VectorizedPolygon polygon = new VectorizedPolygon(UtmPoint.Zero);
            polygon.Add(new UtmPoint(-1, -2, 0, UtmPoint.Zero.Zone));
            polygon.Add(new UtmPoint(+4, -2, 0, UtmPoint.Zero.Zone));
            polygon.Add(new UtmPoint(+4, +2, 0, UtmPoint.Zero.Zone));
            polygon.Add(new UtmPoint(-1, +2, 0, UtmPoint.Zero.Zone));

            polygon.Refresh(); // シリアライズ
            polygon.RefreshPointInfoList();
            #endregion

            List<VectorizedPolyshapeIntersectInfo> list = new List<VectorizedPolyshapeIntersectInfo>();

            // The segment crosses the rectangle's sides at x = -1 and x = 4; the hits are then
            // sorted by descending ParamVectorRatio.
            polygon.Intersects(polyline2, list);
            // sort
            list.Sort((a, b) => ((0f <= b.ParamVectorRatio - a.ParamVectorRatio) ? 1 : -1));

            for(int i = 0; i < list.Count; i++) {
                VectorizedPolyshapeIntersectInfo info = list[i];
            }
        } // IntersectTest()

        /// <summary>
        /// デモ用のパラメータを指定します。
        /// </summary>
        private void SetDemoParams()
        { // method
            // 区画数を切り替えます。
            switch(TimerCountUtility.TimerCount / 5000 % 4) {
                // The selector TimerCount / 5000 % 4 cycles the section count through 3, 7, 16 and
                // 64; for example, TimerCount 12000 gives 2, and so 16 sections.
                case 0:
                ImplementSettings.NumOfSections = 3;

                break;
                case 1:
                ImplementSettings.NumOfSections = 7;

                break;
                case 2:
                ImplementSettings.NumOfSections = 16;

                break;
                case 3:
                default:
                ImplementSettings.NumOfSections = 64;

                break;
            } // switch

            // 区画幅を更新します。
            float workWidthPerSec = (float)ImplementSettings.WorkWidth / ImplementSettings.NumOfSections;
            // Splits the work width equally; for example, 8 m over 16 sections gives 0.5 m each.
            // SectionWidthList must already have at least NumOfSections entries, because it is
            // written by index.
            for(int i = 0; i < ImplementSettings.NumOfSections; i++) {
                ImplementSettings.SectionWidthList[i] = workWidthPerSec;
            }
        } // SetDemoParams()

        /// <summary>
        /// NaviImplementSettings の切り替えを行います。
        /// </summary>
        /// <param name="implementSetting">
        /// NaviImplementSettingsDocument を指定します。
        /// </param>
        public void SwitchImplementSettingsItem(NaviImplementSettingsDocument implementSetting)
        { // method
            // NaviImplementSettingsDocument を参照します。
            this.ImplementSettings = implementSetting;
        } // SwitchImplementSettings()

        /// <summary>
        /// 区画状態の生成を行います。
        /// </summary>
        public void UpdateSectionStatus()
        { // method
            // ImplementModuleの下記の情報を更新します。：セクション数、各セクション幅、セクション使用有無、区画制御領域の区画境界位置 [0, 1]
            this.ImplementModule.UpdateSectionSettings(this.ImplementSettings.UseSectionControl,
                                                       this.ImplementSettings.NumOfSections,
                                                       this.ImplementSettings.SectionWidthList.ToArray(),
                                                       this.ImplementSettings.WorkWidth);


            // 機械にとっての作業幅ベクトル線を作成します。
            // 作業幅 [m]を取得
            float workWidth = (float)this.ImplementSettings.WorkWidth;
            // 軌跡点から左端までの左方向距離 [m]を取得
            float leftWidth = workWidth / 2;
            // 軌跡点から右端までの右方向距離 [m]を取得
            float rightWidth = workWidth / 2;

            // 機械のヘディングを取得
            float heading = this.ImplementModule.MobileStatus.Heading;

            // The array and reference point are copied under the lock so that the geometry work
            // below runs without blocking the cache swap.
            VectorizedPolygon[] trackPointBoundaries;
            UtmPoint refPoint;
            // 軌跡境界リストに対する排他処理を行います。
            lock(this.TrackPointBoundaryListSyncRoot) {
                // 現在の軌跡境界リストと基準位置を取得します。
                trackPointBoundaries = this.CurrentTrackPointCache.List.ToArray();
                // The working-width segment must use the same reference point as the strips it is
                // tested against.
                refPoint = this.CurrentTrackPointCache.RefUtmPoint;
            } // lock
            // Rebases WorkingWidthShape's ends on the published cache's reference point before
            // they are moved to the machine's current position.
            this.WorkingWidthShape.UpdateRefUtmPoint(refPoint);

            // 機械位置情報を取得します。
            UtmPoint mysPoint = this.ImplementModule.MobileStatus.Position;

            // Object space to World space.
            Vector3 right = Matrix3.RotateAroundAxisZ(heading * Calc.DegreeToRadian) * new Vector3(1, 0, 0);
            Vector3 v1 = System.Math.Abs(rightWidth) * right;
            Vector3 v2 = (-1.0) * System.Math.Abs(leftWidth) * right;

            // 左端位置を取得し、 Z をゼロにします。
            mysPoint.Z = 0;
            // The left end is the machine position minus half the work width along the rotated
            // heading vector, and the right end is the position plus half.
            UtmPoint leftPoint = mysPoint + v2;
            leftPoint.Z = 0;
            // Index 0 is the left end, so intersection ratios along the segment run from 0 at the
            // left to 1 at the right.
            WorkingWidthShape.SetUtmPointAt(0, leftPoint);

            // 右端位置を取得し、 Z をゼロにします。
            UtmPoint righttPoint = mysPoint + v1;
            righttPoint.Z = 0;
            this.WorkingWidthShape.SetUtmPointAt(1, righttPoint);

            // ベクトル化された折れ線シリアライズを行います。
            WorkingWidthShape.Refresh();
            // The segment must be refreshed after its ends move, or Contains and Intersects below
            // would use the previous cycle's ends.
            WorkingWidthShape.RefreshPointInfoList();


            // 区画幅情報リストを更新します。
            this.UpdatingSectionControlData.Clear();


            // Collects the intersection points of one strip at a time; it is cleared before each
            // strip.
            List<VectorizedPolyshapeIntersectInfo> list = new List<VectorizedPolyshapeIntersectInfo>();
            for(int tpcIndex = 0; tpcIndex < trackPointBoundaries.Length; tpcIndex++) {
                VectorizedPolygon polygon = trackPointBoundaries[tpcIndex];

                // Only finished four-vertex strips from AddCachePoint are tested.
                if(polygon == null || polygon.Count < 4) {
                    continue;
                }
                // Whether each end lies inside the strip decides whether a covered range starts at
                // 0 or closes at 1.
                bool isLeftIn = polygon.Contains(this.WorkingWidthShape[0]);
                bool isRightIn = polygon.Contains(this.WorkingWidthShape[1]);
                list.Clear();
                // A strip is recorded as hit if either end is inside it or the segment crosses its
                // edge.
                bool isIntersected = polygon.Intersects(this.WorkingWidthShape, list);
                if((isLeftIn || isRightIn || isIntersected)) {
                    this.UpdatingSectionControlData.CollisionDetectedTrackPointBoundaryList.Add(polygon);
                }

                bool isSwitch;
                double plow = 0;
                double phigh = 0;

                // isSwitch means the scan along the segment is currently inside the strip; it
                // starts inside when the left end is, with plow 0.
                if(isLeftIn) {
                    isSwitch = true;
                } // if
                else {
                    isSwitch = false;
                } // else

                // sort
                list.Sort((a, b) => ((0f <= a.ParamVectorRatio - b.ParamVectorRatio) ? 1 : -1));

                // Crossings are taken in ascending ratio order. Each one either opens a covered
                // range at plow or closes it at phigh and adds the range, then flips the inside
                // flag.
                for(int i = 0; i < list.Count; i++) {
                    VectorizedPolyshapeIntersectInfo info = list[i];
                    // Only intersections reported with ParamIndex 0 change the flag.
                    if(info.ParamIndex == 0) {
                        if(isSwitch) {
                            phigh = info.ParamVectorRatio;
                            UpdatingSectionControlData.CollisionStatus.Add(new Aid.Utility.Range(plow, phigh));
                        } // if
                        else {
                            plow = info.ParamVectorRatio;
                        } // else
                        isSwitch = !isSwitch;
                    }
                }

                // If the right end is inside, the open range is closed at 1. For example, left end
                // outside, one crossing at 0.6 and right end inside gives [0.6, 1]. Both ends
                // inside with no crossings gives [0, 1]. Crossings at 0.3 and 0.8 with both ends
                // outside give [0.3, 0.8].
                if(isRightIn) {
                    isSwitch = true;
                    phigh = 1;
                    UpdatingSectionControlData.CollisionStatus.Add(new Aid.Utility.Range(plow, phigh));
                }
            }

            #region 区画を取得
            // startSectionIndex only moves forward: each covered range resumes at the section
            // where the previous range stopped.
            int startSectionIndex = 0;
            Range sectionRange = new Aid.Utility.Range(0, 0);
            // Taken from the module settings that UpdateSectionSettings just refreshed; the
            // section bounds below come from the same settings.
            this.UpdatingSectionControlData.NumOfSections = this.ImplementModule.SectionSettings.NumOfSections;
            for(int k = 0; k < UpdatingSectionControlData.CollisionStatus.RangeList.Count; k++) {
                Range colRange = UpdatingSectionControlData.CollisionStatus.RangeList[k];
                bool isBreak = false;
                // Section kk spans PositionRatio[kk] to PositionRatio[kk + 1], so PositionRatio
                // needs NumOfSections + 1 entries.
                for(int kk = startSectionIndex; kk < this.UpdatingSectionControlData.NumOfSections; kk++) {
                    // 区画範囲情報をキャッシュから取得します。
                    sectionRange.Low = this.ImplementModule.SectionSettings.PositionRatio[kk];
                    sectionRange.High = this.ImplementModule.SectionSettings.PositionRatio[kk + 1];

                    // Sections whose status matches no case keep the On set by Clear. With bounds
                    // 0, 0.25, 0.5, 0.75, 1 and a range [0.3, 0.8], only [0.5, 0.75] lies wholly
                    // inside and becomes Off. Scanning then stops at [0.75, 1].
                    switch(colRange.GetOverwrapStatus(sectionRange)) {
                        //----------------------------------------------
                        // 区画の終端側だけが侵入範囲にかかる場合：
                        case Range.OverwrapStatus.LowerSideOverlapped:
                        this.UpdatingSectionControlData.SectionStatus[kk] = SectionGuidanceManager.SectionStatusEnum.On;
                        break;
                        //----------------------------------------------
                        // 区画が全部侵入範囲にある場合：
                        case Range.OverwrapStatus.Contains:
                        // Only a section covered end to end is switched Off; every partial overlap
                        // stays On.
                        this.UpdatingSectionControlData.SectionStatus[kk] = SectionGuidanceManager.SectionStatusEnum.Off;
                        break;
                        //----------------------------------------------
                        // 区画が侵入範囲の終端を超えている場合：
                        case Range.OverwrapStatus.HigherSideOverlapped:
                        // The section reaches past the covered range, so later sections cannot
                        // belong to this range and the scan moves to the next range.
                        isBreak = true;
                        this.UpdatingSectionControlData.SectionStatus[kk] = SectionGuidanceManager.SectionStatusEnum.On;
                        break;
                        // 侵入範囲が区画の内側にある場合：
                        case Range.OverwrapStatus.ContainedIn:
                        isBreak = true;
                        this.UpdatingSectionControlData.SectionStatus[kk] = SectionGuidanceManager.SectionStatusEnum.On;
                        break;
                    }// switch
                    if(isBreak) {
                        // The next range starts at this same section, because its remaining part
                        // may still be covered.
                        startSectionIndex = kk;
                        break;
                    }
                }
            }
            #endregion

            // 区画制御情報のポインタを更新します。
            lock(this.SectionStatusSyncRoot) {
                /// APから読み取り中・APが読み取る予定のポインタをインクリメントします。
                this.SectionStatusListCursor = (this.SectionStatusListCursor + 1) % 2;
                /// APから読み取り中・APが読み取る予定の区画制御情報のポインタを更新します。
                this.CurrentSectionControlData = this.SectionControlDataList[this.SectionStatusListCursor];

                /// 次に書き込む区画制御情報のポインタを更新します。
                int updatingSectionCacheCursor = (this.SectionStatusListCursor + 1) % 2;
                // Same 0/1 alternation as the track cache. The data just written becomes
                // CurrentSectionControlData, and the other buffer is cleared at the start of the
                // next call.
                this.UpdatingSectionControlData = this.SectionControlDataList[updatingSectionCacheCursor];
            } // lock
        } // UpdateSectionStatus()

        /// <summary>
        /// 軌跡点重複判定キャッシュを表現します。
        /// </summary>
        public class TrackPointCache
        {
            /// <summary>
            /// 軌跡点の矩形座標を格納したリストを取得します。
            /// </summary>
            public List<VectorizedPolygon> List { // getter
                // Finished four-vertex strip polygons; the open two-vertex strip is kept in
                // CurrentTrackPointBoundary, not here.
                get;
            } = new List<VectorizedPolygon>();

            /// <summary>
            /// 基準位置を取得または設定します。
            /// </summary>
            public UtmPoint RefUtmPoint {
                // Only UpdateRefUtmPoint changes this, so the stored point and the polygons'
                // reference points are changed together.
                get;
                private set;
            } // RefUtmPoint

            /// <summary>
            /// 現在構築中の矩形を取得または設定します。
            /// </summary>
            public VectorizedPolygon CurrentTrackPointBoundary {
                get;
                set;
            } // CurrentTrackPointBoundary

            /// <summary>
            /// 軌跡情報の参照位置を更新します。
            /// </summary>
            /// <param name="refUtmPoint">
            /// 基準位置座標を指定します。
            /// </param>
            public void UpdateRefUtmPoint(UtmPoint refUtmPoint)
            { // method
                // Stores the point and then passes it to every stored strip and to the open one,
                // so they all share one reference.
                this.RefUtmPoint = refUtmPoint;

                // 描画対象リスト内の軌跡情報の参照位置を更新します。
                for(int i = 0; i < List.Count; i++) {
                    this.List[i].UpdateRefUtmPoint(refUtmPoint);
                }

                // The open strip is null whenever no strip is being built.
                this.CurrentTrackPointBoundary?.UpdateRefUtmPoint(refUtmPoint);

            } // UpdateRefUtmPoint()
        } // TrackPointCache

        /// <summary>
        /// 区画制御情報を表現します。
        /// </summary>
        public class SectionControlData
        {
            /// <summary>
            /// セクション数の最大値を表す定数値を取得します。
            /// </summary>
            public const int MaxSections = 64;

            /// <summary>
            /// セクション数の規定値を表す定数値を取得します。
            /// </summary>
            public const int DefaultNumOfSections = 1;

            /// <summary>
            /// 各区画を将来占有する作業予定領域を取得します。
            /// </summary>
            public SectionStatusEnum[] SectionStatus { //getter
                // Always 64 entries, whatever NumOfSections is; only the first NumOfSections are
                // written by UpdateSectionStatus.
                get;
            } = new SectionStatusEnum[MaxSections]; // SectionStatus

            /// <summary>
            /// 作業機作業幅（左端～右端）を基準とした、衝突検知領域の区画境界位置リスト 値域 [0, 1] を取得します。
            /// </summary>
            public RangeArray CollisionStatus { //getter
                // Holds the covered ranges along the working width, 0 at the left end and 1 at the
                // right, in the order UpdateSectionStatus adds them.
                get;
            } = new RangeArray();

            /// <summary>
            /// 衝突箇所を含む軌跡点重複判定領域をキャッシュするためのリストを取得します。
            /// </summary>
            public List<VectorizedPolygon> CollisionDetectedTrackPointBoundaryList { // getter
                get;
            } = new List<VectorizedPolygon>();


            /// <summary>
            /// セクション数を取得または設定します。
            /// </summary>
            public int NumOfSections {
                // Starts at 1 and is overwritten from the implement module's section settings on
                // each UpdateSectionStatus call.
                get;
                set;
            } = 1; // NumOfSections

            /// <summary>
            /// データの初期化を行います。
            /// </summary>
            public void Clear()
            { // method
                this.CollisionStatus.Clear();
                this.CollisionDetectedTrackPointBoundaryList.Clear();

                // Every section defaults to On, so only sections that UpdateSectionStatus proves
                // fully covered end up Off.
                for(int i = 0; i < MaxSections; i++) {
                    this.SectionStatus[i] = SectionStatusEnum.On;
                }
            } // Clear()
        } // SectionControlData

        /// <summary>
        /// 区画作業状態の列挙値を表します。
        /// </summary>
        public enum SectionStatusEnum : int
        {
            // 列挙値

            /// <summary>
            /// 区画作業状態がオフであることを表す列挙子を取得します。
            /// </summary>
            Off = 0,

            /// <summary>
            /// 区画作業状態がオンであることを表す列挙子を取得します。
            /// </summary>
            On = 1

        } // SectionStatusEnum
    }// SectionGuidanceManager
}
