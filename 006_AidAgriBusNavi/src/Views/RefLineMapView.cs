/*
 * Map view for one reference-line item, centered on its bounding box and drawn over the field
 * module that the item's FieldItemKey names. While the view runs, a thread-pool loop polls every
 * 500 ms. Each poll selects the current field module on the controller and recomputes the view
 * when the line's module or the field's module has changed. After each back-buffer paint,
 * RefLinePainter draws the reference lines, or an unloaded-area placeholder appears when the item
 * has no module. StopMapView ends both the loop and this drawing.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Amib.Threading;
using Aid.GeoInfo;
using Aid.GeoInfo.View;
using Aid.Geometry;
using static Android.Content.ClipData;


namespace Aid.AgriBusNavi.Views
{

    public class RefLineMapView : MapViewBase2D
    {
        public override MapViewBuffer2D MapViewBuffer
        {
            set
            {
                base.MapViewBuffer = value;
                // The paint handler attaches when a buffer is assigned, so drawing starts only
                // after that.
                MapViewController.BackBufferPainted += MapViewController_BackBufferPainted;
            }
        }

        public RefLinePainter RefLinePainter { get; } = new RefLinePainter();

        private RefLineItem _Item;
        public RefLineItem Item
        {
            get
            {
                return _Item;
            }
            set
            {
                _Item = value;
                ResetViewParameter();
            }
        }

        public GeoInfoModule RefLineModule
        {
            get
            {
                if (this.Item == null)
                {
                    return null;
                }
                return this.Item.Module;
            }
        }

        public GeoInfoModule FieldModule
        {
            get
            {
                if (this.Item == null)
                {
                    return null;
                }
                // Returns null when there is no item, the key is empty, or no field in storage has
                // that key.
                string fieldItemKey = this.Item.FieldItemKey;
                if (string.IsNullOrEmpty(fieldItemKey))
                {
                    return null;
                }
                FieldItem item = NaviService.StorageManager.FieldItemHandler.List.GetItem(fieldItemKey);
                if (item != null)
                {
                    return item.Module;
                }
                return null;
            }
        }

        /// <summary>
        /// These hold the modules seen at the previous poll; UpdateModules compares against them to
        /// detect a change.
        /// </summary>
        private GeoInfoModule LastRefLineModule
        {
            get;
            set;
        }

        private GeoInfoModule LastFieldModule
        {
            get;
            set;
        }

        /// <summary>
        /// StartMapView sets this and StopMapView clears it; it ends the polling loop and disables
        /// the paint handler.
        /// </summary>
        private bool ModulesUpdating
        {
            get;
            set;
        }

        public RefLineMapView(Context context) : base(context)
        { }

        public RefLineMapView(Context context, IAttributeSet attrs) : base(context, attrs)
        { }

        public RefLineMapView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        { }
        private const int ModulesUpdatingInterval = 500;
        public override void StartMapView()
        {
            // Only a view that is not already running starts a loop, so repeated starts add no
            // pollers.
            if (!this.IsRunning)
            {
                this.ModulesUpdating = true;
                NaviService.ThreadPool.QueueWorkItem(delegate (object o)
                {
                    while (this.ModulesUpdating)
                    {
                        // The loop sleeps first, so the first poll comes 500 ms after start; after
                        // StopMapView clears the flag, the loop ends within one interval.
                        System.Threading.Thread.Sleep(RefLineMapView.ModulesUpdatingInterval);
                        this.UpdateModules();
                    }
                    return null;
                });
            }
            base.StartMapView();
        }

        public override void StopMapView()
        {
            this.ModulesUpdating = false;
            base.StopMapView();
        }

        public void ResetViewParameter()
        {
            if (Item != null)
            {
                double modelSize = 0.0;
                Vector3 size = this.Item.ShapeMaxUtmPoint - this.Item.ShapeMinUtmPoint;
                modelSize = size.L;
                this.ViewParameter.RefUtmPoint = this.Item.ShapeMinUtmPoint + size / 2.0;
                this.ViewParameter.RefDirection = Item.RefDirection;
                double pixelPerMeter = 1.0;
                if (0 < modelSize)
                    pixelPerMeter = Math.Max(Width, Height) / (modelSize * 1.5);
                ViewParameter.PixelPerMeter = pixelPerMeter;
            }
            this.ViewParameter.Direction = 0.0;
        }

        public void UpdateModules()
        {
            GeoInfoModule refLineModule = this.RefLineModule;
            GeoInfoModule fieldModule = this.FieldModule;
            // The selection is written on every poll, so the controller follows the field item
            // once its module appears.
            this.MapViewController.SelectedGeoInfoModule = fieldModule;
            // Compared with the previous poll's modules, so a module being loaded or replaced
            // triggers one reset, not one per poll.
            if (refLineModule != this.LastRefLineModule || fieldModule != this.LastFieldModule)
            {
                this.ResetViewParameter();
            }
            this.LastRefLineModule = refLineModule;
            this.LastFieldModule = fieldModule;
        }

        protected override void Initialize()
        {
            base.Initialize();

            //根線Painterの色指定
            this.RefLinePainter.PolylinePainter.ColorMode = ShapePainter.ColorModeEnum.UserColor;
            // A near-opaque color (alpha 230 of 255), which takes effect because the polyline
            // painter is switched to user colors.
            this.RefLinePainter.RefLinePaint.Color = Color.Argb(230, 255, 0, 128);

            IsInExplorerMode = true;
        }

        private void MapViewController_BackBufferPainted(object sender, ModuleMapViewBufferEventArgs e)
        {
            // After StopMapView, neither reference lines nor placeholders are drawn, even if
            // painting continues.
            if (!this.ModulesUpdating)
            {
                return;
            }

            if (e.NavigatorMapBuffer == null || e.NavigatorMapBuffer.Bitmap == null || e.NavigatorMapBuffer.Canvas == null)
            {
                return;
            }

            //根線アイテムあり
            if (Item is not null)
            {
                //標準モジュールあり
                if (this.Item.Module != null)
                {
                    // With no stored reference line, the vehicle's current position from the
                    // auto-drive module is passed; when a line exists, null is passed instead.
                    if (!Item.RefLineExists)
                    {
                        //引照線がない場合は現在位置を渡して描画する
                        RefLinePainter.DrawRefLines(e.NavigatorMapBuffer.Canvas, e.NavigatorMapBuffer.ViewParameter, Item, NaviService.GuidanceController.AutoDriveModule.MobileStatus.Position, NaviService.NaviSettings.BasicSettings.GuidanceLineColorStyle);

                    }
                    else
                    {
                        //引照線の座標を引照アイテムから取得している
                        RefLinePainter.DrawRefLines(e.NavigatorMapBuffer.Canvas, e.NavigatorMapBuffer.ViewParameter, Item, null, NaviService.NaviSettings.BasicSettings.GuidanceLineColorStyle);
                    }
                }
                //標準モジュールが外部ファイルにない場合
                else
                {
                    //フィールドの座標をもとに未読み込み領域を表示する
                    Canvas Canvas = e.NavigatorMapBuffer.Canvas;
                    ViewParameter ViewParameter = e.NavigatorMapBuffer.ViewParameter;
                    // The placeholder covers the item's bounding box in screen space.
                    System.Drawing.PointF point1 = ViewParameter.ToScreenPoint(this.Item.ShapeMinUtmPoint);
                    System.Drawing.PointF point2 = ViewParameter.ToScreenPoint(this.Item.ShapeMaxUtmPoint);

                    this.DrawUnloadedArea(Canvas, ViewParameter, point1, point2);
                }

            }
        }

    }

}
