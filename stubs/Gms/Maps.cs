// Stand-in for Google Maps for Android (Android.Gms.Maps), not served; a map is not rendered here.
// The map view hands its map to the ready callback; the map keeps the markers, polylines, polygons
// and circles added to it (until removed) and its camera, which moves to the target or bounds asked
// for and then reports idle. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps.Model
{
	public class LatLng : Java.Lang.Object
	{
		public LatLng(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }
	}

	public class LatLngBounds : Java.Lang.Object
	{
		public LatLng Southwest { get; }
		public LatLng Northeast { get; }
		public LatLngBounds(LatLng southwest, LatLng northeast) { Southwest = southwest; Northeast = northeast; }
		public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);

		public class Builder
		{
			private readonly List<LatLng> _Points = new List<LatLng>();
			public Builder Include(LatLng point) { _Points.Add(point); return this; }
			/// <summary>As Maps does, a builder with no point cannot build.</summary>
			public LatLngBounds Build()
			{
				if (_Points.Count == 0) throw new Java.Lang.IllegalStateException("no included points");
				return new LatLngBounds(new LatLng(_Points.Min(p => p.Latitude), _Points.Min(p => p.Longitude)), new LatLng(_Points.Max(p => p.Latitude), _Points.Max(p => p.Longitude)));
			}
		}
	}

	public class CameraPosition : Java.Lang.Object
	{
		public LatLng Target { get; }
		public float Zoom { get; }
		public float Bearing { get; }
		public float Tilt { get; }
		public CameraPosition(LatLng target, float zoom, float tilt, float bearing) { Target = target; Zoom = zoom; Tilt = tilt; Bearing = bearing; }

		public class Builder
		{
			private LatLng _Target = new LatLng(0, 0);
			private float _Zoom, _Bearing, _Tilt;
			public Builder Target(LatLng target) { _Target = target; return this; }
			public Builder Zoom(float zoom) { _Zoom = zoom; return this; }
			public Builder Bearing(float bearing) { _Bearing = bearing; return this; }
			public Builder Tilt(float tilt) { _Tilt = tilt; return this; }
			public CameraPosition Build() => new CameraPosition(_Target, _Zoom, _Tilt, _Bearing);
		}
	}

	public class BitmapDescriptor : Java.Lang.Object
	{
		internal Bitmap Bitmap { get; set; }
		internal float Hue { get; set; }
	}

	public static class BitmapDescriptorFactory
	{
		public const float HueRed = 0f;
		public const float HueGreen = 120f;
		public const float HueBlue = 240f;
		public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor { Bitmap = image };
		public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor();
		public static BitmapDescriptor DefaultMarker(float hue) => new BitmapDescriptor { Hue = hue };
	}

	public class PatternItem : Java.Lang.Object
	{
		public float Length { get; }
		protected PatternItem(float length) { Length = length; }
	}

	public class Dash : PatternItem
	{
		public Dash(float length) : base(length) { }
	}

	public class Gap : PatternItem
	{
		public Gap(float length) : base(length) { }
	}

	/// <summary>What every shape on the map has: removing it takes it off its map.</summary>
	public abstract class MapShape : Java.Lang.Object
	{
		internal GoogleMap Map { get; set; }
		public bool IsVisible { get; set; } = true;
		public void Remove() => Map?.RemoveShape(this);
	}

	public class MarkerOptions : Java.Lang.Object
	{
		internal LatLng Position_;
		internal BitmapDescriptor Icon_;
		internal string Title_;
		internal float AnchorU = 0.5f, AnchorV = 1f;
		public MarkerOptions SetPosition(LatLng position) { Position_ = position; return this; }
		public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon_ = icon; return this; }
		public MarkerOptions SetTitle(string title) { Title_ = title; return this; }
		public MarkerOptions Anchor(float u, float v) { AnchorU = u; AnchorV = v; return this; }
	}

	public class Marker : MapShape
	{
		public LatLng Position { get; set; }
		public BitmapDescriptor Icon { get; set; }
		public string Title { get; set; }
	}

	public class PolylineOptions : Java.Lang.Object
	{
		internal readonly List<LatLng> Points = new List<LatLng>();
		internal int Color_ = Android.Graphics.Color.Black;
		internal float Width_ = 10f;
		internal bool Visible_ = true;
		internal IList<PatternItem> Pattern_;
		public PolylineOptions Add(params LatLng[] points) { Points.AddRange(points); return this; }
		public PolylineOptions InvokeColor(int color) { Color_ = color; return this; }
		public PolylineOptions InvokeWidth(float width) { Width_ = width; return this; }
		public PolylineOptions InvokePattern(IList<PatternItem> pattern) { Pattern_ = pattern; return this; }
		public PolylineOptions Visible(bool visible) { Visible_ = visible; return this; }
	}

	public class Polyline : MapShape
	{
		public IList<LatLng> Points { get; set; }
		public int Color { get; set; }
		public float Width { get; set; }
		public IList<PatternItem> Pattern { get; set; }
	}

	public class PolygonOptions : Java.Lang.Object
	{
		internal readonly List<LatLng> Points = new List<LatLng>();
		internal int FillColor_, StrokeColor_ = Android.Graphics.Color.Black;
		internal float StrokeWidth_ = 10f;
		public PolygonOptions Add(params LatLng[] points) { Points.AddRange(points); return this; }
		public PolygonOptions InvokeFillColor(int color) { FillColor_ = color; return this; }
		public PolygonOptions InvokeStrokeColor(int color) { StrokeColor_ = color; return this; }
		public PolygonOptions InvokeStrokeWidth(float width) { StrokeWidth_ = width; return this; }
	}

	public class Polygon : MapShape
	{
		public IList<LatLng> Points { get; set; }
		public int FillColor { get; set; }
		public int StrokeColor { get; set; }
		public float StrokeWidth { get; set; }
	}

	public class CircleOptions : Java.Lang.Object
	{
		internal LatLng Center_;
		internal double Radius_;
		internal int FillColor_;
		internal float StrokeWidth_ = 10f;
		public CircleOptions InvokeCenter(LatLng center) { Center_ = center; return this; }
		public CircleOptions InvokeRadius(double radius) { Radius_ = radius; return this; }
		public CircleOptions InvokeFillColor(int color) { FillColor_ = color; return this; }
		public CircleOptions InvokeStrokeWidth(float width) { StrokeWidth_ = width; return this; }
	}

	public class Circle : MapShape
	{
		public LatLng Center { get; set; }
		public double Radius { get; set; }
		public int FillColor { get; set; }
	}
}

namespace Android.Gms.Maps
{
	public interface IOnMapReadyCallback
	{
		void OnMapReady(GoogleMap googleMap);
	}

	public static class MapsInitializer
	{
		public static int Initialize(Context context) => 0;
	}

	public class UiSettings : Java.Lang.Object
	{
		public bool ZoomControlsEnabled { get; set; }
		public bool ZoomGesturesEnabled { get; set; } = true;
		public bool CompassEnabled { get; set; }
		public bool MapToolbarEnabled { get; set; } = true;
		public bool ScrollGesturesEnabled { get; set; } = true;
		public bool RotateGesturesEnabled { get; set; } = true;
		public bool TiltGesturesEnabled { get; set; } = true;
		public void SetAllGesturesEnabled(bool enabled) { ZoomGesturesEnabled = ScrollGesturesEnabled = RotateGesturesEnabled = TiltGesturesEnabled = enabled; }
	}

	/// <summary>A camera move: to a position, or to fit bounds (at the zoom where they fit a 256 px world tile per zoom step).</summary>
	public class CameraUpdate : Java.Lang.Object
	{
		internal CameraPosition Position { get; set; }
		internal LatLngBounds Bounds { get; set; }
	}

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewCameraPosition(CameraPosition position) => new CameraUpdate { Position = position };
		public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate { Position = new CameraPosition(latLng, -1, 0, 0) };
		public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate { Position = new CameraPosition(latLng, zoom, 0, 0) };
		public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate { Bounds = bounds };
	}

	public class GoogleMap : Java.Lang.Object
	{
		public const int MapTypeNone = 0;
		public const int MapTypeNormal = 1;
		public const int MapTypeSatellite = 2;
		public const int MapTypeTerrain = 3;
		public const int MapTypeHybrid = 4;

		public interface IOnMapLoadedCallback
		{
			void OnMapLoaded();
		}

		public interface ICancelableCallback
		{
			void OnCancel();
			void OnFinish();
		}

		private readonly List<Model.MapShape> _Shapes = new List<Model.MapShape>();

		public int MapType { get; set; } = MapTypeNormal;
		public UiSettings UiSettings { get; } = new UiSettings();
		public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2, 0, 0);
		public float MaxZoomLevel => 21f;
		public float MinZoomLevel => 2f;
		public event EventHandler CameraIdle;

		public IReadOnlyList<Model.MapShape> Shapes { get { lock (_Shapes) return _Shapes.ToList(); } }

		private T Add<T>(T shape) where T : Model.MapShape
		{
			shape.Map = this;
			lock (_Shapes) _Shapes.Add(shape);
			return shape;
		}

		internal void RemoveShape(Model.MapShape shape) { lock (_Shapes) _Shapes.Remove(shape); }

		public Marker AddMarker(MarkerOptions options) => Add(new Marker { Position = options.Position_, Icon = options.Icon_, Title = options.Title_ });
		public Polyline AddPolyline(PolylineOptions options) => Add(new Polyline { Points = options.Points.ToList(), Color = options.Color_, Width = options.Width_, Pattern = options.Pattern_, IsVisible = options.Visible_ });
		public Polygon AddPolygon(PolygonOptions options) => Add(new Polygon { Points = options.Points.ToList(), FillColor = options.FillColor_, StrokeColor = options.StrokeColor_, StrokeWidth = options.StrokeWidth_ });
		public Circle AddCircle(CircleOptions options) => Add(new Circle { Center = options.Center_, Radius = options.Radius_, FillColor = options.FillColor_ });
		public void Clear() { lock (_Shapes) _Shapes.Clear(); }

		public void SetOnMapLoadedCallback(IOnMapLoadedCallback callback) => callback?.OnMapLoaded();

		public void MoveCamera(CameraUpdate update)
		{
			CameraPosition = Apply(update);
			CameraIdle?.Invoke(this, EventArgs.Empty);
		}

		public void AnimateCamera(CameraUpdate update) => AnimateCamera(update, 0, null);

		public void AnimateCamera(CameraUpdate update, int durationMs, ICancelableCallback callback)
		{
			MoveCamera(update);
			callback?.OnFinish();
		}

		private CameraPosition Apply(CameraUpdate update)
		{
			if (update.Bounds != null)
			{
				// The zoom at which the larger side of the bounds spans one 256 px tile.
				double span = Math.Max(update.Bounds.Northeast.Latitude - update.Bounds.Southwest.Latitude, update.Bounds.Northeast.Longitude - update.Bounds.Southwest.Longitude);
				float zoom = span <= 0 ? MaxZoomLevel : (float)Math.Clamp(Math.Log2(360.0 / span), MinZoomLevel, MaxZoomLevel);
				return new CameraPosition(update.Bounds.Center, zoom, 0, 0);
			}
			var p = update.Position;
			return new CameraPosition(p.Target, p.Zoom < 0 ? CameraPosition.Zoom : Math.Clamp(p.Zoom, MinZoomLevel, MaxZoomLevel), p.Tilt, p.Bearing);
		}
	}

	/// <summary>The map's view: its map is handed to the ready callback once asked for.</summary>
	public class MapView : Android.Widget.FrameLayout
	{
		private GoogleMap _Map;

		public MapView(Context context) : base(context) { }
		public MapView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public void GetMapAsync(IOnMapReadyCallback callback)
		{
			_Map ??= new GoogleMap();
			Post(() => callback.OnMapReady(_Map));
		}

		public void OnCreate(Bundle savedInstanceState) { }
		public void OnStart() { }
		public void OnResume() { }
		public void OnPause() { }
		public void OnStop() { }
		public void OnDestroy() { }
		public void OnLowMemory() { }
		public void OnSaveInstanceState(Bundle outState) { }
	}
}
