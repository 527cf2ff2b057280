/*
 * Map view that shows one field item centered and scaled to fit, with its module selected on the
 * map controller. Setting Item selects the module and recomputes the view. After each back-buffer
 * paint, a field without a module gets an unloaded-area placeholder over its bounding box.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Aid.AgriBusNavi.Sync;
using Aid.GeoInfo;
using Aid.GeoInfo.View;
using Aid.Geometry;
using static Android.Graphics.Bitmap;


namespace Aid.AgriBusNavi.Views
{
    public class FieldMapView : MapViewBase2D
    {
        public override MapViewBuffer2D MapViewBuffer
        {
            set
            {
                base.MapViewBuffer = value;
                // The paint handler attaches when a buffer is assigned, so placeholders appear
                // only after that.
                MapViewController.BackBufferPainted += MapViewController_BackBufferPainted;
            }
        }

        private GeoInfoItem _Item;
        public GeoInfoItem Item
        {
            get
            {
                return this._Item;
            }
            set
            {
                this._Item = value;
                if (this.Item != null)
                {
                    // The controller draws the selected module; clearing Item also clears the
                    // selection.
                    this.MapViewController.SelectedGeoInfoModule = this.Item.Module;
                }
                else
                {
                    this.MapViewController.SelectedGeoInfoModule = null;
                }
                this.ResetViewParameter();
            }
        }

        public FieldMapView(Context context) : base(context)
        { }

        public FieldMapView(Context context, IAttributeSet attrs) : base(context, attrs)
        { }

        public FieldMapView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        { }

        public void ResetViewParameter()
        {
            if (Item != null)
            {
                double modelSize = 0.0;

                // size spans the bounding box and size.L is its diagonal; the view centers on the
                // box midpoint.
                Vector3 size = this.Item.ShapeMaxUtmPoint - this.Item.ShapeMinUtmPoint;
                modelSize = size.L;
                this.ViewParameter.RefUtmPoint = this.Item.ShapeMinUtmPoint + size / 2.0;

                //DI受信完了した農場の場合
                if (this.Item.ItemStatus == Aid.AgriBusNavi.Sync.ItemStatusEnum.Load)
                {
                    // Only fields whose module is loaded have a shape to take the reference
                    // direction from; others are drawn unrotated.
                    this.ViewParameter.RefDirection = Item.Module.Shape.RefDirection;
                }
                else
                {
                    this.ViewParameter.RefDirection = 0;
                }

                double pixelPerMeter = 1.0;
                if (0.0 < modelSize)
                    pixelPerMeter = Math.Min(this.Width, this.Height) / (modelSize * 1.1);
                this.ViewParameter.PixelPerMeter = pixelPerMeter;
            }
            // The direction is reset even when there is no item.
            this.ViewParameter.Direction = 0.0;
        }

        protected override void Initialize()
        {
            base.Initialize();

            this.IsInExplorerMode = true;
        }

        private void MapViewController_BackBufferPainted(object sender, ModuleMapViewBufferEventArgs e)
        {
            // A buffer lacking its bitmap or canvas is skipped.
            if ((e.NavigatorMapBuffer == null) || (e.NavigatorMapBuffer.Bitmap == null) || (e.NavigatorMapBuffer.Canvas == null))
                return;

            //アイテムあり
            //標準モジュールなし
            if (this.Item is not null && this.Item.Module is null)
            {
                Canvas Canvas = e.NavigatorMapBuffer.Canvas;
                ViewParameter ViewParameter = e.NavigatorMapBuffer.ViewParameter;

                // The box corners become screen points, and DrawUnloadedArea paints the
                // placeholder between them.
                System.Drawing.PointF point1 = ViewParameter.ToScreenPoint(this.Item.ShapeMinUtmPoint);
                System.Drawing.PointF point2 = ViewParameter.ToScreenPoint(this.Item.ShapeMaxUtmPoint);

                this.DrawUnloadedArea(Canvas, ViewParameter, point1, point2);
            }
        }

    }
}
