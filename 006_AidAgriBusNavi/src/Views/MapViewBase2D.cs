/*
 * Abstract Android view that shows a top-down map image and lets touch gestures pan, zoom and
 * rotate it. StartMapView starts a background loop that runs every MapUpdatingInterval
 * milliseconds. Each pass pushes ViewParameter's scale and reference point to the buffer
 * controller, asks it to update from the navigation service, then adds or removes field modules by
 * visibility. When the controller flips buffers, PostInvalidate schedules Draw, which warps the
 * front buffer's bitmap by the difference between the live ViewParameter and the one the bitmap
 * carries. Touch handling edits ViewParameter directly, so Draw shows the change before the next
 * update.
 */
using Aid.GeoInfo;
using Aid.GeoInfo.View;
using Aid.Geometry;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

using Microsoft.AppCenter.Crashes;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

using Color = Android.Graphics.Color;
using Log = Android.Util.Log;
using Matrix = Android.Graphics.Matrix;
using Point = Android.Graphics.Point;
using PointF = System.Drawing.PointF;
using Task = System.Threading.Tasks.Task;
using Exception = System.Exception;

using Aid.AgriBusNavi.Guidance;
using Aid.AgriBusNavi.Sync;
using Android.Hardware;

namespace Aid.AgriBusNavi.Views
{
    /// <summary>
    /// 俯瞰表示画面の機能を表現する、View拡張クラスです。
    /// </summary>
    public abstract class MapViewBase2D : View, GestureDetector.IOnGestureListener
    {
        /// <summary>
        /// ロギングタグ
        /// </summary>
        public const string MapViewBase2DLogTag = "MapViewBase2D";

        /// <summary>
        /// 空・接地面・記録点の表示色の初期値を表す定数です。
        /// </summary>
        public static readonly System.Drawing.Color DefaultSkyColor = System.Drawing.Color.LightBlue;
        /// <summary>
        /// Initialize turns GroundColor into the view's background, so any area the map bitmap does
        /// not cover shows this colour.
        /// </summary>
        public static readonly System.Drawing.Color DefaultGroundColor = System.Drawing.Color.FromArgb(255, 96, 144, 96);
        /// <summary>
        /// Alpha 160 makes track points partly transparent. TrackColor starts from this value in
        /// Initialize.
        /// </summary>
        public static readonly System.Drawing.Color DefaultTrackColor = System.Drawing.Color.FromArgb(160, 255, 255, 192);

        /// <summary>
        /// ジェスチャー（OnTocuhEvent）モード種類を表す列挙型です。
        /// </summary>
        public enum GestureModeType
        {
            /// <summary>
            /// Waiting Mode
            /// </summary>
            Waiting = 0,

            /// <summary>
            /// Started Mode
            /// </summary>
            Started = 1,
        }

        /// <summary>
        /// デフォルトの地図更新・抽出間隔を表す定数です。
        /// </summary>
        public const int DefaultMapUpdatingInterval = 1500;

        /// <summary>
        /// デフォルトのマウス・タッチ等の記録している座標配列のサイズを表す定数です。
        /// </summary>
        public const int DefaultMotionPointerCoordsSize = 10;

        /// <summary>
        /// デフォルトの投影変換角度を表す定数です。
        /// </summary>
        public const float DefaultPerspectiveFieldOfView = 45.0f;

        /// <summary>
        /// デフォルトのピクセル数をメートルに換算するときのスケールを表す定数です。
        /// </summary>
        public const double DefaultPixelPerMeter = 1.0;

        /// <summary>
        /// MapUpdating処理を実行するタスクのフィールドです。
        /// </summary>
        private Task _mapUpdatingTask;

        /// <summary>
        /// 地図情報の更新タスクを制御するCancellationTokenSourceオブジェクトのフィールドです。
        /// </summary>
        private CancellationTokenSource _mapUpdatingTaskCts = new();

        /// <summary>
        /// 地図情報の更新タスクの同期オブジェクトのフィールドです。
        /// </summary>
        private readonly object _mapUpdatingTaskLock = new();

        /// <summary>
        /// 投影変換行列のバックフィールドです。
        /// </summary>
        private Matrix _Matrix = new Matrix();

        /// <summary>
        /// コンストラクター相当の処理を行います。
        /// 親クラスのコンストラクトを呼び出し、特定の引数のみ受け取り、Initialize関数の処理を行います
        /// </summary>
        /// <param name="context">親クラスの引数（未解析）</param>
        public MapViewBase2D(Context context) : base(context)
        {
            // All three constructors, for creation from code, from layout XML and from a JNI
            // handle, end in Initialize. Because Initialize is virtual and called here, a subclass
            // override runs before the subclass's own constructor body.
            Initialize();
        }

        /// <summary>
        /// コンストラクター相当の処理を行います。
        /// 親クラスのコンストラクトを呼び出し、特定の引数のみ受け取り、Initialize関数の処理を行います
        /// </summary>
        /// <param name="context">親クラスの引数（未解析）</param>
        /// <param name="attrs">親クラスの引数（未解析）</param>
        public MapViewBase2D(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // attrs goes only to View; nothing here reads it.
            Initialize();
        }

        /// <summary>
        /// コンストラクター相当の処理を行います。
        /// 親クラスのコンストラクトを呼び出し、特定の引数のみ受け取り、Initialize関数の処理を行います
        /// </summary>
        /// <param name="handle">親クラスの引数（未解析）</param>
        /// <param name="transfer">親クラスの引数（未解析）</param>
        public MapViewBase2D(nint handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            // This path also runs Initialize, so the gesture detector and ViewParameter are
            // created for this managed instance.
            Initialize();
        }

        /// <summary>
        /// MapViewBase2Dインスタンスのジェスチャー検出を取得または設定するプロパティです。
        /// </summary>
        private GestureDetector GestureDetector { get; set; }

        /// <summary>
        /// タッチ座標を記録する配列を取得または設定します。
        /// </summary>
        private Vector3[] MotionPoints { get; set; }

        /// <summary>
        /// <see cref="MapViewBase2D"/>の実行状態を取得または設定します。
        /// </summary>
        public bool IsRunning { get; set; }


        /// <summary>
        /// Explorerモードを取得または設定します。
        /// </summary>
        protected bool IsInExplorerMode { get; set; }

        /// <summary>
        /// 現在値を取得します。
        /// </summary>
        public GuidanceController GuidanceController
        {
            get
            {
                // Returns null rather than throwing while NaviService is unassigned.
                if (this.NaviService == null)
                {
                    return null;
                }

                return this.NaviService.GuidanceController;
            }
        }

        /// <summary>
        /// ナビゲーションサービスを取得または設定します。
        /// </summary>
        public AgriBusNaviService NaviService { get; set; }

        /// <summary>
        /// 地図表示情報を取得します。
        /// </summary>
        public ViewParameter ViewParameter { get; private set; }

        /// <summary>
        /// 地図情報の更新と抽出を行う間隔を取得または設定します。
        /// </summary>
        public int MapUpdatingInterval { get; set; }

        /// <summary>
        /// 空の色を取得または設定します。
        /// </summary>
        public System.Drawing.Color SkyColor { get; set; }

        /// <summary>
        /// 接地面の色を取得または設定します。
        /// </summary>
        public System.Drawing.Color GroundColor { get; set; }

        /// <summary>
        /// 記録点の色を取得または設定します。
        /// </summary>
        protected System.Drawing.Color TrackColor { get; set; }

        /// <summary>
        /// 情報表示に使用する<see cref="Typeface"/>を取得または設定します。
        /// </summary>
        public Typeface InfoTypeface { get; set; }

        /// <summary>
        /// 未読み込み地の描画色を取得または設定します。
        /// </summary>
        public Color UnloadedAreaPaintColor { get; set; } = Color.Argb(128, 255, 240, 240);

        /// <summary>
        /// 未読み込み地を描くペイントオブジェクトを取得または設定するフィールドです。
        /// </summary>
        private Paint UnloadedAreaPaint { get; set; }

        /// <summary>
        /// 記録点の表示属性に使用する名前を取得または設定します。
        /// </summary>
        public string TrackPointsNumericAttributeInfoName { get; set; } = string.Empty;

        /// <summary>
        /// 記録点の数値属性情報を取得または設定します。
        /// </summary>
        public NumericAttributeInfo TrackPointsNumericAttributeInfo { get; set; }

        /// <summary>
        /// 記録点の色マッピング情報を取得または設定します。
        /// </summary>
        public NumericAttributeColorInfo TrackPointsNumericAttributeColorInfo { get; set; }

        /// <summary>
        /// 地図画像バッファを取得または設定します。
        /// </summary>
        public virtual MapViewBuffer2D MapViewBuffer
        {
            get
            {
                return this._MapViewBuffer;
            }

            set
            {
                // A null buffer is rejected because the code that follows subscribes to its
                // controller's event.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                // After the buffer is stored, its controller's BufferFlipped event is wired to
                // PostInvalidate. PostInvalidate can be called from a non-UI thread, so a flip
                // raised by the background update loop still schedules Draw on the UI thread.
                this._MapViewBuffer = value;

                // バッファが切り替わった時のイベントハンドラを登録
                this._MapViewBuffer.MapViewController.BufferFlipped += (sender, e) => { this.PostInvalidate(); };
            }
        }

        /// <summary>
        /// 地図画像バッファを取得または設定するフィールドを表します。
        /// </summary>
        private MapViewBuffer2D _MapViewBuffer;

        /// <summary>
        /// 地図画像情報コントローラーを取得します。
        /// </summary>
        public virtual ModuleMapViewBufferController MapViewController
        {
            get
            {
                // Stays null until MapViewBuffer is set. Draw checks for this; MapViewUpdating and
                // MapClipping reach through it and leave failures to their exception handlers.
                if (this.MapViewBuffer == null)
                {
                    return null;
                }
                return this.MapViewBuffer.MapViewController;
            }
        }

        /// <summary>
        /// 表示範囲外のアイテムを表示アイテム一覧から削除します。
        /// </summary>
        private void MapClipping()
        {
            // Runs in the update loop after each MapViewUpdating. With no navigation service,
            // nothing is added or removed.
            if (NaviService != null)
            {
                List<FieldItem> filterdFieldItems = NaviService.FilteredFieldList.List;

                // アイテムリストを走査し、
                for (int i = 0; i < filterdFieldItems.Count; i++)
                {
                    // A loaded item whose module and shape are both non-null stays in the
                    // controller while its shape passes CheckClipping against the controller's
                    // ViewParameter; otherwise it is removed by Key. A loaded item with a null
                    // module or shape is left as it is.
                    var fieldItem = filterdFieldItems[i];

                    // モジュールを読み込んでいないアイテムは、MapViewControllerから削除する
                    if (fieldItem.ItemStatus != ItemStatusEnum.Load)
                    {
                        // Any status other than Load removes the item by ModuleKey, whether or not
                        // it was ever added, so a field that leaves the Load state drops out on
                        // the next cycle.
                        MapViewController.RemoveFromItemsByKey(fieldItem.ModuleKey);
                        continue;
                    }

                    // GeoInfoModuleを取得
                    GeoInfoModule geoInfoModule = fieldItem.Module;

                    // モジュールがnullでないかを確認
                    if (geoInfoModule != null && geoInfoModule.Shape != null)
                    {
                        //表示対象かどうかを判定
                        if (MapViewController.ViewParameter.CheckClipping(geoInfoModule.Shape))
                        {
                            //表示対象の場合、追加アイテム一覧に登録
                            MapViewController.AddToItemsIfNotExists(geoInfoModule);
                        }
                        else
                        {
                            //表示範囲外の場合、アイテム一覧から削除
                            MapViewController.RemoveFromItemsByKey(geoInfoModule.Key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// タッチイベントを処理します。
        /// </summary>
        /// <param name="e">タッチイベント</param>
        public override bool OnTouchEvent(MotionEvent e)
        {
            // The base handler and the gesture detector both see every event. The detector's
            // callbacks below only return true, so all map manipulation happens in
            // HandlePointerCoords.
            base.OnTouchEvent(e);
            GestureDetector.OnTouchEvent(e);

            // 指が離れたらジェスチャーを終了する
            if (e.Action == MotionEventActions.Up)
            {
                // Lifting a finger resets both modes. The next touch then starts with an arming
                // call and does not jump by the distance from the previous gesture's last point.
                this.OneFingerGestureMode = GestureModeType.Waiting;
                this.TwoFingerGestureMode = GestureModeType.Waiting;
                return true;
            }

            int historySize = e.HistorySize;
            int pointerCount = e.PointerCount;

            // 現在の指の座標を取得して処理する
            for (int pointerIndex = 0; pointerIndex < pointerCount; pointerIndex++)
            {
                e.GetPointerId(pointerIndex);
                // Positions are stored by pointer index in the DefaultMotionPointerCoordsSize-slot
                // array. HandlePointerCoords is invoked inside this loop with the event's full
                // pointer count.
                MotionPoints[pointerIndex] = new Vector3(e.GetX(pointerIndex), e.GetY(pointerIndex), 0.0);
                HandlePointerCoords(MotionPoints, pointerCount);
            }

            // 履歴の座標を記録する
            for (int historyIndex = 0; historyIndex < historySize; historyIndex++)
            {
                for (int pointerIndex = 0; pointerIndex < pointerCount; pointerIndex++)
                {
                    e.GetPointerId(pointerIndex);
                    MotionPoints[pointerIndex] = new Vector3(
                        e.GetHistoricalX(pointerIndex, historyIndex),
                        e.GetHistoricalY(pointerIndex, historyIndex),
                        0.0);
                }
            }

            // Returning true for every action, including the initial down, keeps Android
            // delivering the rest of the gesture to this view.
            return true;
        }

        /// <summary>
        /// コントロールの初期化を行います。
        /// </summary>
        protected virtual void Initialize()
        {
            // The view itself is the listener, so the callbacks in the region at the end of the
            // class receive the detector's results.
            GestureDetector = new GestureDetector(Context, this);
            MotionPoints = new Vector3[DefaultMotionPointerCoordsSize];

            // This ViewParameter is the live view state. Gestures edit it, the update loop copies
            // from it, and Draw compares it with the front buffer's own parameters.
            this.ViewParameter = new ViewParameter();

            SkyColor = DefaultSkyColor;
            GroundColor = DefaultGroundColor;
            TrackColor = DefaultTrackColor;
            // Android's Color constructor takes red, green, blue, alpha in that order, so the
            // System.Drawing components are passed in that sequence.
            this.SetBackgroundColor(new Android.Graphics.Color(GroundColor.R, GroundColor.G, GroundColor.B, GroundColor.A));

            // 1500 ms between update cycles by default. The loop reads the property on each
            // iteration, so a new value applies from the next delay.
            MapUpdatingInterval = DefaultMapUpdatingInterval;
        }

        // Public Method

        /// <summary>
        /// 地図表示と地図情報の更新処理を開始します。
        /// </summary>
        public virtual void StartMapView()
        {
            // Repeated starts are ignored while running. IsRunning is set only after
            // StartMapUpdating returns.
            if (this.IsRunning)
            {
                return;
            }

            // 地図の更新処理を開始する
            StartMapUpdating();

            this.IsRunning = true;
        }

        /// <summary>
        /// 地図表示と地図情報の更新処理を中断します。
        /// </summary>
        public virtual void StopMapView()
        {
            if (!this.IsRunning)
            {
                return;
            }

            // The flag is cleared first. The StopMapUpdating call that follows blocks until the
            // background loop has ended.
            this.IsRunning = false;

            // 地図の更新処理を中断する
            StopMapUpdating();
        }

        /// <summary>
        /// 地図への画像表示指示を開始します。
        /// </summary>
        private void StartMapUpdating()
        {
            try
            {
                // The lock serialises start and stop, so the task field and its token source are
                // never swapped while the other operation is in progress.
                lock (_mapUpdatingTaskLock)
                {
                    // すでに処理中であれば抜ける
                    if (_mapUpdatingTask != null && !_mapUpdatingTask.IsCompleted)
                    {
                        return;
                    }

                    // キャンセラを初期化
                    if (!_mapUpdatingTaskCts.TryReset())
                    {
                        // TryReset fails once the source has been cancelled, which is how
                        // StopMapUpdating leaves it. A cancelled source is therefore disposed and
                        // replaced; an uncancelled one is reused.
                        _mapUpdatingTaskCts.Dispose();
                        _mapUpdatingTaskCts = new CancellationTokenSource();
                    }

                    // 地図情報の更新・抽出処理を開始する

                    // キャンセラを取得
                    var cancellationToken = _mapUpdatingTaskCts.Token;
                    // タスク開始
                    _mapUpdatingTask = RunTaskMapUpdating(cancellationToken);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 地図への画像表示指示を終了します。
        /// </summary>
        private void StopMapUpdating()
        {
            try
            {
                lock (_mapUpdatingTaskLock)
                {
                    // 未処理なら抜ける
                    if (_mapUpdatingTask == null || _mapUpdatingTask.IsCompleted)
                    {
                        return;
                    }

                    // 停止のキャンセル処理
                    _mapUpdatingTaskCts.Cancel();

                    // Cancel makes the pending Task.Delay throw, and Wait then blocks the caller
                    // until the loop exits. RunTaskMapUpdating catches everything, so Wait returns
                    // without an exception. On the UI thread this can pause it for up to one
                    // MapViewUpdating pass.
                    _mapUpdatingTask.Wait();
                    _mapUpdatingTask.Dispose();
                    // Clearing the field lets the next StartMapUpdating pass its already-running
                    // check.
                    _mapUpdatingTask = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 地図情報の更新並びに画像更新通知を、指定された更新間隔で行うタスクを実行します。
        /// </summary>
        private async Task RunTaskMapUpdating(CancellationToken cancellationToken)
        {
            try
            {
                // An async method runs synchronously only up to its first await, so
                // StartMapUpdating gets the task back as soon as the first delay begins.
                while (!cancellationToken.IsCancellationRequested)
                {
                    // ConfigureAwait(false) resumes on a thread-pool thread, so MapViewUpdating
                    // and MapClipping run off the UI thread. The delay comes first, so the first
                    // update happens one interval after start. Cancelling during the delay throws
                    // TaskCanceledException, and the outer catch absorbs it to end the loop.
                    await Task.Delay(MapUpdatingInterval, cancellationToken).ConfigureAwait(false);

                    // 地図情報を更新する
                    MapViewUpdating();

                    // 表示範囲外のアイテムをMapViewControllerから削除する
                    try
                    {
                        // MapClipping has its own handler. A failure there is logged and reported
                        // to App Center Crashes without ending the loop, and the next cycle runs
                        // as usual.
                        MapClipping();
                    }
                    catch (Exception ex)
                    {
                        Log.Debug("MapClipping", "Exception : {0}", ex.ToString());
                        Crashes.TrackError(ex);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 地図情報の更新処理を行うメソッド
        /// </summary>
        private void MapViewUpdating()
        {
            try
            {
                // Timestamp in milliseconds: raw ticks times 1000, divided by ticks per second.
                long startTime = Stopwatch.GetTimestamp() * 1000 / Stopwatch.Frequency;

                // Only PixelPerMeter and RefUtmPoint go from the live parameters to the
                // controller's parameters; this method does not touch the controller's direction
                // values.
                this.MapViewController.ViewParameter.PixelPerMeter = ViewParameter.PixelPerMeter;

                // UTM原点を毎回更新する
                this.MapViewController.ViewParameter.RefUtmPoint = ViewParameter.RefUtmPoint;

                // 数値属性関係を更新する
                MapViewController.NumericAttributeInfo = TrackPointsNumericAttributeInfo;
                // The track-point attribute and colour mapping set on this view are handed over
                // every cycle, so changes to those properties apply at the next update.
                MapViewController.NumericAttributeColorInfo = TrackPointsNumericAttributeColorInfo;

                // If NaviService or MapViewController is null, this throws. The catch below logs
                // and reports the error, and the loop tries again after the next interval.
                this.MapViewController.Update(this.NaviService.FieldImageHandler, this.NaviService.CurrentTrackModule);

                long endTime = Stopwatch.GetTimestamp() * 1000 / Stopwatch.Frequency;
            }
            catch (Exception ex)
            {
                // Errors are logged under the MapUpdating tag and sent to Crashes. The exception
                // does not reach the loop.
                Log.Debug("MapUpdating", "Exception : {0}", ex.ToString());
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// 地図画像を描画します。
        /// </summary>
        /// <param name="canvas">描画先</param>
        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            // バッファが無い場合、またはUTMゾーンが異なる場合は描画しない
            if (MapViewController == null || MapViewController.FrontBuffer == null ||
                ViewParameter.RefUtmPoint.Zone != MapViewController.FrontBuffer.ViewParameter.RefUtmPoint.Zone
                )
            {
                // Nothing is drawn, and the background colour shows, when there is no front buffer
                // or when its UTM zone differs from the live view's. The easting and northing
                // difference computed below only makes sense within one zone.
                return;
            }

            // 変換行列をリセット
            _Matrix.Reset();

            //現在の表示パラメータ
            ViewParameter currentViewPrm = this.ViewParameter;

            //フロントバッファの表示パラメータ
            ViewParameter frontBufferViewPrm = this.MapViewController.FrontBuffer.ViewParameter;

            //方位角
            double currentViewAzimuthAngle = currentViewPrm.RefDirection + currentViewPrm.Direction;
            // Azimuth is reference direction plus user rotation. For example, live 0+30 and buffer
            // 0+10 give a 20-degree rotation below.
            double frontBufferViewAzimuthAngle = frontBufferViewPrm.RefDirection + frontBufferViewPrm.Direction;

            //回転角度
            double rotationDegrees = currentViewAzimuthAngle - frontBufferViewAzimuthAngle;    //差分

            //縮尺制御
            double scaleRate =
                currentViewPrm.PixelPerMeter
                /
                frontBufferViewPrm.PixelPerMeter;

            //位置制御処理
            var txUtmPoint =
                (currentViewPrm.RefUtmPoint)
                -
                (frontBufferViewPrm.RefUtmPoint);
            // The metre offset between the two reference points becomes pixels at the live scale.
            // For example, a live reference 5 m east of the buffer's at 2 pixels per metre gives
            // an X offset of 10.
            txUtmPoint = txUtmPoint * currentViewPrm.PixelPerMeter;

            /* 表示画面ビュー初期値 */
            int wViewWidth = base.Width / 2;
            // Post operations apply in call order. First the buffer's reference screen point moves
            // to the origin, shifted by the pixel offset; Y is added because screen Y grows
            // downwards. Then the bitmap is rotated and scaled about that origin, and finally the
            // origin moves to this screen centre. With the example above, the bitmap moves 10
            // pixels left before turning 20 degrees. A live scale of 4 against a buffer scale of 2
            // doubles it.
            int wViewHeight = base.Height / 2;

            // MapImageItem情報を持っている画面位置情報から移動
            _Matrix.PostTranslate(
                -(frontBufferViewPrm.RefScreenPoint.X) - (float)txUtmPoint.X, // 左右移動
                (-frontBufferViewPrm.RefScreenPoint.Y) + (float)txUtmPoint.Y       // 前後移動
            );
            //画面回転
            _Matrix.PostRotate((float)rotationDegrees);

            //画面縮尺設定
            _Matrix.PostScale(
                (float)scaleRate, // 縮尺1(横）
                (float)scaleRate// 縮尺2(縦）
            );

            //最後に、中心点を固定する
            _Matrix.PostTranslate(wViewWidth, wViewHeight);

            // フロントバッファの地図画像を描画
            canvas.DrawBitmap(
                MapViewController.FrontBuffer.Bitmap,
                _Matrix,
                null
            );
        }

        /// <summary>
        /// 未読み込みの矩形範囲を描画します。
        /// </summary>
        /// <param name="canvas">描画先</param>
        /// <param name="viewParam">表示パラメータ</param>
        /// <param name="minPoint">最小点画面上位置</param>
        /// <param name="maxPoint">最大点画面上位置</param>
        protected void DrawUnloadedArea(Canvas canvas, ViewParameter viewParam, PointF minPoint, PointF maxPoint)
        {
            // レンダリング指示の描画ペインを開始する
            if (this.UnloadedAreaPaint == null)
            {
                // レンダリング指示の描画ペインを開始する
                this.UnloadedAreaPaint = new Paint(PaintFlags.AntiAlias);
                // The paint is created once on first use and then reused. UnloadedAreaPaintColor
                // is read only at that moment.
                this.UnloadedAreaPaint.SetStyle(Paint.Style.Stroke);

                // 未読み込み地の描画色を設定する
                this.UnloadedAreaPaint.Color = UnloadedAreaPaintColor;
            }

            // Stroke width is half a metre at the given scale: 4 pixels per metre gives a 2-pixel
            // line.
            this.UnloadedAreaPaint.StrokeWidth = (float)(viewParam.PixelPerMeter * 0.5);

            // Screen Y grows downwards, so maxPoint.Y is the top edge and minPoint.Y the bottom.
            // The two lines after the outline draw both diagonals, marking the area with an X.
            canvas.DrawRect(minPoint.X, maxPoint.Y, maxPoint.X, minPoint.Y, this.UnloadedAreaPaint);
            canvas.DrawLine(minPoint.X, maxPoint.Y, maxPoint.X, minPoint.Y, this.UnloadedAreaPaint);
            canvas.DrawLine(minPoint.X, minPoint.Y, maxPoint.X, maxPoint.Y, this.UnloadedAreaPaint);
        }

        #region Others

        /// <summary>
        /// 最後に1指でタッチした位置
        /// </summary>
        private Vector3 LastSingleTouchPoint;

        /// <summary>
        /// ジェスチャーモードを取得または設定します。
        /// </summary>
        private GestureModeType OneFingerGestureMode { get; set; }

        /// <summary>
        /// ジェスチャーモードを取得または設定します。
        /// </summary>
        private GestureModeType TwoFingerGestureMode { get; set; }

        /// <summary>
        /// Two Fingerの制御が行われた回数
        /// </summary>
        private int TwoFingerGestureCount { get; set; }

        /// <summary>
        /// 最後の2つの指のジェスチャー/終点A
        /// </summary>
        private Vector3 LastTwoFingerGestureHandleedPointA { get; set; }

        /// <summary>
        /// 最後の2つの指のジェスチャー/終点B
        /// </summary>
        private Vector3 LastTwoFingerGestureHandleedPointB { get; set; }

        #endregion Others

        /// <summary>
        /// ジェスチャーを処理します。
        /// </summary>
        /// <param name="pointerCoords">ポインターX,Y座標</param>
        /// <param name="pointerCount">ポインター座標数</param>
        private void HandlePointerCoords(Vector3[] pointerCoords, int pointerCount)
        {
            // Modes persist across calls. Each mode needs one arming call in Waiting before later
            // calls in Started move the view, and each branch resets the other finger count's
            // mode.
            switch (pointerCount)
            {
                // 座標数1個の時は、常に1指を対象
                case 1:
                    // 2指関係をオフ
                    this.TwoFingerGestureMode = GestureModeType.Waiting;

                    // 1指対象の制御を始める

                    // 指の座標を取得
                    var p = pointerCoords[0];

                    switch (OneFingerGestureMode)
                    {
                        case GestureModeType.Waiting:
                            // The first one-finger call only arms the mode. LastSingleTouchPoint
                            // is saved below, so the next call has a valid previous point.
                            OneFingerGestureMode = GestureModeType.Started;
                            break;
                        // Outside Explorer mode, a one-finger move only updates
                        // LastSingleTouchPoint. In Explorer mode, the pixel delta has its Y
                        // negated, is divided by PixelPerMeter, rotated by the shown azimuth, and
                        // subtracted from RefUtmPoint. Example at 2 pixels per metre and azimuth
                        // 0: a drag of 20 right and 10 down gives (20, -10) pixels and (10, -5)
                        // metres. RefUtmPoint X then drops by 10 and Y rises by 5, so the map
                        // follows the finger.
                        case GestureModeType.Started:

                            // Explorerモードの時は、地図の移動を行う
                            if (IsInExplorerMode)
                            {
                                // 2点の差分を取れば移動量となる
                                var geoPointMoveVector = p - LastSingleTouchPoint;

                                //タッチパネル上の移動量を値を変更する
                                // 画面表示上の座標は、通常の画面位置と比べ、Y値の上下が逆転する
                                geoPointMoveVector = new Vector3(geoPointMoveVector.X, -geoPointMoveVector.Y, 0.0);

                                //pixel ⇒ m 変換
                                geoPointMoveVector /= ViewParameter.PixelPerMeter;

                                //表示の回転に合わせて移動ベクトルを回転させる
                                var handleMeterVector = Matrix3.RotateAroundAxisZ(
                                    (ViewParameter.Direction + ViewParameter.RefDirection) * (System.Math.PI / 180.0)
                                ) * geoPointMoveVector;

                                //視点位置をずらす
                                this.ViewParameter.RefUtmPoint -= (handleMeterVector);
                            }
                            break;
                    }

                    //現在座標を最後にタッチした位置として保存
                    LastSingleTouchPoint = p;
                    break;

                // 2指座標検出：拡大縮小・旋回のみ
                case 2:
                    // 1指関係をオフ
                    this.OneFingerGestureMode = GestureModeType.Waiting;

                    //2指の座標を取得
                    var p1st = pointerCoords[0];
                    var p2nd = pointerCoords[1];

                    switch (this.TwoFingerGestureMode)
                    {
                        // Entering two-finger mode stores the starting pair and zeroes the counter
                        // that skips the next calls.
                        case GestureModeType.Waiting:

                            //2指処理へ移行
                            this.TwoFingerGestureMode = GestureModeType.Started;

                            //過去の回数情報を初期化
                            this.TwoFingerGestureCount = 0;

                            //前回の2点情報を保存
                            LastTwoFingerGestureHandleedPointA = p1st;
                            LastTwoFingerGestureHandleedPointB = p2nd;
                            break;
                        // While TwoFingerGestureCount is below 2, a call only records the points.
                        // In a fresh gesture, the first zoom and rotation therefore happen on the
                        // fourth two-finger call: one arming call, then two skipped ones.
                        case GestureModeType.Started:

                            //最初の数回は、タッチパネルとの接触が安定していない可能性が高い
                            if (this.TwoFingerGestureCount < 2)
                            {
                                //過去の回数情報を一回分加算
                                this.TwoFingerGestureCount = this.TwoFingerGestureCount + 1;

                                //前回の2点情報を保存(移動距離は無視する)
                                LastTwoFingerGestureHandleedPointA = p1st;
                                LastTwoFingerGestureHandleedPointB = p2nd;
                            }
                            else
                            {
                                //現在の始点終点(指の位置)を、ベクトルに変換し、X、Y成分を取得する
                                var curPoint = p2nd - p1st;

                                //直前の画面位置との差分から、拡大率を設定する
                                var lastPoint = LastTwoFingerGestureHandleedPointB - LastTwoFingerGestureHandleedPointA;

                                // A zero L on the previous vector would make the ratio below
                                // divide by zero, so no zoom or rotation is applied then.
                                if (lastPoint.L > 0.0)
                                {
                                    // Zoom multiplies the scale by the ratio of the two vectors' L
                                    // values: 100 before and 120 now give 1.2, so 2 pixels per
                                    // metre becomes 2.4. Atan2 takes X first, and the angle change
                                    // in degrees is subtracted from Direction. For example, a
                                    // previous vector (0, 100) and a current (100, 0) give 90,
                                    // which lowers Direction by 90.
                                    var newZoomRate = curPoint.L / lastPoint.L;

                                    //縮尺を拡大率分変更する
                                    ViewParameter.PixelPerMeter *= newZoomRate;

                                    // gamma = Atan2( x2, y2) - Atan2( x1, y1 )
                                    var rotation = System.Math.Atan2(curPoint.X, curPoint.Y)
                                                - System.Math.Atan2(lastPoint.X, lastPoint.Y);

                                    // ラジアンから度に変換
                                    rotation *= (180.0 / System.Math.PI);

                                    //方向設定
                                    ViewParameter.Direction -= rotation;

                                    //中心点移動量
                                    var newCentPoint = (p1st + p2nd) / 2.0;
                                    var lastCentPoint = (LastTwoFingerGestureHandleedPointA + LastTwoFingerGestureHandleedPointB) / 2.0;
                                    var translateVector = newCentPoint - lastCentPoint;
                                }
                            }

                            //現在2点を、直前に制御を行った2点座標として保存
                            LastTwoFingerGestureHandleedPointA = p1st;
                            LastTwoFingerGestureHandleedPointB = p2nd;
                            break;
                    }
                    break;

                // それ以外のデフォルト動作：片指・複指操作とも無効
                default:
                    // Zero pointers, or three or more, cancel both gestures. The next one- or
                    // two-finger call must arm again.
                    this.OneFingerGestureMode = GestureModeType.Waiting;
                    this.TwoFingerGestureMode = GestureModeType.Waiting;
                    break;
            }
        }

        #region GestureDetector.IOnGestureListener

        /// <summary>
        /// タッチ ダウンした最初の瞬間を検出します.
        /// 触れて・押して・ほかの動作への移行を検出します.
        /// </summary>
        /// <param name="e">Event</param>
        public bool OnDown(MotionEvent e)
        {
            // OnDown must return true for GestureDetector to keep analysing the gesture. No other
            // callback in this region changes the map.
            return true;
        }

        /// <summary>
        /// フリック動作(素早くなぞる）を検出します.
        /// </summary>
        /// <param name="e1">指最初の位置</param>
        /// <param name="e2">指最後の位置</param>
        /// <param name="velocityX">X方向の速さ</param>
        /// <param name="velocityY">Y方向の速さ</param>
        /// <returns></returns>
        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            // Reports the fling as consumed without moving the map.
            return true;
        }

        /// <summary>
        /// 長押しを検出します.
        /// </summary>
        /// <param name="e"></param>
        public void OnLongPress(MotionEvent e)
        {
        }

        /// <summary>
        /// ドラッグ（無理やり移動）を検出します.
        /// Android標準機能として、スクロールの挙動を示します。
        /// ※スクロールは既に画面に表示されているデータに対して、ユーザーがデータ自体を動かすという操作です。
        /// </summary>
        /// <param name="e1">最初に指を置いたときの情報</param>
        /// <param name="e2">現在の指の情報</param>
        /// <param name="distanceX">X軸方向の指の移動量</param>
        /// <param name="distanceY">Y軸方向の指の移動量</param>
        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            // Scroll distances are ignored. Explorer-mode panning comes from raw pointer positions
            // in HandlePointerCoords instead.
            return true;
        }

        /// <summary>
        /// 短く・軽くタップされることを検出します.
        /// </summary>
        /// <param name="e">Event</param>
        public void OnShowPress(MotionEvent e)
        {
        }

        /// <summary>
        /// 長く押さずにタップされることを検出します.
        /// </summary>
        /// <param name="e">Event</param>
        public bool OnSingleTapUp(MotionEvent e)
        {
            // Taps are consumed without any map action.
            return true;
        }

        #endregion GestureDetector.IOnGestureListener
    }
}
