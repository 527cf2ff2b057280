/*
 * Shows one recorded task on a 2D map. The view is fitted to the task's field, its track or its
 * stored extent, and the track is painted onto the navigator buffer each time the back buffer is
 * repainted. While the view runs, a background loop polls every ModulesUpdatingInterval
 * milliseconds to pick up the field module and refit the view when the item or field changes.
 * Setting Item refits immediately, and StartMapView and StopMapView switch the polling loop and
 * the painting on and off together through ModulesUpdating.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Android.Content;
using Android.Graphics;
using Android.Util;
using Aid.Geometry;
using Aid.GeoInfo;
using Aid.GeoInfo.View;

namespace Aid.AgriBusNavi.Views
{
    public class  TaskRecordMapView : MapViewBase2D
    {
        #region Constants

        /// <summary>
        /// Polling period in milliseconds for UpdateModules while the view runs.
        /// </summary>
        const int ModulesUpdatingInterval = 500;

        #endregion

        #region Fields

        TaskRecordItem _Item;

        #endregion

        #region Properties

        public override MapViewBuffer2D MapViewBuffer
        {
            set
            {
                base.MapViewBuffer = value;
                // The paint handler is hooked to the controller after the base setter has stored
                // the new buffer.
                MapViewController.BackBufferPainted += MapViewController_BackBufferPainted;
            }
        }

        public TaskRecordItem Item
        {
            get
            {
                return _Item;
            }
            set
            {
                _Item = value;
                // Refits as soon as a new item is assigned, without waiting for the next poll.
                ResetViewParameter();
            }
        }

        public GeoInfoModule TrackModule
        {
            get
            {
                if (Item == null)
                {
                    return null;
                }

                return Item.Module;
            }
        }

        public GeoInfoModule FieldModule
        {
            get
            {
                if (Item == null)
                {
                    return null;
                }

                // The field is resolved through the storage manager by key; the result is null
                // when the item has no key or the field is not in the stored list.
                string fieldKey = Item.FieldItemKey;
                if (string.IsNullOrEmpty(fieldKey))
                {
                    return null;
                }

                FieldItem fieldItem = NaviService.StorageManager.FieldItemHandler.List.GetItem(fieldKey);
                if (fieldItem != null)
                {
                    return fieldItem.Module;
                }

                return null;
            }
        }

        /// <summary>
        /// LastItem and LastFieldModule hold what the previous poll saw, so UpdateModules can
        /// detect a change.
        /// </summary>
        private GeoInfoItem LastItem { get; set; }

        private GeoInfoModule LastFieldModule { get; set; }

        /// <summary>
        /// Keeps the polling loop alive and gates painting in MapViewController_BackBufferPainted.
        /// </summary>
        private bool ModulesUpdating { get; set; }

        #endregion

        #region Constructors

        public TaskRecordMapView(Context context)
            : base(context)
        {
        }

        public TaskRecordMapView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public TaskRecordMapView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }
        #endregion

        #region Methods

        public override void StartMapView()
        {
            if (!IsRunning)
            {
                ModulesUpdating = true;
                Task.Run(async () =>
                {
                    while (ModulesUpdating)
                    {
                        // Waits before each update, so the first UpdateModules runs one interval
                        // after start, and the loop ends at the first check after StopMapView
                        // clears the flag.
                        await Task.Delay(ModulesUpdatingInterval);
                        UpdateModules();
                    }
                });
            }

            base.StartMapView();
        }

        public override void StopMapView()
        {
            ModulesUpdating = false;

            base.StopMapView();
        }

        /// <summary>
        /// Centres and scales the view on the best extent available, preferring the field outline,
        /// then the track, then the item's stored min and max corners. The scale fits the extent
        /// length, L of the size vector, into the smaller view dimension with a 10% margin. For a
        /// 200 m extent in a view 800 px wide and 1000 px tall, 800 / 220 ≈ 3.64 pixels per metre.
        /// A zero extent keeps 1 pixel per metre, and with no item the view returns to the origin
        /// at that scale.
        /// </summary>
        public void ResetViewParameter()
        {
            if (Item != null)
            {
                GeoInfoModule trackModule = TrackModule;
                GeoInfoModule fieldModule = FieldModule;

                double max = 0;
                if (fieldModule != null)
                {
                    Shape shape = fieldModule.Shape;
                    Vector3 size = shape.Size;
                    max = size.L;
                    ViewParameter.RefUtmPoint = shape.CenterUtmPoint;
                    ViewParameter.RefDirection = 0;
                }
                else if (trackModule != null)
                {
                    Shape shape = trackModule.Shape;
                    max = shape.Size.L;
                    ViewParameter.RefUtmPoint = shape.CenterUtmPoint;
                    ViewParameter.RefDirection = 0;
                }
                else
                {
                    Aid.Geometry.Vector3 size = Item.ShapeMaxUtmPoint - Item.ShapeMinUtmPoint;
                    max = size.L;
                    ViewParameter.RefUtmPoint = Item.ShapeMinUtmPoint + size / 2;
                    ViewParameter.RefDirection = 0;
                }

                double scale = 1d;
                if (0 < max)
                {
                    scale = Math.Min(Width, Height) / (max * 1.1);
                }
                ViewParameter.PixelPerMeter = scale;
            }
            else
            {
                ViewParameter.RefUtmPoint = UtmPoint.Zero;
                ViewParameter.RefDirection = 0;
                ViewParameter.PixelPerMeter = 1;
            }
            // Rotation is cleared whichever branch ran.
            ViewParameter.Direction = 0;
        }

        /// <summary>
        /// Called from the polling loop. It marks the field as the selected module and refits only
        /// when the item or its field module differs from the last poll, so an unchanged view is
        /// not reset every interval.
        /// </summary>
        public void UpdateModules()
        {
            GeoInfoModule fieldModule = FieldModule;
            MapViewController.SelectedGeoInfoModule = fieldModule;
            if (Item != LastItem || fieldModule != LastFieldModule)
            {
                ResetViewParameter();
            }
            LastItem = Item;
            LastFieldModule = fieldModule;
        }

        protected override void Initialize()
        {
            base.Initialize();

            IsInExplorerMode = true;
        }

        /// <summary>
        /// Draws the task's track onto the freshly painted navigator buffer. Nothing is drawn while
        /// stopped, or when the buffer, its bitmap or its canvas is missing.
        /// </summary>
        private void MapViewController_BackBufferPainted(object sender, ModuleMapViewBufferEventArgs e)
        {
            if (!ModulesUpdating)
            {
                return;
            }
            if (e.NavigatorMapBuffer == null || e.NavigatorMapBuffer.Bitmap == null || e.NavigatorMapBuffer.Canvas == null)
            {
                return;
            }

            if (Item != null)
            {
                // Section settings are copied from the item before each draw so the painter
                // renders this record's implement sections.
                MapViewBuffer.MapViewController.TrackPointsPainter.UseSectionControl = Item.UseSectionControl;
                MapViewBuffer.MapViewController.TrackPointsPainter.NumOfSections = Item.NumOfSections;
                MapViewBuffer.MapViewController.TrackPointsPainter.SectionWidthList = Item.SectionWidthList.ToList();
                MapViewBuffer.MapViewController.TrackPointsPainter.ShowOverlappedSections = NaviService.NaviSettings.CurrentImplementSetting.ShowOverlappedSections;

                GeoInfoModule trackModule = TrackModule;
                if (trackModule != null)
                {
                    Aid.GeoInfo.NumericAttributeInfo info = null;
                    info = trackModule.Shape.GetNumericAttributeInfo(TrackPointsNumericAttributeInfoName);
                    // The track is coloured by its numeric attribute only when it carries the
                    // selected attribute and a colour scale is set; otherwise it is drawn entirely
                    // in TrackColor.
                    if (info == null || TrackPointsNumericAttributeColorInfo == null)
                    {

                        MapViewBuffer.MapViewController.TrackPointsPainter.DrawShape(trackModule.Shape, e.NavigatorMapBuffer.Canvas,
                            e.NavigatorMapBuffer.ViewParameter, TrackColor, 1, Item.ImplmentOffset);
                    }
                    else
                    {
                        MapViewBuffer.MapViewController.TrackPointsPainter.DrawShape(trackModule.Shape, e.NavigatorMapBuffer.Canvas,
                            e.NavigatorMapBuffer.ViewParameter, info, TrackPointsNumericAttributeColorInfo, null, Item.ImplmentOffset);
                    }
                }
                else
                {
                    // With no track module loaded, only the item's stored extent is marked, using
                    // its min and max UTM corners converted to screen coordinates.
                    Canvas canvas = e.NavigatorMapBuffer.Canvas;
                    ViewParameter viewParameter = e.NavigatorMapBuffer.ViewParameter;
                    System.Drawing.PointF screenMin = viewParameter.ToScreenPoint(Item.ShapeMinUtmPoint);
                    System.Drawing.PointF screenMax = viewParameter.ToScreenPoint(Item.ShapeMaxUtmPoint);
                    DrawUnloadedArea(canvas, viewParameter, screenMin, screenMax);
                }
            }
        }
        #endregion
    }
}
