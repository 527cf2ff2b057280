// Stand-in for Google Maps for Android (Android.Gms.Maps), not served: a map view whose map is handed over on the main
// looper, a map that keeps its markers, polylines, polygons, circles and camera, and the option builders the app calls.
// Camera moves take effect at once and end in CameraIdle. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Util;

namespace Android.Gms.Maps
{
	public interface IOnMapReadyCallback
	{
		void OnMapReady(GoogleMap googleMap);
	}

	public static class MapsInitializer
	{
		/// <summary>0: success, as ConnectionResult.Success.</summary>
		public static int Initialize(Context context) => 0;
	}

	public class MapView : Android.Views.View
	{
		private GoogleMap Map;

		public MapView(Context context) : base(context) { }
		public MapView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>The map comes to the callback from the main looper, as the real view hands it once loaded.</summary>
		public void GetMapAsync(IOnMapReadyCallback callback)
		{
			Map ??= new GoogleMap();
			new Handler(Looper.MainLooper).Post(() => callback.OnMapReady(Map));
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

	public class UiSettings : Java.Lang.Object
	{
		public bool ZoomControlsEnabled { get; set; }
		public bool MapToolbarEnabled { get; set; } = true;
		public bool CompassEnabled { get; set; } = true;
		public bool AllGesturesEnabled { get; private set; } = true;
		public void SetAllGesturesEnabled(bool enabled) => AllGesturesEnabled = enabled;
	}

	public class CameraUpdate : Java.Lang.Object
	{
		internal readonly Func<CameraPosition, CameraPosition> Apply;
		internal CameraUpdate(Func<CameraPosition, CameraPosition> apply) { Apply = apply; }
	}

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate(camera => new CameraPosition(latLng, camera.Zoom));

		public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate(camera => cameraPosition);

		/// <summary>Centres the bounds, at the zoom whose 256-pixel world tile spans them on a 1080-pixel view less the padding.</summary>
		public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(camera =>
		{
			double span = Math.Max(bounds.Northeast.Longitude - bounds.Southwest.Longitude, bounds.Northeast.Latitude - bounds.Southwest.Latitude);
			float zoom = span <= 0 ? GoogleMap.MaxZoom : (float)Math.Min(GoogleMap.MaxZoom, Math.Log2(360 / span * Math.Max(1, 1080 - 2 * padding) / 256));
			return new CameraPosition(new LatLng((bounds.Northeast.Latitude + bounds.Southwest.Latitude) / 2, (bounds.Northeast.Longitude + bounds.Southwest.Longitude) / 2), zoom);
		});
	}

	public class GoogleMap : Java.Lang.Object
	{
		public interface IOnMapLoadedCallback
		{
			void OnMapLoaded();
		}

		public interface ICancelableCallback
		{
			void OnFinish();
			void OnCancel();
		}

		public interface IOnCameraMoveListener
		{
			void OnCameraMove();
		}

		public class MarkerClickEventArgs : EventArgs
		{
			public MarkerClickEventArgs(bool handled, Marker marker)
			{
				Handled = handled;
				Marker = marker;
			}

			public bool Handled { get; set; }
			public Marker Marker { get; }
		}

		public const int MapTypeNormal = 1;
		public const int MapTypeSatellite = 2;
		internal const float MaxZoom = 21;

		internal readonly List<Java.Lang.Object> Shapes = new List<Java.Lang.Object>();
		private IOnCameraMoveListener CameraMoveListener;

		public event EventHandler CameraIdle;
		public event EventHandler<MarkerClickEventArgs> MarkerClick;

		public int MapType { get; set; } = MapTypeNormal;
		public UiSettings UiSettings { get; } = new UiSettings();
		public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2);
		public float MaxZoomLevel => MaxZoom;

		private T Keep<T>(T shape) where T : Java.Lang.Object
		{
			lock (Shapes) Shapes.Add(shape);
			return shape;
		}

		internal void Forget(Java.Lang.Object shape)
		{
			lock (Shapes) Shapes.Remove(shape);
		}

		public Marker AddMarker(MarkerOptions options) => Keep(new Marker(this, options));
		public Polyline AddPolyline(PolylineOptions options) => Keep(new Polyline(this, options));
		public Polygon AddPolygon(PolygonOptions options) => Keep(new Polygon(this, options));
		public Circle AddCircle(CircleOptions options) => Keep(new Circle(this, options));

		public void Clear()
		{
			lock (Shapes) Shapes.Clear();
		}

		public void SetOnMapLoadedCallback(IOnMapLoadedCallback callback) => new Handler(Looper.MainLooper).Post(callback.OnMapLoaded);

		public void SetOnCameraMoveListener(IOnCameraMoveListener listener) => CameraMoveListener = listener;

		public void MoveCamera(CameraUpdate update) => AnimateCamera(update, 0, null);

		public void AnimateCamera(CameraUpdate update, int durationMs, ICancelableCallback callback)
		{
			CameraPosition = update.Apply(CameraPosition);
			CameraMoveListener?.OnCameraMove();
			callback?.OnFinish();
			CameraIdle?.Invoke(this, EventArgs.Empty);
		}
	}
}

namespace Android.Gms.Maps.Model
{
	public class LatLng : Java.Lang.Object
	{
		public LatLng(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; set; }
		public double Longitude { get; set; }

		public override bool Equals(object obj) => obj is LatLng other && other.Latitude == Latitude && other.Longitude == Longitude;
		public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);
	}

	public class LatLngBounds : Java.Lang.Object
	{
		public class Builder : Java.Lang.Object
		{
			private readonly List<LatLng> Points = new List<LatLng>();

			public Builder Include(LatLng point)
			{
				Points.Add(point);
				return this;
			}

			public LatLngBounds Build()
			{
				if (Points.Count == 0) throw new Java.Lang.IllegalStateException("no included points");
				return new LatLngBounds(new LatLng(Points.Min(p => p.Latitude), Points.Min(p => p.Longitude)), new LatLng(Points.Max(p => p.Latitude), Points.Max(p => p.Longitude)));
			}
		}

		public LatLngBounds(LatLng southwest, LatLng northeast)
		{
			Southwest = southwest;
			Northeast = northeast;
		}

		public LatLng Southwest { get; }
		public LatLng Northeast { get; }
	}

	public class CameraPosition : Java.Lang.Object
	{
		public class Builder : Java.Lang.Object
		{
			private LatLng TargetPoint = new LatLng(0, 0);
			private float ZoomLevel;

			public Builder Target(LatLng location)
			{
				TargetPoint = location;
				return this;
			}

			public Builder Zoom(float zoom)
			{
				ZoomLevel = zoom;
				return this;
			}

			public CameraPosition Build() => new CameraPosition(TargetPoint, ZoomLevel);
		}

		public CameraPosition(LatLng target, float zoom)
		{
			Target = target;
			Zoom = zoom;
		}

		public LatLng Target { get; }
		public float Zoom { get; }
	}

	public class BitmapDescriptor : Java.Lang.Object
	{
	}

	public static class BitmapDescriptorFactory
	{
		public const float HueGreen = 120;

		public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor();
		public static BitmapDescriptor DefaultMarker(float hue) => new BitmapDescriptor();
		public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap image) => new BitmapDescriptor();
		public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor();
	}

	public class PatternItem : Java.Lang.Object
	{
		public PatternItem(float length) { Length = length; }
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
		internal LatLng Position;
		internal string Title;
		internal BitmapDescriptor Icon;

		public MarkerOptions SetPosition(LatLng position)
		{
			Position = position;
			return this;
		}

		public MarkerOptions SetTitle(string title)
		{
			Title = title;
			return this;
		}

		public MarkerOptions SetIcon(BitmapDescriptor icon)
		{
			Icon = icon;
			return this;
		}

		public MarkerOptions Anchor(float u, float v) => this;
	}

	public sealed class PolylineOptions : Java.Lang.Object
	{
		internal readonly List<LatLng> Points = new List<LatLng>();
		internal bool IsVisible = true;
		internal int Color;
		internal float Width = 10;
		internal IList<PatternItem> Pattern;

		public PolylineOptions Add(params LatLng[] points)
		{
			Points.AddRange(points);
			return this;
		}

		public PolylineOptions Visible(bool visible)
		{
			IsVisible = visible;
			return this;
		}

		public PolylineOptions Geodesic(bool geodesic) => this;

		public PolylineOptions InvokeColor(int color)
		{
			Color = color;
			return this;
		}

		public PolylineOptions InvokeWidth(float width)
		{
			Width = width;
			return this;
		}

		public PolylineOptions InvokePattern(IList<PatternItem> pattern)
		{
			Pattern = pattern;
			return this;
		}
	}

	public sealed class PolygonOptions : Java.Lang.Object
	{
		internal readonly List<LatLng> Points = new List<LatLng>();
		internal int FillColor;
		internal int StrokeColor;
		internal float StrokeWidth = 10;

		public PolygonOptions Add(params LatLng[] points)
		{
			Points.AddRange(points);
			return this;
		}

		public PolygonOptions InvokeFillColor(int color)
		{
			FillColor = color;
			return this;
		}

		public PolygonOptions InvokeStrokeColor(int color)
		{
			StrokeColor = color;
			return this;
		}

		public PolygonOptions InvokeStrokeWidth(float width)
		{
			StrokeWidth = width;
			return this;
		}
	}

	public sealed class CircleOptions : Java.Lang.Object
	{
		internal LatLng Center;
		internal double Radius;
		internal int FillColor;
		internal float StrokeWidth = 10;

		public CircleOptions InvokeCenter(LatLng center)
		{
			Center = center;
			return this;
		}

		public CircleOptions InvokeRadius(double radius)
		{
			Radius = radius;
			return this;
		}

		public CircleOptions InvokeFillColor(int color)
		{
			FillColor = color;
			return this;
		}

		public CircleOptions InvokeStrokeWidth(float width)
		{
			StrokeWidth = width;
			return this;
		}
	}

	/// <summary>A shape on a map; removing it takes it off the map.</summary>
	public abstract class MapShape : Java.Lang.Object
	{
		private readonly GoogleMap Map;

		internal MapShape(GoogleMap map) { Map = map; }

		public void Remove() => Map.Forget(this);
	}

	public sealed class Marker : MapShape
	{
		internal Marker(GoogleMap map, MarkerOptions options) : base(map)
		{
			Position = options.Position;
			Title = options.Title;
			Icon = options.Icon;
		}

		public LatLng Position { get; set; }
		public string Title { get; set; }
		public Java.Lang.Object Tag { get; set; }
		internal BitmapDescriptor Icon;
		internal bool InfoWindowShown;

		public void SetIcon(BitmapDescriptor icon) => Icon = icon;

		public void ShowInfoWindow() => InfoWindowShown = true;
	}

	public sealed class Polyline : MapShape
	{
		internal readonly PolylineOptions Options;

		internal Polyline(GoogleMap map, PolylineOptions options) : base(map)
		{
			Options = options;
			Width = options.Width;
		}

		public float Width { get; set; }
	}

	public sealed class Polygon : MapShape
	{
		internal readonly PolygonOptions Options;

		internal Polygon(GoogleMap map, PolygonOptions options) : base(map) { Options = options; }

		public bool Visible { get; set; } = true;
	}

	public sealed class Circle : MapShape
	{
		internal readonly CircleOptions Options;

		internal Circle(GoogleMap map, CircleOptions options) : base(map) { Options = options; }
	}
}
