// Stand-in for Google Maps for Android (Android.Gms.Maps, Android.Gms.Maps.Model), not served: a map that
// keeps the markers, polylines, polygons and circles the app adds, its camera (on a Web Mercator
// projection of the map view's size) and its listeners. A touch on the map view pans the camera; a tap
// hits the marker under it (MarkerClick) or else the map (MapClick), as the real map hands them to the
// app. No tiles are loaded and nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Maps
{
	public interface IOnMapReadyCallback
	{
		void OnMapReady(GoogleMap googleMap);
	}

	public static class MapsInitializer
	{
		/// <summary>
		/// Does nothing and always answers 0, the success code; the real call loads the maps
		/// library and can fail.
		/// </summary>
		public static int Initialize(Context context) => 0;
	}

	/// <summary>A view holding a map: the map is made on OnCreate and handed to GetMapAsync's callback on the main looper.</summary>
	public class MapView : FrameLayout
	{
		private GoogleMap _Map;
		private float _DownX, _DownY, _LastX, _LastY;
		private bool _Dragged;

		public MapView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		private GoogleMap Map => _Map ??= new GoogleMap(this);

		/// <summary>The size the camera projects on: the laid-out size, else the screen's.</summary>
		internal int MapWidth => Width > 0 ? Width : Resources.DisplayMetrics.WidthPixels;
		internal int MapHeight => Height > 0 ? Height : Resources.DisplayMetrics.HeightPixels;

		public void OnCreate(Bundle savedInstanceState) => _ = Map;
		/// <summary>
		/// These lifecycle calls do nothing here; the real MapView needs each of them forwarded to
		/// start, pause and release its rendering.
		/// </summary>
		public void OnStart() { }
		public void OnResume() { }
		public void OnPause() { }
		public void OnStop() { }
		public void OnDestroy() { }
		public void OnLowMemory() { }
		public void OnSaveInstanceState(Bundle outState) { }

		public void GetMapAsync(IOnMapReadyCallback callback)
		{
			var map = Map;
			Post(() =>
			{
				callback.OnMapReady(map);
				// The map counts as loaded right after the ready callback returns, with no tiles
				// fetched; the real map reports loading only once rendering finishes.
				map.Load();
			});
		}

		/// <summary>One finger: a drag pans the camera, a tap hits a marker or the map.</summary>
		public override bool OnTouchEvent(MotionEvent e)
		{
			float slop = 8 * Resources.DisplayMetrics.Density;
			// Only one-finger drags and taps are read; pinch, double-tap, tilt and rotate gestures
			// do nothing here, unlike on the real map.
			switch (e.ActionMasked)
			{
				case MotionEventActions.Down:
					_DownX = _LastX = e.GetX();
					_DownY = _LastY = e.GetY();
					_Dragged = false;
					break;
				case MotionEventActions.Move:
					_Dragged |= Math.Abs(e.GetX() - _DownX) > slop || Math.Abs(e.GetY() - _DownY) > slop;
					if (_Dragged && Map.UiSettings.ScrollGesturesEnabled)
					{
						Map.Pan(_LastX - e.GetX(), _LastY - e.GetY());
						_LastX = e.GetX();
						_LastY = e.GetY();
					}
					break;
				case MotionEventActions.Up:
					if (_Dragged)
					{
						Map.NotifyIdle();
					}
					else
					{
						Map.Tap(e.GetX(), e.GetY());
					}
					break;
			}
			return true;
		}
	}

	public sealed class UiSettings : Java.Lang.Object
	{
		public bool ZoomControlsEnabled { get; set; }
		public bool CompassEnabled { get; set; } = true;
		public bool MapToolbarEnabled { get; set; } = true;
		public bool ScrollGesturesEnabled { get; set; } = true;
		/// <summary>
		/// Of these flags only ScrollGesturesEnabled is read in this stub; the others are kept and
		/// change nothing.
		/// </summary>
		public bool ZoomGesturesEnabled { get; set; } = true;
		public bool TiltGesturesEnabled { get; set; } = true;
		public bool RotateGesturesEnabled { get; set; } = true;

		public void SetAllGesturesEnabled(bool enabled)
		{
			ScrollGesturesEnabled = ZoomGesturesEnabled = TiltGesturesEnabled = RotateGesturesEnabled = enabled;
		}
	}

	/// <summary>A camera move: the position it leads to from the map's current one.</summary>
	public sealed class CameraUpdate : Java.Lang.Object
	{
		internal CameraUpdate(Func<GoogleMap, CameraPosition> target) { Target = target; }
		internal Func<GoogleMap, CameraPosition> Target { get; }
	}

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate(map => cameraPosition);

		public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate(map => new CameraPosition(latLng, map.CameraPosition.Zoom, map.CameraPosition.Tilt, map.CameraPosition.Bearing));

		/// <summary>The highest zoom at which the bounds fit in the map less the padding on each side, centred on them.</summary>
		public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(map =>
		{
			// Before layout the screen's size stands in, where the real map throws until the view
			// has been laid out.
			double width = map.View.MapWidth - 2 * padding;
			double height = map.View.MapHeight - 2 * padding;
			if (width <= 0 || height <= 0)
			{
				throw new Java.Lang.IllegalStateException("Error using newLatLngBounds(LatLngBounds, int): View size is too small after padding is applied.");
			}
			double spanX = Mercator.X(bounds.Northeast.Longitude) - Mercator.X(bounds.Southwest.Longitude);
			double spanY = Mercator.Y(bounds.Southwest.Latitude) - Mercator.Y(bounds.Northeast.Latitude);
			double scale = Math.Min(spanX > 0 ? width / spanX : double.MaxValue, spanY > 0 ? height / spanY : double.MaxValue);
			float zoom = (float)Math.Log2(scale / (Mercator.TileSize * map.Density));
			return new CameraPosition(bounds.Center, Math.Clamp(zoom, map.MinZoomLevel, map.MaxZoomLevel), 0, 0);
		});
	}

	/// <summary>Web Mercator: a world of TileSize × 2^zoom density-independent pixels, x and y from 0 to 1.</summary>
	internal static class Mercator
	{
		public const double TileSize = 256;
		public static double X(double longitude) => (longitude + 180) / 360;
		public static double Y(double latitude)
		{
			double sin = Math.Sin(latitude * Math.PI / 180);
			return 0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI);
		}
		public static double Longitude(double x) => x * 360 - 180;
		public static double Latitude(double y) => 90 - 360 * Math.Atan(Math.Exp((y - 0.5) * 2 * Math.PI)) / Math.PI;
	}

	/// <summary>The map: keeps what the app adds and its camera, and tells its listeners of taps and camera moves.</summary>
	public sealed class GoogleMap : Java.Lang.Object
	{
		public const int MapTypeNormal = 1;
		public const int MapTypeSatellite = 2;

		public interface IOnMapLoadedCallback
		{
			void OnMapLoaded();
		}

		public interface ICancelableCallback
		{
			void OnCancel();
			void OnFinish();
		}

		public interface IOnCameraMoveListener
		{
			void OnCameraMove();
		}

		public class MarkerClickEventArgs : EventArgs
		{
			public MarkerClickEventArgs(bool handled, Marker marker) { Handled = handled; Marker = marker; }
			public bool Handled { get; set; }
			public Marker Marker { get; }
		}

		public class MapClickEventArgs : EventArgs
		{
			public MapClickEventArgs(LatLng point) { Point = point; }
			public LatLng Point { get; }
		}

		private readonly List<Marker> _Markers = new List<Marker>();
		private readonly List<Polyline> _Polylines = new List<Polyline>();
		private readonly List<Polygon> _Polygons = new List<Polygon>();
		private readonly List<Circle> _Circles = new List<Circle>();
		private readonly List<IOnMapLoadedCallback> _LoadedCallbacks = new List<IOnMapLoadedCallback>();
		private IOnCameraMoveListener _CameraMoveListener;
		private bool _Loaded;
		private int _NextId;

		internal GoogleMap(MapView view) { View = view; }

		internal MapView View { get; }
		internal float Density => View.Resources.DisplayMetrics.Density;

		public int MapType { get; set; } = MapTypeNormal;
		public UiSettings UiSettings { get; } = new UiSettings();
		public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2, 0, 0);
		/// <summary>
		/// Fixed here; on the real map the maximum zoom depends on the map type and the place
		/// shown.
		/// </summary>
		public float MaxZoomLevel => 21f;
		public float MinZoomLevel => 2f;

		/// <summary>What is on the map now, in the order it was added.</summary>
		public IReadOnlyList<Marker> Markers => _Markers;
		public IReadOnlyList<Polyline> Polylines => _Polylines;
		public IReadOnlyList<Polygon> Polygons => _Polygons;

		public event EventHandler<MarkerClickEventArgs> MarkerClick;
		public event EventHandler<MapClickEventArgs> MapClick;
		public event EventHandler CameraIdle;

		private string NextId(string prefix) => prefix + _NextId++;

		public Marker AddMarker(MarkerOptions options)
		{
			var marker = new Marker(this, NextId("m"), options);
			_Markers.Add(marker);
			return marker;
		}

		public Polyline AddPolyline(PolylineOptions options)
		{
			var polyline = new Polyline(this, NextId("pl"), options);
			_Polylines.Add(polyline);
			return polyline;
		}

		public Polygon AddPolygon(PolygonOptions options)
		{
			var polygon = new Polygon(this, NextId("pg"), options);
			_Polygons.Add(polygon);
			return polygon;
		}

		public Circle AddCircle(CircleOptions options)
		{
			var circle = new Circle(this, NextId("ci"), options);
			_Circles.Add(circle);
			return circle;
		}

		internal void Remove(Java.Lang.Object item)
		{
			switch (item)
			{
				case Marker marker: _Markers.Remove(marker); break;
				case Polyline polyline: _Polylines.Remove(polyline); break;
				case Polygon polygon: _Polygons.Remove(polygon); break;
				case Circle circle: _Circles.Remove(circle); break;
			}
		}

		/// <summary>Removes every marker, polyline, polygon and circle.</summary>
		public void Clear()
		{
			_Markers.Clear();
			_Polylines.Clear();
			_Polygons.Clear();
			_Circles.Clear();
		}

		public void MoveCamera(CameraUpdate update)
		{
			SetCamera(update.Target(this));
			NotifyIdle();
		}

		public void AnimateCamera(CameraUpdate update) => AnimateCamera(update, 0, null);

		/// <summary>The camera is at the new position at once; the callback and idle listeners hear of it on the main looper.</summary>
		public void AnimateCamera(CameraUpdate update, int durationMs, ICancelableCallback callback)
		{
			// The duration is ignored and the move listener hears once; the real map moves over
			// time, calling it each frame, and can cancel the move.
			SetCamera(update.Target(this));
			View.Post(() =>
			{
				callback?.OnFinish();
				CameraIdle?.Invoke(this, EventArgs.Empty);
			});
		}

		public void SetOnCameraMoveListener(IOnCameraMoveListener listener) => _CameraMoveListener = listener;

		/// <summary>The callback runs once the map has loaded (on the main looper if it already has).</summary>
		public void SetOnMapLoadedCallback(IOnMapLoadedCallback callback)
		{
			if (callback == null) return;
			if (_Loaded) View.Post(callback.OnMapLoaded);
			else _LoadedCallbacks.Add(callback);
		}

		internal void Load()
		{
			_Loaded = true;
			foreach (var callback in _LoadedCallbacks.ToList()) callback.OnMapLoaded();
			_LoadedCallbacks.Clear();
		}

		private void SetCamera(CameraPosition position)
		{
			CameraPosition = new CameraPosition(position.Target, Math.Clamp(position.Zoom, MinZoomLevel, MaxZoomLevel), position.Tilt, position.Bearing);
			_CameraMoveListener?.OnCameraMove();
		}

		internal void NotifyIdle() => View.Post(() => CameraIdle?.Invoke(this, EventArgs.Empty));

		private double WorldSize => Mercator.TileSize * Math.Pow(2, CameraPosition.Zoom) * Density;

		/// <summary>The point of the map at a place on the view (north up).</summary>
		internal LatLng FromScreenLocation(float x, float y)
		{
			double worldX = Mercator.X(CameraPosition.Target.Longitude) + (x - View.MapWidth / 2.0) / WorldSize;
			double worldY = Mercator.Y(CameraPosition.Target.Latitude) + (y - View.MapHeight / 2.0) / WorldSize;
			return new LatLng(Mercator.Latitude(worldY), Mercator.Longitude(worldX));
		}

		internal (double X, double Y) ToScreenLocation(LatLng point)
		{
			double x = View.MapWidth / 2.0 + (Mercator.X(point.Longitude) - Mercator.X(CameraPosition.Target.Longitude)) * WorldSize;
			double y = View.MapHeight / 2.0 + (Mercator.Y(point.Latitude) - Mercator.Y(CameraPosition.Target.Latitude)) * WorldSize;
			return (x, y);
		}

		/// <summary>Moves the camera by a drag of (dx, dy) pixels.</summary>
		internal void Pan(float dx, float dy)
		{
			var target = FromScreenLocation(View.MapWidth / 2f + dx, View.MapHeight / 2f + dy);
			SetCamera(new CameraPosition(target, CameraPosition.Zoom, CameraPosition.Tilt, CameraPosition.Bearing));
		}

		/// <summary>A tap: the topmost visible marker within a finger's reach gets it, else the map.</summary>
		internal void Tap(float x, float y)
		{
			// A marker is hit within 24 dp of its position on either axis, whatever its icon or
			// anchor; the real map hits the drawn icon.
			double reach = 24 * Density;
			var marker = _Markers.Where(m => m.Visible).LastOrDefault(m =>
			{
				var (mx, my) = ToScreenLocation(m.Position);
				return Math.Abs(mx - x) <= reach && Math.Abs(my - y) <= reach;
			});
			if (marker != null)
			{
				var args = new MarkerClickEventArgs(true, marker);
				MarkerClick?.Invoke(this, args);
				if (MarkerClick == null || !args.Handled)
				{
					marker.ShowInfoWindow();
					AnimateCamera(CameraUpdateFactory.NewLatLng(marker.Position));
				}
			}
			else
			{
				MapClick?.Invoke(this, new MapClickEventArgs(FromScreenLocation(x, y)));
			}
		}

		internal void InfoWindowShown(Marker shown)
		{
			foreach (var marker in _Markers.Where(m => m != shown)) marker.HideInfoWindow();
		}
	}
}

namespace Android.Gms.Maps.Model
{
	public class LatLng : Java.Lang.Object
	{
		public LatLng(double latitude, double longitude)
		{
			// Neither value is checked here; the real LatLng clamps latitude to -90..90, wraps
			// longitude into -180..180 and cannot be changed afterwards.
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; set; }
		public double Longitude { get; set; }

		public override bool Equals(object obj) => obj is LatLng other && other.Latitude == Latitude && other.Longitude == Longitude;
		public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);
		public override string ToString() => FormattableString.Invariant($"lat/lng: ({Latitude},{Longitude})");
	}

	public sealed class LatLngBounds : Java.Lang.Object
	{
		public LatLngBounds(LatLng southwest, LatLng northeast)
		{
			// The real constructor rejects a southern latitude above the northern one; nothing is
			// checked here.
			Southwest = southwest;
			Northeast = northeast;
		}

		public LatLng Southwest { get; }
		public LatLng Northeast { get; }
		/// <summary>
		/// The longitude midpoint is taken plainly, where the real bounds allow for boxes crossing
		/// the 180th meridian, as their builder also does when including points.
		/// </summary>
		public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);

		public sealed class Builder : Java.Lang.Object
		{
			private double _South = double.PositiveInfinity, _West = double.PositiveInfinity;
			private double _North = double.NegativeInfinity, _East = double.NegativeInfinity;

			public Builder Include(LatLng point)
			{
				_South = Math.Min(_South, point.Latitude);
				_North = Math.Max(_North, point.Latitude);
				_West = Math.Min(_West, point.Longitude);
				_East = Math.Max(_East, point.Longitude);
				return this;
			}

			public LatLngBounds Build()
			{
				if (double.IsInfinity(_South))
				{
					throw new Java.Lang.IllegalStateException("no included points");
				}
				return new LatLngBounds(new LatLng(_South, _West), new LatLng(_North, _East));
			}
		}
	}

	public sealed class CameraPosition : Java.Lang.Object
	{
		public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
		{
			Target = target;
			Zoom = zoom;
			Tilt = tilt;
			Bearing = bearing;
		}

		public LatLng Target { get; }
		public float Zoom { get; }
		public float Tilt { get; }
		public float Bearing { get; }

		public sealed class Builder : Java.Lang.Object
		{
			private LatLng _Target = new LatLng(0, 0);
			private float _Zoom;

			public Builder Target(LatLng target) { _Target = target; return this; }
			public Builder Zoom(float zoom) { _Zoom = zoom; return this; }
			public CameraPosition Build() => new CameraPosition(_Target, _Zoom, 0, 0);
		}
	}

	/// <summary>An image for a marker: the default pin of a hue, a bitmap or a drawable resource.</summary>
	public sealed class BitmapDescriptor : Java.Lang.Object
	{
		internal BitmapDescriptor(string source) { Source = source; }
		internal string Source { get; }
		public override string ToString() => Source;
	}

	public static class BitmapDescriptorFactory
	{
		public const float HueGreen = 120f;

		public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor("default");
		public static BitmapDescriptor DefaultMarker(float hue) => new BitmapDescriptor(FormattableString.Invariant($"default hue {hue}"));
		/// <summary>
		/// The image is ignored; only the kind of source is recorded.
		/// </summary>
		public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap image) => new BitmapDescriptor("bitmap");
		public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor("resource " + resourceId);
	}

	public class PatternItem : Java.Lang.Object
	{
		internal PatternItem(float length) { Length = length; }
		public float Length { get; }
	}

	public sealed class Dash : PatternItem
	{
		public Dash(float length) : base(length) { }
	}

	public sealed class Gap : PatternItem
	{
		public Gap(float length) : base(length) { }
	}

	public sealed class MarkerOptions : Java.Lang.Object
	{
		internal LatLng PositionValue;
		internal string TitleValue;
		internal BitmapDescriptor IconValue = BitmapDescriptorFactory.DefaultMarker();
		internal float AnchorU = 0.5f, AnchorV = 1f;
		internal bool VisibleValue = true;

		public MarkerOptions SetPosition(LatLng position) { PositionValue = position; return this; }
		public MarkerOptions SetTitle(string title) { TitleValue = title; return this; }
		public MarkerOptions SetIcon(BitmapDescriptor icon) { IconValue = icon; return this; }
		public MarkerOptions Anchor(float u, float v) { AnchorU = u; AnchorV = v; return this; }
	}

	public sealed class PolylineOptions : Java.Lang.Object
	{
		internal readonly List<LatLng> PointsValue = new List<LatLng>();
		internal int ColorValue = unchecked((int)0xff000000);
		internal float WidthValue = 10f;
		internal bool VisibleValue = true;
		internal IList<PatternItem> PatternValue;

		public PolylineOptions Add(params LatLng[] points) { PointsValue.AddRange(points); return this; }
		public PolylineOptions InvokeColor(int color) { ColorValue = color; return this; }
		public PolylineOptions InvokeWidth(float width) { WidthValue = width; return this; }
		public PolylineOptions Visible(bool visible) { VisibleValue = visible; return this; }
		/// <summary>
		/// The option is neither kept nor used; the real map draws such segments as great circles.
		/// </summary>
		public PolylineOptions Geodesic(bool geodesic) => this;
		public PolylineOptions InvokePattern(IList<PatternItem> pattern) { PatternValue = pattern; return this; }
	}

	public sealed class PolygonOptions : Java.Lang.Object
	{
		internal readonly List<LatLng> PointsValue = new List<LatLng>();
		internal int FillColorValue;
		internal int StrokeColorValue = unchecked((int)0xff000000);
		internal float StrokeWidthValue = 10f;
		internal bool VisibleValue = true;

		public PolygonOptions Add(params LatLng[] points) { PointsValue.AddRange(points); return this; }
		public PolygonOptions InvokeFillColor(int color) { FillColorValue = color; return this; }
		public PolygonOptions InvokeStrokeColor(int color) { StrokeColorValue = color; return this; }
		public PolygonOptions InvokeStrokeWidth(float width) { StrokeWidthValue = width; return this; }
	}

	public sealed class CircleOptions : Java.Lang.Object
	{
		internal LatLng CenterValue;
		internal double RadiusValue;
		internal int FillColorValue;
		internal float StrokeWidthValue = 10f;

		public CircleOptions InvokeCenter(LatLng center) { CenterValue = center; return this; }
		public CircleOptions InvokeRadius(double radius) { RadiusValue = radius; return this; }
		public CircleOptions InvokeFillColor(int color) { FillColorValue = color; return this; }
		public CircleOptions InvokeStrokeWidth(float width) { StrokeWidthValue = width; return this; }
	}

	/// <summary>What the map keeps of each thing on it: its id and the map, from which Remove takes it.</summary>
	public abstract class MapObject : Java.Lang.Object
	{
		private protected MapObject(GoogleMap map, string id) { Map = map; Id = id; }

		private protected GoogleMap Map { get; }

		public string Id { get; }
		public bool Visible { get; set; } = true;

		public void Remove() => Map.Remove(this);
	}

	public sealed class Marker : MapObject
	{
		private LatLng _Position;

		internal Marker(GoogleMap map, string id, MarkerOptions options) : base(map, id)
		{
			Position = options.PositionValue ?? throw new Java.Lang.IllegalArgumentException("no position");
			Title = options.TitleValue;
			Icon = options.IconValue;
			Visible = options.VisibleValue;
		}

		/// <summary>A copy of the position, as the real map hands it out.</summary>
		public LatLng Position
		{
			get => new LatLng(_Position.Latitude, _Position.Longitude);
			set => _Position = new LatLng(value.Latitude, value.Longitude);
		}

		public string Title { get; set; }
		public Java.Lang.Object Tag { get; set; }
		public BitmapDescriptor Icon { get; private set; }
		public bool IsInfoWindowShown { get; private set; }

		public void SetIcon(BitmapDescriptor icon) => Icon = icon;

		public void ShowInfoWindow()
		{
			Map.InfoWindowShown(this);
			IsInfoWindowShown = Title != null;
		}

		public void HideInfoWindow() => IsInfoWindowShown = false;
	}

	public sealed class Polyline : MapObject
	{
		internal Polyline(GoogleMap map, string id, PolylineOptions options) : base(map, id)
		{
			Points = new List<LatLng>(options.PointsValue);
			Color = options.ColorValue;
			Width = options.WidthValue;
			Visible = options.VisibleValue;
			Pattern = options.PatternValue;
		}

		public IList<LatLng> Points { get; set; }
		public int Color { get; set; }
		public float Width { get; set; }
		public IList<PatternItem> Pattern { get; set; }
	}

	public sealed class Polygon : MapObject
	{
		internal Polygon(GoogleMap map, string id, PolygonOptions options) : base(map, id)
		{
			Points = new List<LatLng>(options.PointsValue);
			FillColor = options.FillColorValue;
			StrokeColor = options.StrokeColorValue;
			StrokeWidth = options.StrokeWidthValue;
			Visible = options.VisibleValue;
		}

		public IList<LatLng> Points { get; set; }
		public int FillColor { get; set; }
		public int StrokeColor { get; set; }
		public float StrokeWidth { get; set; }
	}

	public sealed class Circle : MapObject
	{
		internal Circle(GoogleMap map, string id, CircleOptions options) : base(map, id)
		{
			Center = options.CenterValue;
			Radius = options.RadiusValue;
			FillColor = options.FillColorValue;
			StrokeWidth = options.StrokeWidthValue;
		}

		public LatLng Center { get; set; }
		public double Radius { get; set; }
		public int FillColor { get; set; }
		public float StrokeWidth { get; set; }
	}
}
