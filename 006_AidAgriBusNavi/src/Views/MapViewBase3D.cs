/*
 * Renders a 3D OpenGL ES 1.1 map around the vehicle and adjusts the camera from touch input. A
 * background task wakes every MapUpdatingInterval milliseconds. It passes the newest track point
 * to the field image handler, redraws the map bitmap through MapViewController, and adds or
 * removes field items by clipping. The tiled geometry receives that bitmap together with
 * TextureUpdateQueue and its lock. Its Updated event records the next front buffer index and view
 * parameter. On each frame, Render drains the queued texture uploads and runs any deferred buffer
 * or projection setup, then draws the tiles, vehicle, implement and turn pyramid. After
 * SwapBuffers it adopts the recorded front buffer state, so the next frame pairs the new tiles
 * with their parameter. StartMapView and StopMapView start or stop the game loop and the updating
 * task together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Aid.AgriBusNavi.Guidance;
using Aid.Geometry;
using Aid.GeoInfo;
using Aid.GeoInfo.View;
using Aid.Navigation;
using Aid.Utility;
using AidGeoInfoView.FieldImage;
using Microsoft.AppCenter.Crashes;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES11;
using OpenTK.Platform.Android;
using Matrix4 = OpenTK.Matrix4;
using Vector3 = Aid.Geometry.Vector3;
using Matrix3 = Aid.Geometry.Matrix3;

namespace Aid.AgriBusNavi.Views
{
    public abstract class MapViewBase3D : AndroidGameView, GestureDetector.IOnGestureListener
    {
        #region メンバ

        /// <summary>
        /// State of a two-finger gesture: None when no pinch is being tracked, Started once a first
        /// pair of points has been stored.
        /// </summary>
        public enum TwoFingerGestureModeType
        {
            None,
            Started
        }

        private TwoFingerGestureModeType TwoFingerGestureMode { get; set; }
        /// <summary>
        /// Counts the warm-up events after a gesture starts; the camera is only changed once this
        /// reaches 2.
        /// </summary>
        private int TwoFingerGestureCount { get; set; }
        /// <summary>
        /// Finger positions from the previous two-finger event; pinch, rotation and pan are all
        /// measured against these.
        /// </summary>
        private Vector3 LastTwoFingerGestureHandleedPointA { get; set; }
        private Vector3 LastTwoFingerGestureHandleedPointB { get; set; }


        private GestureDetector GestureDetector { get; set; }

        public bool IsRunning { get; set; }

        public VehicleGeometry VehicleGeometry { get; } = new VehicleGeometry();
        public ImplementGeometry ImplementGeometry { get; } = new ImplementGeometry();

        /// <summary>
        /// Index into TiledGeometries that Render draws; it only changes to _NextFrontBufferIndex
        /// after SwapBuffers, so one frame never mixes two buffers.
        /// </summary>
        private volatile int _FrontBufferIndex = 0;
        private volatile int _NextFrontBufferIndex = 0;

        /// <summary>
        /// View parameter paired with the drawn front buffer; GetRenderingPoint and PixelPerMeter
        /// read it, and it is overwritten from _NextMapViewParameter after each swap.
        /// </summary>
        private volatile ViewParameter _MapViewParameter = new ViewParameter();
        private volatile ViewParameter _NextMapViewParameter = new ViewParameter();
        /// <summary>
        /// Background loop from RunTaskMapUpdating; started, checked and stopped only under
        /// _mapUpdatingTaskLock.
        /// </summary>
        private Task _mapUpdatingTask;

        private MapViewBuffer3D _MapViewBuffer;

        /// <summary>
        /// Stays false until the camera distance and elevation are loaded from preferences or a
        /// two-finger gesture moves the camera; after that the update loop no longer resets them.
        /// </summary>
        private bool CameraMoved = false;

        /// <summary>
        /// True while a pointer is in the left-edge zone; the start point is recorded only on entry
        /// into the zone.
        /// </summary>
        private bool IsLeftAreaTouched = false;
        private Vector3 LeftAreaTouchStartedPoint = new Vector3();

        private bool IsRightAreaTouched = false;

        private Vector3 RightAreaTouchStartedPoint = new Vector3();

        /// <summary>
        /// Position of the last event that had exactly one pointer.
        /// </summary>
        private Vector3 LastSingleTouchPoint = new Vector3();

        /// <summary>
        /// Set to true when a touch ends with Up; nothing here resets it.
        /// </summary>
        public bool Touched { get; set; }

        /// <summary>
        /// True until the first StartMapView, which calls Run; later starts call Resume instead.
        /// </summary>
        private bool IsStarting { get; set; } = true;

        /// <summary>
        /// Set off the render path and handled at the next Render, where the GL context is current.
        /// </summary>
        private bool MapViewBufferInitializationIsNeeded { get; set; } = false;

        /// <summary>
        /// Set by Resize; Render then calls SetupProjection so the viewport and aspect ratio match
        /// the new size.
        /// </summary>
        private bool ProjectionUpdatingIsNeeded { get; set; } = false;

        protected bool IsInExplorerMode { get; set; } = false;

        public float PerspectiveFieldOfView { get; set; } = DefaultPerspectiveFieldOfView;

        public AgriBusNaviService NaviService { get; set; }

        public Guidance.GuidanceController GuidanceController
            => NaviService?.GuidanceController;

        public SpecificPointPyramidGeometry SpecificPointPyramid { get; set; }
        public SpecificPointArrowGeometry[] SpecificPointArrows { get; set; }

        public ViewParameter3D ViewParameter { get; private set; }

        public MobileStatus MobileStatus { get; private set; }

        /// <summary>
        /// Per-event pointer positions, one slot per pointer index, with
        /// DefaultMotionPointerCoordsSize (10) slots.
        /// </summary>
        private Vector3[] MotionPoints { get; set; }

        /// <summary>
        /// Milliseconds the update loop waits between passes, passed to Task.Delay.
        /// </summary>
        public int MapUpdatingInterval { get; set; }

        public Color SkyColor { get; set; }

        public Color GroundColor { get; set; }

        protected Color TrackColor { get; set; }

        public Android.Graphics.Typeface InfoTypeface { get; set; }

        public NumericAttributeColorInfo TrackPointsNumericAttributeColorInfo { get; set; }

        public float MapBitmapZoom { get; set; } = 0.7072136f;

        public string TrackPointsNumericAttributeInfoName { get; set; } = string.Empty;

        public static readonly Color DefaultSkyColor = Color.LightBlue;

        public static readonly Color DefaultGroundColor = Color.FromArgb(255, 96, 144, 96);

        public static readonly Color DefaultTrackColor = Color.FromArgb(160, 255, 255, 192);

        public const string MapViewBase3DLogTag = "MapViewBase3D";

        public const int DefaultMapUpdatingInterval = 1500;

        public const int DefaultMotionPointerCoordsSize = 10;

        public const float DefaultPerspectiveFieldOfView = 45f;

        /// <summary>
        /// Frames per second passed to Run; GameViewUpdatePerSecondHigh is used when the high-rate
        /// setting is on.
        /// </summary>
        public const double DefaultGameViewUpdatePerSecond = 12.0;

        public const double GameViewUpdatePerSecondHigh = 25.0;

        /// <summary>
        /// Shared result buffer of ToFloatArrayFrom; each result must be loaded into GL before the
        /// next conversion overwrites it.
        /// </summary>
        private float[] _FloatArrayFromMatrix4 = new float[16];

        private Android.Graphics.Point _TiledGeometryRefPoint = new Android.Graphics.Point(0, 0);

        #region TextureUpdateQueue

        /// <summary>
        /// Texture uploads handed to SetBitmap with TextureUpdateQueueSyncRoot and performed in
        /// Render, which issues the GL calls on the render path.
        /// </summary>
        private Queue<TiledGeometryTextureInfo> TextureUpdateQueue = new Queue<TiledGeometryTextureInfo>();

        private object TextureUpdateQueueSyncRoot = new object();

        #endregion TextureUpdateQueue

        /// <summary>
        /// Assigning a new buffer subscribes GuidanceView_Updated to its tiled geometries at
        /// indexes 0 and 1. Assigning the same instance again returns early, so the handlers are
        /// not added twice.
        /// </summary>
        public virtual MapViewBuffer3D MapViewBuffer
        {
            get => _MapViewBuffer;
            set
            {
                if (value == _MapViewBuffer)
                {
                    return;
                }

                _MapViewBuffer = value;

                TiledGeometries[0].Updated += GuidanceView_Updated;
                TiledGeometries[1].Updated += GuidanceView_Updated;
            }
        }

        /// <summary>
        /// Reads through MapViewBuffer, so it throws if no buffer has been assigned.
        /// </summary>
        private TiledGeometry[] TiledGeometries
            => MapViewBuffer.TiledGeometries;

        public ModuleMapViewBufferController MapViewController
        {
            get => MapViewBuffer?.MapViewController;
        }
        #endregion メンバ

        #region コンストラクタ

        public MapViewBase3D(Context context) : base(context)
        {
            Initialize();
        }

        public MapViewBase3D(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public MapViewBase3D(nint handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            Initialize();
        }
        #endregion コンストラクタ

        private CancellationTokenSource _mapUpdatingTaskCts = new CancellationTokenSource();
        private readonly object _mapUpdatingTaskLock = new object();
        #region メソッド

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        protected override void OnUnload(EventArgs e)
        {
            StopMapView();

            base.OnUnload(e);
        }

        /// <summary>
        /// Tries three surface set-ups in order: Android's default mode, then a custom low mode,
        /// then a second custom mode. Each failure is logged and sent to Crashes. An exception is
        /// thrown only if all three fail.
        /// </summary>
        protected override void CreateFrameBuffer()
        {
            ContextRenderingApi = GLVersion.ES1;

            try
            {
                Log.Verbose("TexturedCube", "Loading with default settings");

                //By not setting the GraphicsMode, we let Android decide our format. We can always override this
                //later, with any of the selected color, depth and stencil sizes.
                //Note that Android is very specific in it's GraphicsMode constructor. For example, you can have
                //a 32 bit color depth, but only at 888. If you use 8888, it will fail and fall back to 565.

                base.CreateFrameBuffer();
                // Returning here stops the fallback modes from replacing a context that was
                // created successfully.
                return;
            }
            catch (Exception ex1)
            {
                Log.Verbose("TexturedCube", "{0}", ex1);
                Crashes.TrackError(ex1);
            }

            try
            {
                Log.Verbose("TexturedCube", "Loading with custom Android settings (low mode)");

                GraphicsMode = new AndroidGraphicsMode(16, 0, 0, 0, 0, false);

                // if you don't call this, the context won't be created
                base.CreateFrameBuffer();
                return;
            }
            catch (Exception ex2)
            {
                Log.Verbose("TexturedCube", "{0}", ex2);
                Crashes.TrackError(ex2);
            }

            try
            {
                Log.Verbose("TexturedCube", "Loading with no Android settings");

                GraphicsMode = new AndroidGraphicsMode(0, 4, 0, 0, 0, false);

                // if you don't call this, the context won't be created
                base.CreateFrameBuffer();
                return;
            }
            catch (Exception ex3)
            {
                Log.Verbose("TexturedCube", "{0}", ex3);
                Crashes.TrackError(ex3);
            }

            throw new Exception("Can't load egl, aborting");
        }

        /// <summary>
        /// Creates the gesture detector and sets GL state once for the whole view. Alpha blending
        /// is SrcAlpha/OneMinusSrcAlpha. The depth test uses Lequal, so surfaces at equal depth
        /// drawn later still pass. Back faces are culled and 2D textures are enabled.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            GestureDetector = new GestureDetector(Context, this);

            GL.ShadeModel(ShadingModel.Smooth);
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            GL.Enable(EnableCap.DepthTest);
            GL.DepthFunc(DepthFunction.Lequal);
            GL.Enable(EnableCap.CullFace);
            GL.CullFace(CullFaceMode.Back);
            GL.Hint(All.PerspectiveCorrectionHint, All.Nicest);
            GL.Enable(EnableCap.Texture2D);
        }

        protected override void OnRenderFrame(FrameEventArgs e)
        {
            // Render reads GuidanceController.ImplementModule, so frames are skipped until a
            // service with a controller is assigned.
            if (GuidanceController == null)
            {
                return;
            }

            base.OnRenderFrame(e);

            Render();
        }

        /// <summary>
        /// Passes the event to the base view and the GestureDetector, then stores each pointer's
        /// current position in MotionPoints. HandlePointerCoords runs inside the loop for each
        /// pointer. Always returns true, so the view keeps receiving the rest of the touch
        /// sequence.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            base.OnTouchEvent(e);

            GestureDetector.OnTouchEvent(e);

            var hitories = e.HistorySize;
            var pointerCoordsSize = e.PointerCount;

            // get current pointer coords

            for (int i = 0; i < pointerCoordsSize; i++)
            {
                var id = e.GetPointerId(i);

                MotionPoints[i] = new Vector3(e.GetX(i), e.GetY(i), 0);

                HandlePointerCoords(MotionPoints, pointerCoordsSize);
            }

            // get previous pointer coords

            for (int h = 0; h < hitories; h++)
            {
                for (int i = 0; i < pointerCoordsSize; i++)
                {
                    var id = e.GetPointerId(i);

                    MotionPoints[i] = new Vector3(e.GetHistoricalX(i, h), e.GetHistoricalY(i, h), 0);
                }
            }

            switch (e.Action)
            {
                // Only the Up action sets Touched.
                case MotionEventActions.Up:
                    Touched = true;
                    break;

                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Called by every constructor before any frame or touch event, so MotionPoints,
        /// ViewParameter and MobileStatus exist by the time they are read.
        /// </summary>
        protected virtual void Initialize()
        {
            SurfaceFormat = Android.Graphics.Format.Rgba8888;

            MotionPoints = new Vector3[DefaultMotionPointerCoordsSize];

            ViewParameter = new ViewParameter3D();
            MobileStatus = new MobileStatus();

            // Only raises a flag; the GL projection calls are deferred to Render.
            Resize += (_, _) =>
            {
                ProjectionUpdatingIsNeeded = true;
            };

            SkyColor = DefaultSkyColor;
            GroundColor = DefaultGroundColor;
            TrackColor = DefaultTrackColor;

            MapUpdatingInterval = DefaultMapUpdatingInterval;

            #region 特徴点

            // Creates the pyramid and the five arrows only if they have not been assigned already.
            if (SpecificPointPyramid == null)
            {
                SpecificPointPyramid = new SpecificPointPyramidGeometry();
            }

            if (SpecificPointArrows == null)
            {
                SpecificPointArrows = new SpecificPointArrowGeometry[5];
                for (int i = 0; i < SpecificPointArrows.Length; i++)
                {
                    SpecificPointArrows[i] = new SpecificPointArrowGeometry();
                }
            }
            #endregion 特徴点
        }

        private void SetBitmapToTiledGeometryWithSync()
        {
            // Gives the controller's current front bitmap to the tiled geometry at the
            // controller's FrontBufferIndex. It passes the queue and lock so texture work can be
            // queued for Render.
            TiledGeometries[MapViewController.FrontBufferIndex].SetBitmap(MapViewController.FrontBuffer.Bitmap, _TiledGeometryRefPoint,
                TextureUpdateQueue, TextureUpdateQueueSyncRoot);
        }

        /// <summary>
        /// Stores the controller's current front buffer index and view parameter as the next state.
        /// Render adopts both after its swap, so the drawn tiles and the parameter that places
        /// objects on them change together.
        /// </summary>
        private void GuidanceView_Updated(object sender, EventArgs e)
        {
            _NextFrontBufferIndex = MapViewController.FrontBufferIndex;
            _NextMapViewParameter.OverWriteWith(MapViewController.FrontBuffer.ViewParameter);
        }

        /// <summary>
        /// Does nothing while running. Otherwise it resets both buffer indexes and starts the
        /// update task. The first start marks the buffer for initialization in Render if needed and
        /// calls Run; later starts only Resume the loop.
        /// </summary>
        public void StartMapView()
        {
            if (IsRunning)
                return;

            _FrontBufferIndex = 0;
            _NextFrontBufferIndex = 0;

            StartMapUpdating();

            if (IsStarting)
            {
                if (!MapViewBuffer.IsInitialized)
                {
                    MapViewBufferInitializationIsNeeded = true;
                }
                var isHighRate = NaviService.NaviSettings.BasicSettings.AndroidGameViewUpdateHighRate;
                Run(isHighRate ? GameViewUpdatePerSecondHigh : DefaultGameViewUpdatePerSecond);
                IsStarting = false;
            }
            else
            {
                Resume();
            }

            IsRunning = true;
        }

        /// <summary>
        /// Pauses the game loop, then cancels the update task and blocks until that task has
        /// finished.
        /// </summary>
        public void StopMapView()
        {
            if (!IsRunning)
                return;

            IsRunning = false;

            Pause();

            StopMapUpdating();
        }

        private void StartMapUpdating()
        {
            try
            {
                lock (_mapUpdatingTaskLock)
                {
                    // A still-running task is left alone, so repeated starts never create two
                    // loops.
                    if (_mapUpdatingTask != null && !_mapUpdatingTask.IsCompleted)
                    {
                        return;
                    }

                    // TryReset fails once cancellation has been requested, which StopMapUpdating
                    // always does. In that case the old source is disposed and replaced, so the
                    // new loop gets a token that is not already cancelled.
                    if (!_mapUpdatingTaskCts.TryReset())
                    {
                        _mapUpdatingTaskCts.Dispose();
                        _mapUpdatingTaskCts = new CancellationTokenSource();
                    }
                    var token = _mapUpdatingTaskCts.Token;
                    _mapUpdatingTask = Task.Run(() => RunTaskMapUpdating(token));
                }
            }
            catch (Exception e)
            {
            }
        }

        private void StopMapUpdating()
        {
            try
            {
                lock (_mapUpdatingTaskLock)
                {
                    if (_mapUpdatingTask == null || _mapUpdatingTask.IsCompleted)
                    {
                        return;
                    }

                    // Cancelling ends Task.Delay with an exception that RunTaskMapUpdating
                    // catches. The task then completes, and Wait returns instead of throwing.
                    _mapUpdatingTaskCts.Cancel();
                    _mapUpdatingTask.Wait();
                    _mapUpdatingTask.Dispose();
                    _mapUpdatingTask = null;
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Each pass waits MapUpdatingInterval ms, then runs three steps. If the current track has
        /// points, it passes the last one to the field image handler. Next it redraws the map
        /// around the camera target, then updates item membership by clipping. The loop exits when
        /// the token is cancelled.
        /// </summary>
        private async Task RunTaskMapUpdating(CancellationToken cancellationToken)
        {
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    await Task.Delay(MapUpdatingInterval, cancellationToken);

                    if (NaviService?.CurrentTrackModule?.Shape?.Count > 0)
                    {
                        var shape = NaviService.CurrentTrackModule.Shape;
                        var newPoint = shape[shape.Count - 1];
                        NaviService.FieldImageHandler.NewPoint(newPoint.UtmPoint);

                        // カメラの位置をデフォルト位置にリセット
                        // 手動で視点を変更していない（視点を自動で変更した）、もしくは視点が保存されていない
                        if (!CameraMoved)
                        {
                            // Runs at most once per loaded track point set; distance and elevation
                            // fall back to 50 if the preference is missing.
                            var context = AgriBusNaviApplication.Instance;
                            var sharedPreferences = context.GetSharedPreferences("com.galridor.AgriBusNavi_viewParameter3D", FileCreationMode.Private);
                            ViewParameter.CameraDistance = sharedPreferences?.GetFloat("Distance", 50f) ?? 50f;
                            ViewParameter.CameraElevation = sharedPreferences?.GetFloat("Elevation", 50f) ?? 50f;

                            CameraMoved = true;
                        }
                    }

                    // Runs on every pass, with or without a new track point, so camera moves are
                    // reflected in the map bitmap.
                    MapViewUpdating(NaviService.FieldImageHandler, NaviService.CurrentTrackModule);

                    await MapClipping();
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// In demo mode it clips the filtered field list. Otherwise it converts each cached
        /// Firestore document one by one, awaiting each, and skips documents that convert to null.
        /// It then clips the current grid points into the overlay list.
        /// </summary>
        private async Task MapClipping()
        {
            // 未初期化の可能性もあり
            if (NaviService == null)
            {
                return;
            }

            if (NaviService.IsInDemoMode)
            {
                var fieldList = NaviService.FilteredFieldList.List;
                for (int index = 0; index < fieldList.Count; index++)
                {
                    var item = fieldList[index];
                    ClipItem(item);
                }
            }
            else
            {
                var fieldItemDocumentList = NaviService.FirestoreService.CachedFieldItemDocuments;
                for (int i = 0; i < fieldItemDocumentList.Count; i++)
                {
                    var fieldItem = await AgriBusNaviFirestoreUtility.ConvertToGeoInfoModuleFromFieldItemDocuments(fieldItemDocumentList[i]);

                    if (fieldItem == null)
                    {
                        continue;
                    }

                    ClipItem(fieldItem);
                }
            }

            if (NaviService.CurrentGridPoints != null)
            {
                ClipOverlayItem(NaviService.CurrentGridPoints);
            }
        }

        /// <summary>
        /// Map上の図形描画に必要な情報を追加・削除する
        /// </summary>
        /// <param name="module"></param>
        private void ClipItem(GeoInfoModule module)
        {
            // Adds the module only once if its shape passes the clipping check, otherwise removes
            // it by key, so a field that leaves the view is dropped on the next pass.
            if (MapViewController.ViewParameter.CheckClipping(module.Shape))
            {
                MapViewController.AddToItemsIfNotExists(module);
            }
            else
            {
                MapViewController.RemoveFromItemsByKey(module.Key);
            }
        }

        private void ClipItem(GeoInfoItem item)
        {
            // Items whose module is not loaded are taken off the map before their shape is looked
            // at.
            if (item.ItemStatus != Sync.ItemStatusEnum.Load)
            {
                MapViewController.RemoveFromItemsByKey(item.ModuleKey);

                return;
            }

            var module = item.Module;
            // A loaded item without a module or shape is neither added nor removed, so any earlier
            // entry for it stays.
            if (module == null
                || module.Shape == null)
            {
                return;
            }

            if (MapViewController.ViewParameter.CheckClipping(module.Shape))
            {
                MapViewController.AddToItemsIfNotExists(module);
            }
            else
            {
                MapViewController.RemoveFromItemsByKey(module.Key);
            }
        }

        /// <summary>
        /// Same clipping rule as ClipItem but for the overlay list. A loaded item without a module
        /// or shape is removed here rather than left in place.
        /// </summary>
        private void ClipOverlayItem(GeoInfoItem item)
        {
            if (item.ItemStatus != Sync.ItemStatusEnum.Load)
            {
                MapViewController.RemoveFromOverlayItemsByKey(item.ModuleKey);

                return;
            }

            var module = item.Module;
            if (module == null
                || module.Shape == null)
            {
                MapViewController.RemoveFromOverlayItemsByKey(item.ModuleKey);

                return;
            }

            if (MapViewController.ViewParameter.CheckClipping(module.Shape))
            {
                MapViewController.AddToOverlayItemsIfNotExists(module);
            }
            else
            {
                MapViewController.RemoveFromOverlayItemsByKey(module.Key);
            }
        }

        /// <summary>
        /// Points the bitmap's scale and centre at the 3D camera, redraws through the controller,
        /// and sends the result to the tiled geometry. Exceptions are logged and reported so the
        /// update loop keeps running.
        /// </summary>
        private void MapViewUpdating(IFieldImageHandler fieldImageHandler, GeoInfoModule mod)
        {
            try
            {
                #region ビュー領域のカバー
                // Scale shrinks as the camera backs away. For example, a bitmap height of 1024 and
                // a distance of 50 give 1024 / 2 / 50 / 2 = 5.12 pixels per metre.
                MapViewController.ViewParameter.PixelPerMeter = MapViewController.BitmapSize.Height / 2f / ViewParameter.CameraDistance / 2;

                MapViewController.ViewParameter.RefUtmPoint = ViewParameter.TargetUtmPoint;

                #endregion ビュー領域のカバー

                MapViewController.Update(fieldImageHandler, mod);

                SetBitmapToTiledGeometryWithSync();
            }
            catch (Exception e)
            {
                Log.Debug("MapUpdating", "Exception : {0}", e.ToString());
                Crashes.TrackError(e);
            }
        }

        private void SetupProjection()
        {
            // The GL context must be current before the viewport and projection calls take effect.
            MakeCurrent();

            GL.Viewport(0, 0, Width, Height);
            GL.MatrixMode(All.Projection);
            GL.LoadIdentity();
            // The field of view is converted from degrees to radians (45 becomes about 0.785). The
            // aspect ratio is Width/Height, and the near and far planes are 1 and 10000.
            var projectMatrix = Matrix4.CreatePerspectiveFieldOfView(PerspectiveFieldOfView * (float)(Math.PI / 180.0), (float)Width / Height, 1.0f, 10000.0f);
            GL.LoadMatrix(ToFloatArrayFrom(projectMatrix));
        }

        /// <summary>
        /// Copies Row0 to Row3 in order into the shared 16-float buffer: slots 0-3 hold Row0 and
        /// slots 12-15 hold Row3.
        /// </summary>
        private float[] ToFloatArrayFrom(Matrix4 m)
        {
            int index = 0;

            _FloatArrayFromMatrix4[index] = m.Row0.X;
            _FloatArrayFromMatrix4[index + 1] = m.Row0.Y;
            _FloatArrayFromMatrix4[index + 2] = m.Row0.Z;
            _FloatArrayFromMatrix4[index + 3] = m.Row0.W;

            index += 4;

            _FloatArrayFromMatrix4[index] = m.Row1.X;
            _FloatArrayFromMatrix4[index + 1] = m.Row1.Y;
            _FloatArrayFromMatrix4[index + 2] = m.Row1.Z;
            _FloatArrayFromMatrix4[index + 3] = m.Row1.W;

            index += 4;

            _FloatArrayFromMatrix4[index] = m.Row2.X;
            _FloatArrayFromMatrix4[index + 1] = m.Row2.Y;
            _FloatArrayFromMatrix4[index + 2] = m.Row2.Z;
            _FloatArrayFromMatrix4[index + 3] = m.Row2.W;

            index += 4;

            _FloatArrayFromMatrix4[index] = m.Row3.X;
            _FloatArrayFromMatrix4[index + 1] = m.Row3.Y;
            _FloatArrayFromMatrix4[index + 2] = m.Row3.Z;
            _FloatArrayFromMatrix4[index + 3] = m.Row3.W;

            return _FloatArrayFromMatrix4;
        }

        /// <summary>
        /// Called once per frame from OnRenderFrame; subclasses implement the actual frame.
        /// </summary>
        public abstract void Render();

        /// <summary>
        /// Frame steps in order. It uploads queued textures and runs any deferred buffer or
        /// projection setup. It skips the frame when there is no front buffer or the camera
        /// target's UTM zone differs from the buffer's. Otherwise it clears to SkyColor, sets the
        /// camera, shifts by half a tile, draws tiles, vehicle, implement and the turning pyramid,
        /// then swaps. The zoom and alpha arguments apply only to the vehicle.
        /// </summary>
        public void Render(float vehicleZoom = 1.0F, byte vehicleAlpha = 255, float specificPointZoom = 1.0F, byte specificPointAlpha = 255)
        {
            #region テクスチャの更新処理

            lock (TextureUpdateQueueSyncRoot)
            {
                while (0 < TextureUpdateQueue.Count)
                {
                    var info = TextureUpdateQueue.Dequeue();

                    GL.BindTexture(All.Texture2D, info.ID);

                    // TexSubImage2D writes from offset (0,0) into existing texture storage, so the
                    // texture must already be allocated at least Width by Height.
                    GL.TexSubImage2D(All.Texture2D, 0, 0, 0,
                        info.Width, info.Height, All.Rgba, All.UnsignedByte, info.BitmapPixelBuffer);
                }
            }
            #endregion テクスチャの更新処理

            #region 初期化

            if (MapViewBufferInitializationIsNeeded)
            {
                MapViewBuffer.Initialize();
                MapViewBufferInitializationIsNeeded = false;
            }

            if (ProjectionUpdatingIsNeeded)
            {
                SetupProjection();
                ProjectionUpdatingIsNeeded = false;
            }
            #endregion 初期化

            // Positions in different UTM zones can't be compared, so no frame is drawn until
            // target and buffer share a zone.
            if (MapViewController.FrontBuffer == null
                || ViewParameter.TargetUtmPoint.Zone != MapViewController.FrontBuffer.ViewParameter.RefUtmPoint.Zone)
            {
                return;
            }

            // Byte channels are scaled to 0-1; LightBlue's red of 173 becomes about 0.678.
            GL.ClearColor(
                SkyColor.R / (float)byte.MaxValue,
                SkyColor.G / (float)byte.MaxValue,
                SkyColor.B / (float)byte.MaxValue,
                1.0f);

            GL.ClearDepth(1.0f);
            GL.Clear(ClearBufferMask.DepthBufferBit | ClearBufferMask.ColorBufferBit);
            GL.MatrixMode(All.Modelview);
            GL.LoadIdentity();

            #region カメラパラメータの更新
            Vector3 targetUtmPoint;
            Vector3 eyeUtmPoint;
            Vector3 normalizedUpperDirection;

            // Derives eye, target and up vectors from the current front buffer parameter, so the
            // camera matches the bitmap being drawn.
            ViewParameter.UpdateFromTarget(_MapViewParameter,
                out targetUtmPoint, out eyeUtmPoint, out normalizedUpperDirection);
            #endregion カメラパラメータの更新

            #region カメラの設定

            var lookAt = Matrix4.LookAt(new OpenTK.Vector3((float)eyeUtmPoint.X, (float)eyeUtmPoint.Y, (float)eyeUtmPoint.Z),
                new OpenTK.Vector3((float)targetUtmPoint.X, (float)targetUtmPoint.Y, (float)targetUtmPoint.Z),
                new OpenTK.Vector3((float)normalizedUpperDirection.X, (float)normalizedUpperDirection.Y, (float)normalizedUpperDirection.Z));

            GL.LoadMatrix(ToFloatArrayFrom(lookAt));
            #endregion カメラの設定

            #region タイルサイズのベースの描画

            var tileHalfWidth = MapViewController.BitmapSize.Width / 2f;
            var tileHalfHeight = MapViewController.BitmapSize.Height / 2f;

            // Moves the origin by half the bitmap size so the tile centre lands on the camera
            // target; each object renderer adds this half size back.
            GL.Translate(-1 * tileHalfWidth, -1 * tileHalfHeight, 0.0f);
            #endregion タイルサイズのベースの描画

            TiledGeometries[_FrontBufferIndex].Render();

            #region 車両の描画

            VehicleGeometry.Position = MobileStatus.Position;
            VehicleGeometry.Heading = MobileStatus.Heading;

            VehicleGeometry.VehicleZoom = vehicleZoom;
            VehicleGeometry.VehicleAlpha = vehicleAlpha;
            RenderVehicle(VehicleGeometry, tileHalfWidth, tileHalfHeight);
            #endregion 車両の描画

            #region アタッチメントの描画
            ImplementGeometry.Position = MobileStatus.Position;
            ImplementGeometry.Heading = MobileStatus.Heading;

            // The implement is drawn centred, with the work width split evenly to each side.
            ImplementGeometry.LeftWorkWidth = GuidanceController.ImplementModule.WorkWidth / 2f;
            ImplementGeometry.RightWorkWidth = GuidanceController.ImplementModule.WorkWidth / 2f;
            ImplementGeometry.IsWorking = GuidanceController.ImplementModule.IsWorking;
            RenderImplement(ImplementGeometry, tileHalfWidth, tileHalfHeight);
            #endregion アタッチメントの描画

            if (NaviService.TurnGuidanceController.IsTurning)
            {
                SpecificPointPyramid.Position = NaviService.TurnGuidanceController.TargetRefLine;
                RenderSpecificPointPyramid(SpecificPointPyramid, tileHalfWidth, tileHalfHeight);
            }

            GL.Finish();

            SwapBuffers();

            // Adopted only after the swap, so the next frame uses the buffer index and parameter
            // recorded by GuidanceView_Updated.
            _FrontBufferIndex = _NextFrontBufferIndex;
            _MapViewParameter.OverWriteWith(_NextMapViewParameter);
        }

        /// <summary>
        /// Draws the vehicle in metre units. It restores the half-tile shift, moves to the
        /// rendering point of the position plus a 6-unit offset turned by the heading, rotates by
        /// the heading around Z, and scales by PixelPerMeter. Push and pop keep the transform
        /// local.
        /// </summary>
        protected void RenderVehicle(VehicleGeometry vehicleGeometry, float displayCenterX, float displayCenterY)
        {
            if (vehicleGeometry == null)
            {
                return;
            }

            if (!vehicleGeometry.Visible)
            {
                return;
            }

            vehicleGeometry.UpdateVehicleVertexes();

            var offset = Matrix3.RotateAroundAxisZ(vehicleGeometry.Heading * (Math.PI / 180.0)) * new Vector3(0, Math.Abs(-6f), 0);

            GL.PushMatrix();

            GL.Translate(displayCenterX, displayCenterY, 0f);

            var rp = ViewParameter.GetRenderingPoint(_MapViewParameter, vehicleGeometry.Position + offset);

            GL.Translate((float)rp.X, (float)rp.Y, 0f);

            GL.Rotate(vehicleGeometry.Heading, 0, 0, 1);

            var vd = (float)_MapViewParameter.PixelPerMeter;
            GL.Scale(vd, vd, vd);

            vehicleGeometry.Render();

            GL.PopMatrix();
        }

        /// <summary>
        /// Same transform chain as RenderVehicle, but offset by the auto-drive module's implement
        /// offset turned by the heading.
        /// </summary>
        protected void RenderImplement(ImplementGeometry implementGeometry, float displayCenterX, float displayCenterY)
        {
            if (implementGeometry == null)
            {
                return;
            }

            if (!implementGeometry.Visible)
            {
                return;
            }

            implementGeometry.UpdateImplementVertexes();

            var offset = Matrix3.RotateAroundAxisZ(implementGeometry.Heading * (Math.PI / 180.0)) * GuidanceController.AutoDriveModule.ImplmentOffset;


            GL.PushMatrix();

            GL.Translate(displayCenterX, displayCenterY, 0f);

            var rp = ViewParameter.GetRenderingPoint(_MapViewParameter, implementGeometry.Position + offset);

            GL.Translate((float)rp.X, (float)rp.Y, 0f);

            GL.Rotate(implementGeometry.Heading, 0, 0, 1);

            var vd = (float)_MapViewParameter.PixelPerMeter;
            GL.Scale(vd, vd, vd);

            implementGeometry.Render();

            GL.PopMatrix();
        }

        /// <summary>
        /// Draws an arrow at its position, rotated by its own Heading and scaled from metres to
        /// pixels.
        /// </summary>
        protected void RenderSpecificPointArrow(SpecificPointArrowGeometry specificPoint, float displayCenterX, float displayCenterY)
        {
            if (specificPoint == null)
            {
                return;
            }

            if (!specificPoint.Visible)
            {
                return;
            }

            specificPoint.UpdateVertexes();

            var heading = (float)specificPoint.Heading;

            GL.PushMatrix();

            // タイル中心を原点としても、画面中央からのオフセットでは無い
            GL.Translate(displayCenterX, displayCenterY, 0f);

            var rp = ViewParameter.GetRenderingPoint(_MapViewParameter, specificPoint.Position);

            GL.Translate((float)rp.X, (float)rp.Y, 0f);

            GL.Rotate(heading, 0, 0, 1);

            var vd = (float)_MapViewParameter.PixelPerMeter;
            GL.Scale(vd, vd, vd);

            specificPoint.Render();

            GL.PopMatrix();
        }

        protected void RenderSpecificPointPyramid(SpecificPointPyramidGeometry specificPoint, float displayCenterX, float displayCenterY)
        {
            if (specificPoint == null)
            {
                return;
            }

            if (!specificPoint.Visible)
            {
                return;
            }

            specificPoint.UpdateVertexes();

            // The spin angle grows with the timer count; for example, a count of 250 with a
            // RotationPeriod of 1000 gives 90 degrees.
            var heading = (float)TimerCountUtility.TimerCount / (float)specificPoint.RotationPeriod * 360.0f;

            GL.PushMatrix();

            // タイル中心を原点としても、画面中央からのオフセットでは無い
            GL.Translate(displayCenterX, displayCenterY, 0f);

            var rp = ViewParameter.GetRenderingPoint(_MapViewParameter, specificPoint.Position);

            GL.Translate((float)rp.X, (float)rp.Y, 0f);

            GL.Rotate(heading, 0, 0, 1);

            var vd = (float)_MapViewParameter.PixelPerMeter;
            GL.Scale(vd, vd, vd);

            specificPoint.Render();

            GL.PopMatrix();
        }

        #region タッチによる操作
        /// <summary>
        /// Decides what the current pointers do. The left zone is x in [0, Width/4), the right zone
        /// is x in (3·Width/4, Width], and both need y in (Height/3, Height]. With 1080×1920 that
        /// means x &lt; 270 or x &gt; 810, and y &gt; 640. A touch in either zone blocks the
        /// two-finger gesture; otherwise one pointer records a tap point and two pointers drive the
        /// camera.
        /// </summary>
        private void HandlePointerCoords(Vector3[] pointerCoords, int pointerCount)
        {
            bool isLeftAreatouched = false;
            bool isRightArearTouched = false;

            for (int i = 0; i < pointerCount; i++)
            {
                var pointerCoord = pointerCoords[i];

                if (0 <= pointerCoord.X
                    && pointerCoord.X < Width / 4
                    && Height / 3 < pointerCoord.Y
                    && pointerCoord.Y <= Height)
                {
                    isLeftAreatouched = true;

                    if (!IsLeftAreaTouched)
                    {
                        IsLeftAreaTouched = true;
                        LeftAreaTouchStartedPoint = pointerCoord;
                    }
                    else
                    {
                        var dir = pointerCoord - LeftAreaTouchStartedPoint;
                    }
                }

                if (Width * 3 / 4 < pointerCoord.X
                    && pointerCoord.X <= Width
                    && Height / 3 < pointerCoord.Y
                    && pointerCoord.Y <= Height)
                {
                    isRightArearTouched = true;

                    if (!IsRightAreaTouched)
                    {
                        IsRightAreaTouched = true;
                        RightAreaTouchStartedPoint = pointerCoord;
                    }
                    else
                    {
                        var dir = pointerCoord - RightAreaTouchStartedPoint;
                    }
                }
            }

            // Zone flags are cleared once no pointer is in the zone, so lifting the finger ends
            // that touch.
            if (!isLeftAreatouched)
            {
                IsLeftAreaTouched = false;
            }

            if (!isRightArearTouched)
            {
                IsRightAreaTouched = false;
            }

            if (IsLeftAreaTouched || IsRightAreaTouched)
            {
                TwoFingerGestureMode = TwoFingerGestureModeType.None;
                return;
            }
            else if (pointerCount == 1)
            {
                TwoFingerGestureMode = TwoFingerGestureModeType.None;

                LastSingleTouchPoint = pointerCoords[0];
            }
            else if (pointerCount == 2)
            {
                var pointerCoordA = pointerCoords[0];
                var pointerCoordB = pointerCoords[1];

                //##### viewParameterを変更する位置情報を得る ------

                if (TwoFingerGestureMode == TwoFingerGestureModeType.None)
                {
                    TwoFingerGestureMode = TwoFingerGestureModeType.Started;
                    TwoFingerGestureCount = 0;

                    LastTwoFingerGestureHandleedPointA = pointerCoordA;
                    LastTwoFingerGestureHandleedPointB = pointerCoordB;
                }
                else if (TwoFingerGestureMode == TwoFingerGestureModeType.Started)
                {
                    if (TwoFingerGestureCount < 2)
                    {
                        TwoFingerGestureCount++;

                        LastTwoFingerGestureHandleedPointA = pointerCoordA;
                        LastTwoFingerGestureHandleedPointB = pointerCoordB;
                    }
                    else
                    {
                        //##### ピンチ調整の強さを決める ------

                        Vector3 dir = pointerCoordB - pointerCoordA;
                        Vector3 lastDir = LastTwoFingerGestureHandleedPointB - LastTwoFingerGestureHandleedPointA;

                        // Skips the pass when the fingers were at the same point, which avoids
                        // dividing by zero.
                        if (0 < lastDir.L)
                        {
                            // Ratio of finger spacings minus one. Spreading from 200 to 220 pixels
                            // gives 0.1, which moves a 50-unit camera distance by -5, closer to
                            // the target.
                            var pinch = (dir.L / lastDir.L) - 1;

                            ViewParameter.MoveCameraDistance(ViewParameter.CameraDistance * pinch * -1.0);

                            //##### カメラ方向の回転 ------
                            if (NaviService.NaviSettings.BasicSettings.CameraDirectionSetting == 2)
                            {
                                // 手動回転禁止
                                ViewParameter.CameraRotation = 0.0;
                            }
                            else if (NaviService.NaviSettings.BasicSettings.CameraDirectionSetting == 1
                                && GuidanceController.AutoDriveModule.IsValidOffset)
                            {
                                // オフセット記録あり（常時正面）の場合は回転禁止
                                ViewParameter.CameraRotation = 0.0;
                            }
                            else
                            {
                                // Atan2(X, Y) gives each finger vector's angle from the Y axis.
                                // Going from (0,100) to (100,100) changes the angle by 45 degrees,
                                // so the camera rotates by -45.
                                var d = (Math.Atan2(dir.X, dir.Y) - Math.Atan2(lastDir.X, lastDir.Y));
                                d *= 180.0 / Math.PI;

                                ViewParameter.MoveCameraRotarion(-d);
                            }

                            //##### カメラの上下パン ------
                            var c = (pointerCoordA + pointerCoordB) / 2;
                            var e = (LastTwoFingerGestureHandleedPointA + LastTwoFingerGestureHandleedPointB) / 2;

                            var pan = c - e;
                            ViewParameter.MoveCameraElevation(-pan.Y / 10.0);

                            CameraMoved = true;
                        }
                    }

                    //##### 自身に次へと引き継ぐ ------
                    LastTwoFingerGestureHandleedPointA = pointerCoordA;
                    LastTwoFingerGestureHandleedPointB = pointerCoordB;
                }
            }
            else
            {
                // Three or more pointers end the two-finger gesture.
                TwoFingerGestureMode = TwoFingerGestureModeType.None;
            }
        }
        #endregion タッチによる操作

        #region ジェスチャー系処理

        /// <summary>
        /// Gesture callbacks take no action. OnDown returns true so the detector keeps tracking the
        /// rest of the gesture.
        /// </summary>
        bool GestureDetector.IOnGestureListener.OnDown(MotionEvent e)
        {
            var act = e.Action;

            return true;
        }

        bool GestureDetector.IOnGestureListener.OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return true;
        }

        void GestureDetector.IOnGestureListener.OnLongPress(MotionEvent e)
        {
        }

        bool GestureDetector.IOnGestureListener.OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return true;
        }

        void GestureDetector.IOnGestureListener.OnShowPress(MotionEvent e)
        {
        }

        bool GestureDetector.IOnGestureListener.OnSingleTapUp(MotionEvent e)
        {
            return true;
        }
        #endregion ジェスチャー系処理
        #endregion メソッド
    }
}
