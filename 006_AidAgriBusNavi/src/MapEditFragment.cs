/*
 * Shows saved fields as outlines on a Google map beside a scrollable list, and lets the user draw
 * a new field or reshape an existing one by dropping pins at the map centre and dragging them,
 * then saves or deletes it through the Firestore service. Field documents come from the service's
 * cache into FieldItemDocumentList, are wrapped into FieldItemList for drawing and are copied,
 * sorted by name, into the list adapter, so all three must be updated together after any load,
 * commit or delete. The map object only exists after GetMapAsync reports back, and that request is
 * made from OnResume or SetupView; work that needs the map before then is either skipped or
 * deferred, as StartEditingItem does. SwitchMode drives the three editing modes and swaps the
 * bottom panels, and a two-second timer keeps a GNSS position marker current while the fragment is
 * resumed.
 */
using Aid.AgriBusConnect;
using Aid.AgriBusNavi.Guidance;
using Aid.AgriBusNavi.Sync;
using Aid.DPath.Model;
using Aid.Geometry;
using Aid.GeoInfo;
using Aid.Utility;
using AndroidX.AppCompat.Content.Res;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Navigation;
using Google.Android.Material.Snackbar;
using Google.Android.Material.TextField;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Devices.Sensors;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using Com.Tomergoldst.Tooltips;
using Fragment = AndroidX.Fragment.App.Fragment;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Firebase.Firestore;

namespace Aid.AgriBusNavi
{
	/// <summary>
	/// Fragment that owns the map, the field list and the editing panels; it also handles the three
	/// confirmation dialogs and the tooltip dismissal callbacks itself.
	/// </summary>
	public class MapEditFragment : Fragment, IDialogInterfaceOnClickListener, ToolTipsManager.ITipListener
	{
		#region Private Class MyMapReadyCallback

		/// <summary>
		/// Receives the map from MapView.GetMapAsync, applies the initial map settings once and
		/// passes readiness on to the fragment through MapReady.
		/// </summary>
		private class MyMapReadyCallback : Java.Lang.Object, IOnMapReadyCallback
		{

			#region Public Event MapReady

			/// <summary>
			/// Raised when map is ready
			/// </summary>
			public event EventHandler<EventArgs> MapReady;

			#endregion

			#region Private/Internal Properties

			public GoogleMap Map { get; private set; }

			#endregion

			#region Public Methods

			/// <summary>
			/// Same instance already handled: returning here keeps MapReady from firing again,
			/// which would redraw every field and add another MarkerClick handler.
			/// </summary>
			public void OnMapReady(GoogleMap map)
			{
				if (map == this.Map)
				{
					return;
				}

				this.Map = map;
				// Satellite matches the fragment's default MapStyle, so the first press of the
				// style button switches to normal.
				this.Map.MapType = GoogleMap.MapTypeSatellite;

				this.Map.UiSettings.CompassEnabled = true;
				this.Map.UiSettings.MapToolbarEnabled = false;

				this.MapReady?.Invoke(this, new EventArgs());
			}

			#endregion

		}

		#endregion


		/// <summary>
		/// Explore shows the field list, Edit shows the editing panel with the centre pin, and
		/// MovePoint shows the panel for repositioning one existing pin.
		/// </summary>
		public enum EditingModeEnum
		{
			Explore = 0,
			Edit = 1,
			MovePoint = 2,
		}

		private enum MapStyleEnum
		{
			Normal = 0,
			Satellite = 1,
		}

		/// <summary>
		/// Filled with the formatted area value first and the unit text second.
		/// </summary>
		public const string FieldAreaFormatBase = "{0} {1}";

		public enum ToolTipSteps
		{
			DropPins = 1,
		}

		#region Private UI Component

		private SwipeRefreshLayout SwipeRefreshLayout;
		private RecyclerView FieldRecyclerView;
		private RecyclerView.LayoutManager RecyclerLayoutManager;
		private FieldRecyclerAdapter FieldAdapter;

		private FloatingActionButton AddFieldButton;

		private FloatingActionButton AddPinButton;
		private FloatingActionButton CurrentPossition;
		private FloatingActionButton MapStyleButton;

		private TextInputEditText EditFieldName;

		private TextView TextAreaSize;

		private ViewGroup GroupListBar;
		private ViewGroup GroupEditBar;
		private ViewGroup GroupEditPanel;
		private ViewGroup GroupEditPanelMoveMode;

		private ViewGroup EmptyState;

		private Button ButtonDeleteField;
		private Button ButtonEditCancel;
		private Button ButtonEditCommit;
		private Button MapEditButtonPointDelete;
		private Button MapEditButtonPointCommit;
		private Button MapEditButtonPointBack;
		private Button CreateNewFieldButton;

		private AlertDialog AlertDialogForFieldDelete;
		private AlertDialog AlertDialogForEditCancel;
		private AlertDialog AlertDialogForEditCommit;


		#endregion

		#region Private Properties

		private HomeActivity HomeActivity { get; set; }
		private MapStyleEnum MapStyle { get; set; } = MapStyleEnum.Satellite;

		/// <summary>
		/// The field currently being edited; set by StartEditingItem and cleared when SwitchMode
		/// enters Explore.
		/// </summary>
		private MapEditEditingFieldItemWrapper EditingItemWrapper { get; set; }

		/// <summary>
		/// Map wrappers for every loaded field, at most one per PropsDocumentId, drawn on the map
		/// by DrawAllItems and looked up by Props.Id when list buttons are pressed.
		/// </summary>
		private List<MapEditFieldItemWrapper> FieldItemList { get; } = new List<MapEditFieldItemWrapper>();

		/// <summary>
		/// Cache size seen at the previous LoadData; the progress bar is shown only when the cache
		/// has grown or shrunk since then.
		/// </summary>
		private int LoadedFieldCount { get; set; } = 0;

		private AgriBusNaviService NaviService;
		private StorageManager StorageManager;


		//Firestoreから取得したFieldの一覧
		private List<FirestoreService.FieldItemDocuments> FieldItemDocumentList;

		//GoogleMapsの関連データ
		private MapView MapView { get; set; }
		private MyMapReadyCallback MapReadyCallback { get; set; }
		/// <summary>
		/// Null until the callback has received a map; MapReadyCallback itself is only created in
		/// SetupView.
		/// </summary>
		private GoogleMap GoogleMap => this.MapReadyCallback.Map;

		private Marker CenterMarker { get; set; }

		/// <summary>
		/// Field held back by StartEditingItem when it was called before the map existed; the
		/// map-ready handler starts editing it afterwards.
		/// </summary>
		private MapEditFieldItemWrapper ReservedEditingField { get; set; }

		private Marker GnssMarker;

		/// <summary>
		/// Position of a pin when MovePoint began, so ExitPinEditMode can put it back.
		/// </summary>
		private double MovePointRollBackLat { get; set; }
		private double MovePointRollBackLon { get; set; }


		public Animation ShowFromLeftAnimation;
		public Animation HideToLeftAnimation;

		public Animation ShowFromBottomAnimation;
		public Animation HideToBottomAnimation;

		private Microsoft.Maui.Devices.Sensors.Location CurrentLocation { get; set; }
		/// <summary>
		/// Last known position read while there was no internet connection; the map-ready handler
		/// moves the camera here.
		/// </summary>
		public LatLng LastKnownLocationOffline { get; set; }

		public MapEditFragment.EditingModeEnum EditingMode { get; set; }

		private BitmapDescriptor GnssIcon { get; set; }
		private BitmapDescriptor CenterIcon { get; set; }


		private View ProgressBar { get; set; }

		private int BoundingBoxZoomPadding => 150;
		private int ZoomDurationMs => 1000;
		private int DefaultZoomLevel => 15;

		/// <summary>
		/// Created disabled in SetupView; EnableGnssMarkerTimer and DisableGnssMarkerTimer start
		/// and stop it with the lifecycle.
		/// </summary>
		private System.Threading.Timer GnssUpdateTimer;
		private int GnssUpdateIntervalMs => 2000; // 2 seconds

		#endregion

		private ToolTipsManager ToolTipsManager { get; set; }
		private View ToolTipsBackGround { get; set; }

		#region Public Overriden Methods

		/// <summary>
		/// Stays true once the fragment has been resumed, so a view set up again later also
		/// requests the map from SetupView instead of waiting for the next OnResume.
		/// </summary>
		private bool IsCalledOnResume = false;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			AgriBusNaviApplication app = (AgriBusNaviApplication)this.Activity.Application;
			NaviService = app.NaviService;
			StorageManager = NaviService?.StorageManager;

			this.HomeActivity = (HomeActivity)this.Activity;
			this.HomeActivity.MapEditFragment = this;

			// Without the navigation service nothing here can work, so the user is sent back to
			// the home screen and SetupView returns early.
			if (NaviService is null)
			{
				this.HomeActivity?.StartFragment(new HomeFragment());
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.mapedit_fragment, container, false);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			this.SetupView(view, savedInstanceState);
			this.RetrieveInfo(savedInstanceState);
			// preload is passed on to LoadFieldItemDocuments for the first fetch; later loads from
			// scrolling use false.
			this.LoadData(preload: true);
		}

		/// <summary>
		/// Wires every view and handler once the layout exists; it relies on NaviService, so it
		/// does nothing when OnCreate found no service.
		/// </summary>
		private void SetupView(View view, Bundle savedInstanceState)
		{
			if (NaviService == null)
				return;

			AndroidX.AppCompat.Widget.Toolbar toolBar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.mapedit_toolbar);
			toolBar.SetContentInsetsAbsolute(0, 0);
			HomeActivity.SetSupportActionBar(toolBar);
			HomeActivity.SupportActionBar?.SetDisplayShowTitleEnabled(false);
			HomeActivity.SupportActionBar?.SetDisplayShowHomeEnabled(true);
			HomeActivity.SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
			HasOptionsMenu = true;

			// Only documents with properties are kept, because names, ids and bounding corners are
			// all read from Props.
			this.FieldItemDocumentList = NaviService.FirestoreService.CachedFieldItemDocuments != null ?
				new List<FirestoreService.FieldItemDocuments>(NaviService.FirestoreService.CachedFieldItemDocuments.Where(documents => documents.Props != null).ToList()) :
				new List<FirestoreService.FieldItemDocuments>();

			if (this.FieldItemDocumentList.Count > 0)
			{
				FieldItemDocumentList = FieldItemDocumentList.OrderBy(item => item.Props.Name).ToList();
			}

			// Wrappers are built from a copy, so the field list is not walked while other code
			// changes it.
			var list = new List<FirestoreService.FieldItemDocuments>(this.FieldItemDocumentList);
			list.ForEach(documents =>
			{
				AddFieldItemWrapper(documents);
			});

			this.SetupAnimations();
			this.SetupAlertDialog();

			MapsInitializer.Initialize(Context);

			// First position fetch, so LocationReady and the GNSS marker can start before the
			// first timer tick.
			this.Activity?.RunOnUiThread(async () =>
			{
				await this.GetLocationAsync();
			});

			// The callback runs on a pool thread, so the update is marshalled to the UI thread
			// where map markers may be touched; an ObjectDisposedException from a torn-down view
			// is only logged.
			GnssUpdateTimer = new System.Threading.Timer(o =>
			{
				Activity?.RunOnUiThread(async () =>
				{
					try
					{
						await UpdateGnssPointAsync();
					}
					catch (ObjectDisposedException ex)
					{
						Log.Info("ObjectDisposed", ex.Message);
					}
				});
			});

			this.EnableGnssMarkerTimer();

			this.MapView = view.FindViewById<MapView>(Resource.Id.mapview);
			this.MapView.OnCreate(savedInstanceState);
			// The map is not requested here; InitLoadFromStorageManager calls GetMapAsync with
			// this callback.
			this.MapReadyCallback = new MapEditFragment.MyMapReadyCallback();
			this.MapReadyCallback.MapReady += MapReadyCallback_MapReady;

			this.EditFieldName = view.FindViewById<TextInputEditText>(Resource.Id.mapedit_group_bar_edit_panel_fieldname);
			this.TextAreaSize = view.FindViewById<TextView>(Resource.Id.mapview_group_bar_edit_panel_area);

			this.GroupListBar = view.FindViewById<ViewGroup>(Resource.Id.mapedit_grouplist_bar);
			this.GroupEditBar = view.FindViewById<ViewGroup>(Resource.Id.mapedit_groupedit_bar);
			this.GroupEditPanel = view.FindViewById<ViewGroup>(Resource.Id.mapview_groupedit_edit_panel);
			this.GroupEditPanelMoveMode = view.FindViewById<ViewGroup>(Resource.Id.mapview_groupedit_edit_panel_movemode);

			this.EmptyState = view.FindViewById<RelativeLayout>(Resource.Id.empty_text_group);

			this.ProgressBar = view.FindViewById(Resource.Id.mapedit_progressBar);

			this.ButtonDeleteField = view.FindViewById<Button>(Resource.Id.mapedit_group_bar_edit_panel_field_delete_buttton);
			this.ButtonDeleteField.Click += (object sender, EventArgs e) =>
			{
				this.HideSoftKeyboard();
				this.AlertDialogForFieldDelete.Show();
			};

			this.ButtonEditCancel = view.FindViewById<Button>(Resource.Id.mapedit_group_bar_edit_editfinish_button_cancel);
			this.ButtonEditCancel.Click += (object sender, EventArgs e) =>
			{
				this.ExitEditMode();
			};

			this.ButtonEditCommit = view.FindViewById<Button>(Resource.Id.mapedit_group_bar_edit_editfinish_button_add);
			this.ButtonEditCommit.Click += (object sender, EventArgs e) =>
			{
				this.HideSoftKeyboard();

				// A shape that fails polygon validation, including an edit with no points, gets a
				// toast and never reaches the save dialog.
				if (!ValidationUtils.ValidateAsPolygon(EditingItemWrapper?.MapPoints))
				{
					Activity.RunOnUiThread(() =>
					{
						NaviService.ShowToastMsg(this.Activity.GetString(Resource.String.mapedit_alert_not_valid_shape_name));
					});
					return;
				}

				this.AlertDialogForEditCommit.Show();
			};

			this.MapEditButtonPointBack = view.FindViewById<Button>(Resource.Id.mapedit_group_bar_edit_movemode_button_back);
			this.MapEditButtonPointBack.Click += (object sender, EventArgs e) =>
			{
				this.ExitPinEditMode();
			};

			this.MapEditButtonPointDelete = view.FindViewById<Button>(Resource.Id.mapedit_group_bar_edit_movemode_button_delete);
			this.MapEditButtonPointDelete.Click += (object sender, EventArgs e) =>
			{
				// Deletes the pin being moved, returns to Edit and refreshes the area for the
				// remaining points.
				this.RemovePoint(EditingItemWrapper.EditingMarker);
				this.SwitchMode(MapEditFragment.EditingModeEnum.Edit);
				this.UpdateInformation();
			};

			this.MapEditButtonPointCommit = view.FindViewById<Button>(Resource.Id.mapedit_group_bar_edit_movemode_button_add);
			this.MapEditButtonPointCommit.Click += (object sender, EventArgs e) =>
			{
				// Keeps the pin where it was dragged; the roll-back position is no longer needed.
				this.EditingItemWrapper.EndPointMovingFixed();
				this.SwitchMode(MapEditFragment.EditingModeEnum.Edit);
				this.UpdateInformation();
			};

			this.CreateNewFieldButton = view.FindViewById<Button>(Resource.Id.mapedit_empty_button);
			this.CreateNewFieldButton.Click += (object sender, EventArgs e) =>
			{
				// Empty-state button: starts a new field and, 800 ms later, points a tooltip at
				// the add-pin button.
				this.StartEditingItem(null);
				ShowToolTipDropPins();
			};

			this.HideInformation();

			this.SwipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.mapedit_SwipeRefreshLayout);
			this.FieldRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.mapedit_RecyclerView);
			this.RecyclerLayoutManager = new LinearLayoutManager(this.Activity);

			this.FieldRecyclerView.SetLayoutManager(this.RecyclerLayoutManager);
			this.FieldRecyclerView.HasFixedSize = true;

			// The adapter gets its own list, so later changes to FieldItemDocumentList reach it
			// only through Set, Add or Remove.
			this.FieldAdapter = new FieldRecyclerAdapter(this.Activity, NaviService, new List<FirestoreService.FieldItemDocuments>(this.FieldItemDocumentList));
			this.FieldRecyclerView.SetAdapter(this.FieldAdapter);
			// Finds the first wrapper whose document id matches the tapped row, shows its name
			// bubble and zooms to its bounding box.
			this.FieldAdapter.ItemClick += (object sender, string key) =>
			{
				foreach (MapEditFieldItemWrapper wrapper in this.FieldItemList)
				{
					if (wrapper.FieldItemDocuments.Props.Id == key)
					{
						wrapper.FieldNameMarker?.ShowInfoWindow();
						this.MoveCameraToFieldBounding(wrapper.FieldItemDocuments.Props);
						return;
					}
				}
			};

			// Pull-to-refresh rebuilds everything from the refreshed cache: adapter, document
			// list, wrappers and map drawing, in that order.
			this.SwipeRefreshLayout.Refresh += async (object sender, EventArgs e) =>
			{
				if (NetworkUtility.CheckInternetIsAvailable() == false)
				{
					this.SwipeRefreshLayout.Refreshing = false;
					NaviService.ShowToastMsg(this.GetString(Resource.String.common_offline));
					return;
				}

				await NaviService.FirestoreService.PullToRefreshFieldItemDocuments();

				if (NaviService.FirestoreService.CachedFieldItemDocuments.Count == 0)
				{
					EmptyState.Visibility = ViewStates.Visible;
				}
				else
				{
					EmptyState.Visibility = ViewStates.Gone;
				}

				List<FirestoreService.FieldItemDocuments> fieldItemList = NaviService.FirestoreService.CachedFieldItemDocuments.OrderBy(item => item.Props.Name).ToList();
				FieldAdapter.Set(fieldItemList);

				// Wrappers are cleared before rebuilding, otherwise the duplicate check in
				// AddFieldItemWrapper would keep the old wrappers with their old documents.
				FieldItemList.Clear();

				this.FieldItemDocumentList = NaviService.FirestoreService.CachedFieldItemDocuments != null ?
					new List<FirestoreService.FieldItemDocuments>(NaviService.FirestoreService.CachedFieldItemDocuments.Where(documents => documents.Props != null).ToList()) :
					new List<FirestoreService.FieldItemDocuments>();

				if (this.FieldItemDocumentList.Count > 0)
				{
					this.FieldItemDocumentList = this.FieldItemDocumentList.OrderBy(item => item.Props.Name).ToList();
				}

				var list = new List<FirestoreService.FieldItemDocuments>(this.FieldItemDocumentList);
				list.ForEach(documents =>
				{
					AddFieldItemWrapper(documents);
				});

				this.Activity?.RunOnUiThread(() =>
				{
					// Clear removes every marker including the GNSS one, so its reference is
					// dropped and the next location update adds a new marker.
					GoogleMap.Clear();
					this.GnssMarker = null;
					this.DrawAllItems();
					this.FieldAdapter.NotifyDataSetChanged();
				});

				this.SwipeRefreshLayout.Refreshing = false;
			};

			this.FieldRecyclerView.ScrollChange += (object sender, View.ScrollChangeEventArgs e) =>
			{
				// Triggers paging when the list is scrolled to within one pixel of its end; for
				// example a scroll range of 2000 and an extent of 800 give maxScroll 1200, so
				// offsets of 1199 or more load the next page.
				int scrollOffset = this.FieldRecyclerView.ComputeVerticalScrollOffset();
				int maxScroll = this.FieldRecyclerView.ComputeVerticalScrollRange() - this.FieldRecyclerView.ComputeVerticalScrollExtent();

				// view to the bottom
				if (scrollOffset >= maxScroll - 1)
				{
					this.LoadData();
				}
			};

			this.FieldAdapter.EditButtonClick += (object sender, string key) =>
			{
				foreach (MapEditFieldItemWrapper wrapper in this.FieldItemList)
				{
					if (wrapper.FieldItemDocuments.Props.Id == key)
					{
						wrapper.FieldNameMarker?.ShowInfoWindow();
						this.StartEditingItem(wrapper);
						return;
					}
				}
			};

			// Create-path button: zooms to the field, then after confirmation builds a four-corner
			// shape and a reference line from the field's stored points.
			this.FieldAdapter.CreatePathButtonClick += async (object sender, string key) =>
			{
				foreach (MapEditFieldItemWrapper wrapper in this.FieldItemList)
				{
					if (wrapper.FieldItemDocuments.Props.Id == key)
					{
						wrapper.FieldNameMarker?.ShowInfoWindow();
						this.MoveCameraToFieldBounding(wrapper.FieldItemDocuments.Props);
						await wrapper.FieldItemDocuments.GeoPoints();

						AlertDialog.Builder alert = new AlertDialog.Builder(this.Activity);
						alert.SetTitle("Create Path");
						alert.SetMessage("Create Path?");
						alert.SetPositiveButton(global::Android.Resource.String.Ok, async (dsender, de) =>
						{
							// refDir is in degrees: -90 plus the edge angle from atan2, so an edge
							// along +X gives -90 and an edge along +Y gives 0.
							double refDir = 0;           // Reference direction for shape
							double longestDiff = 0;      // Used to determine the longest edge for direction
							var geopoints = (await NaviService.FirestoreService.GetDocumentByDocumentPath<Aid.AgriBusNavi.FieldItemGeoDocument>
								(wrapper.FieldItemDocuments.Props.GeoReference)).GeoPoints;
							// The construction below reads the first four stored points, so fewer
							// than four ends the action silently.
							if (geopoints == null || geopoints.Count < 4)
							{
								return;
							}
							// prevIndex wraps around, so for i = 0 the edge runs from the last
							// point to the first and every side of the closed outline is checked;
							// the longest side sets refDir.
							for (int i = 0; i < geopoints.Count; i++)
							{
								int prevIndex = (i - 1 + geopoints.Count) % geopoints.Count;

								Aid.GeoInfo.GeoPoint CurrentPoint = new Aid.GeoInfo.GeoPoint(geopoints[i].Lat, geopoints[i].Lon, geopoints[i].Z);
								Aid.GeoInfo.GeoPoint PrevPoint = new Aid.GeoInfo.GeoPoint(geopoints[prevIndex].Lat, geopoints[prevIndex].Lon, geopoints[prevIndex].Z);

								var diff = CurrentPoint.UtmPoint - PrevPoint.UtmPoint; // Vector difference in UTM
								if (longestDiff < diff.L)                              // Length of the vector
								{
									longestDiff = diff.L;
									refDir = -90 + Math.Atan2(diff.Y, diff.X) * 180 / Math.PI;
								}
							}

							var point1 = new Aid.GeoInfo.GeoPoint(geopoints[0].Lat, geopoints[0].Lon, geopoints[0].Z).UtmPoint;
							var point2 = new Aid.GeoInfo.GeoPoint(geopoints[1].Lat, geopoints[1].Lon, geopoints[1].Z).UtmPoint;
							var point3 = new Aid.GeoInfo.GeoPoint(geopoints[2].Lat, geopoints[2].Lon, geopoints[2].Z).UtmPoint;
							var point4 = new Aid.GeoInfo.GeoPoint(geopoints[3].Lat, geopoints[3].Lon, geopoints[3].Z).UtmPoint;
							// The side from the fourth point to the first sets the direction
							// written to the shape.
							var verticalVector = point1 - point4;
							refDir = -90 + Math.Atan2(verticalVector.Y, verticalVector.X) * 180 / Math.PI;

							// The unit vector along that side is turned a quarter turn about Z to
							// get a perpendicular, and points two and three are rebuilt at a fixed
							// offset of 36.6 coordinate units from points one and four, giving a
							// rectangle that keeps the first and fourth corners.
							var normalizedVerticalVector = verticalVector.Normalize();
							var horizontalVector = Matrix3.RotateAroundAxisZ(-(Math.PI / 2)) * normalizedVerticalVector;
							var scaledHorizontalVector = 36.6 * horizontalVector;
							point2 = point1 + scaledHorizontalVector;
							point3 = point4 + scaledHorizontalVector;

							Shape newShape = new Aid.GeoInfo.Polygon();
							newShape.AddNew(point1);
							newShape.AddNew(point2);
							newShape.AddNew(point3);
							newShape.AddNew(point4);
							newShape.RefDirection = refDir;

							GeoInfoModule gim = new GeoInfoModule(newShape);

							NaviService.AddField(gim);

							// The path creator works on the field's own stored geometry, converted
							// separately, not on the rectangle built above.
							var pathCreator = new PathCreatorConcrete();
							var infoModule = await AgriBusNaviFirestoreUtility.ConvertToGeoInfoModuleFromFieldItemDocuments(wrapper.FieldItemDocuments);
							var field = new FieldItem(infoModule, NaviService.GetConnectUsername(), wrapper.FieldItemDocuments.Props.SessionId);
							var reducedField = pathCreator.CreateReducedField(field);
							if (reducedField != null)
							{
								reducedField.Module.Shape.RefDirection = refDir;
							}
							// Minimum, maximum and current work width are all set to the
							// implement's width; the other dimensions are fixed values, and only
							// the wheelbase comes from the current auto-steer settings.
							pathCreator.MinWorkWidth = pathCreator.MaxWorkWidth = NaviService.GuidanceController.ImplementModule.WorkWidth;
							pathCreator.WorkWidth = (double)NaviService.GuidanceController.ImplementModule.WorkWidth;
							pathCreator.Margin = 0.5;
							pathCreator.FrontOverhang = 0.8;
							pathCreator.RearOverhang = 1.1;
							pathCreator.RearImplementLength = 0.7;
							pathCreator.RearTireSize = 1.8;
							pathCreator.WheelBase = NaviService.NaviSettings.CurrentAutoSteerSetting.WheelBase;

							pathCreator.MinTurningRadius = 6.4;
							// The reference line is passed on only when the creator returns one,
							// with the same refDir as the rectangle.
							var refLine = pathCreator.CreatePathForPowerHallow(reducedField);
							if (refLine != null)
							{
								refLine.Module.Shape.RefDirection = refDir;
								NaviService.OnRefLineCreated(refLine, infoModule, false);
							}
						});
						alert.SetNegativeButton(global::Android.Resource.String.Cancel, delegate { return; });
						alert.Show();
						return;
					}
				}
			};

			this.ToolTipsBackGround = view.FindViewById<View>(Resource.Id.mapedit_tooltip_background);
			SetUpFab(view);

			// Covers a view created after the first resume; on the first pass OnResume calls this
			// itself once FieldAdapter exists.
			if (IsCalledOnResume)
			{
				this.InitLoadFromStorageManager();
			}
		}

		/// <summary>
		/// Set by LoadData and cleared only on the UI thread after drawing, or in the error path,
		/// so scroll events during a fetch don't start a second one.
		/// </summary>
		private bool nowLoading = false;

		/// <summary>
		/// Fetches up to limit more documents into the service cache on a background task, then
		/// adds any cached documents not yet in FieldItemDocumentList and draws only those.
		/// </summary>
		private void LoadData(bool preload = false, int limit = 100)
		{
			if (nowLoading)
			{
				return;
			}

			nowLoading = true;

			// Offline only shows a toast; the load still runs so whatever the cache holds is
			// shown.
			if (!NetworkUtility.CheckInternetIsAvailable())
			{
				NaviService.ShowToastMsg(GetString(Resource.String.common_offline));
			}

			if (NaviService.FirestoreService.CachedFieldItemDocuments.Count != LoadedFieldCount)
			{
				this.Activity?.RunOnUiThread(() =>
				{
					ProgressBar.Visibility = ViewStates.Visible;
				});
				LoadedFieldCount = NaviService.FirestoreService.CachedFieldItemDocuments.Count;
			}

			Task.Run(async () =>
			{
				try
				{
				await NaviService.FirestoreService.LoadFieldItemDocuments(preload, limit: limit);
				List<FirestoreService.FieldItemDocuments> fieldItemList = NaviService.FirestoreService.CachedFieldItemDocuments.OrderBy(item => item.Props.Name).ToList();
				FieldAdapter.Set(fieldItemList);

				// load from cache
				var additionalFieldItems = new List<FirestoreService.FieldItemDocuments>();
				// Contains compares with the list items' equality, and each new document is
				// appended to both the additional list and the field list.
				NaviService.FirestoreService.CachedFieldItemDocuments.ForEach((item =>
				{
					if (!this.FieldItemDocumentList.Contains(item))
					{
						additionalFieldItems.Add(item);
						this.FieldItemDocumentList.Add(item);
					}
				}));

				additionalFieldItems.ForEach(item =>
				{
					this.AddFieldItemWrapper(item);
				});

				this.Activity?.RunOnUiThread(() =>
				{
					// Draws the last additionalFieldItems.Count wrappers, which assumes each
					// additional document added exactly one wrapper at the end of FieldItemList.
					foreach (var wrapper in FieldItemList.GetRange(FieldItemList.Count - additionalFieldItems.Count, additionalFieldItems.Count))
					{
						wrapper.DrawAnnotation(GoogleMap);
					}

					FieldAdapter.NotifyDataSetChanged();

					ProgressBar.Visibility = ViewStates.Gone;

					if (NaviService.FirestoreService.CachedFieldItemDocuments.Count == 0)
					{
						EmptyState.Visibility = ViewStates.Visible;
					}
					else
					{
						EmptyState.Visibility = ViewStates.Gone;
					}
					nowLoading = false;
				});
				}
				catch (Exception ex)
				{
					Log.Debug("LoadData", ex.Message);
					nowLoading = false;
					this.Activity?.RunOnUiThread(() => ProgressBar.Visibility = ViewStates.Gone);
				}
			});
		}

		/// <summary>
		/// Invisible keeps the map's layout space, unlike Gone.
		/// </summary>
		public void HideMapView() => MapView.Visibility = ViewStates.Invisible;

		/// <summary>
		/// Finds the floating buttons and attaches handlers only to those present in the inflated
		/// layout.
		/// </summary>
		private void SetUpFab(View view)
		{
			this.AddFieldButton = view.FindViewById<FloatingActionButton>(Resource.Id.mapedit_floatingactionbutton_add);
			this.AddPinButton = view.FindViewById<FloatingActionButton>(Resource.Id.mapedit_floatingactionbutton_addpin);
			this.CurrentPossition = view.FindViewById<FloatingActionButton>(Resource.Id.mapedit_floatingactionbutton_currentpossition);
			this.MapStyleButton = view.FindViewById<FloatingActionButton>(Resource.Id.mapedit_floatingactionbutton_mapstyle);

			if (AddFieldButton != null)
			{
				AddFieldButton.Click += (object sender, EventArgs e) =>
				{
					this.StartEditingItem(null);
				};
			}

			if (AddPinButton != null)
			{
				AddPinButton.Click += (object sender, EventArgs e) =>
				{
					this.HideSoftKeyboard();
					this.DismissToolTips();
					if (GoogleMap != null)
					{
						// Uses the centre pin if there is one, otherwise the camera target;
						// StartPointAppend and EndPointAppend are called as a pair to add one
						// point there.
						var position = this.CenterMarker?.Position ?? GoogleMap.CameraPosition.Target;
						this.EditingItemWrapper?.StartPointAppend(position);
						this.EditingItemWrapper?.EndPointAppend(position);
						this.UpdateInformation();
					}
				};
			}

			if (CurrentPossition != null)
			{
				CurrentPossition.Click += (object sender, EventArgs e) =>
				{
					this.HideSoftKeyboard();
					MoveCameraToGnssPoint();
				};
			}

			if (this.MapStyleButton != null)
			{
				// Toggles between the two styles and applies the change; nothing happens before
				// the map exists.
				MapStyleButton.Click += (object sender, EventArgs e) =>
				{
					this.HideSoftKeyboard();
					if (GoogleMap != null)
					{
						switch (MapStyle)
						{
							case MapStyleEnum.Normal:
								MapStyle = MapStyleEnum.Satellite;
								break;
							case MapStyleEnum.Satellite:
								MapStyle = MapStyleEnum.Normal;
								break;
							default:
								break;
						}
						UpdateMapStyle();
					}
				};
			}
		}

		private void UpdateMapStyle()
		{
			if (GoogleMap != null)
			{
				switch (MapStyle)
				{
					case MapStyleEnum.Normal:
						GoogleMap.MapType = GoogleMap.MapTypeNormal;
						break;
					case MapStyleEnum.Satellite:
						GoogleMap.MapType = GoogleMap.MapTypeSatellite;
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// The fragment listens to all three dialogs itself; OnClick tells them apart by reference.
		/// </summary>
		private void SetupAlertDialog()
		{
			AlertDialog.Builder alertbuilder = new AlertDialog.Builder(this.Activity);
			alertbuilder.SetTitle(global::Android.Resource.String.DialogAlertTitle);
			alertbuilder.SetMessage(Resource.String.mapedit_alert_delete_message);
			alertbuilder.SetPositiveButton(global::Android.Resource.String.Ok, this);
			alertbuilder.SetNegativeButton(global::Android.Resource.String.Cancel, this);
			this.AlertDialogForFieldDelete = alertbuilder.Create();

			alertbuilder = new AlertDialog.Builder(this.Activity);
			alertbuilder.SetTitle(global::Android.Resource.String.DialogAlertTitle);
			alertbuilder.SetMessage(Resource.String.mapedit_alert_cancel_message);
			alertbuilder.SetPositiveButton(global::Android.Resource.String.Yes, this);
			alertbuilder.SetNegativeButton(global::Android.Resource.String.No, this);
			this.AlertDialogForEditCancel = alertbuilder.Create();

			alertbuilder = new AlertDialog.Builder(this.Activity);
			alertbuilder.SetTitle(global::Android.Resource.String.DialogAlertTitle);
			alertbuilder.SetMessage(Resource.String.mapedit_alert_add_message);
			alertbuilder.SetPositiveButton(global::Android.Resource.String.Yes, this);
			alertbuilder.SetNegativeButton(global::Android.Resource.String.No, this);
			this.AlertDialogForEditCommit = alertbuilder.Create();
		}

		/// <summary>
		/// Runs once per map instance: loads the marker icons, handles marker taps and draws the
		/// first state of the screen.
		/// </summary>
		private void MapReadyCallback_MapReady(object sender, EventArgs e)
		{
			if (this.GoogleMap == null)
				return;

			this.GnssIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.directionenemy);
			this.CenterIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_pin_64dp);

			this.GoogleMap.UiSettings.CompassEnabled = true;

			this.GoogleMap.MarkerClick += (object s, global::Android.Gms.Maps.GoogleMap.MarkerClickEventArgs em) =>
				{
					// Field-name markers carry the tag "FieldName"; tapping one pans to it and
					// scrolls the list to the first cached document whose name equals the marker
					// title.
					if (em.Marker.Tag?.ToString() == "FieldName")
					{
						em.Marker.ShowInfoWindow();

						this.Activity.RunOnUiThread(() =>
						{
							var cameraPosition = new CameraPosition.Builder()
								.Target(em.Marker.Position)
								.Zoom(DefaultZoomLevel)
								.Build();

							// Only the target of the built position is used, so the current zoom
							// level stays as it is.
							this.GoogleMap.AnimateCamera(CameraUpdateFactory.NewLatLng(cameraPosition.Target), ZoomDurationMs, null);
						});

						for (int i = 0; i < NaviService.FirestoreService.CachedFieldItemDocuments.Count; i++)
						{
							if (NaviService.FirestoreService.CachedFieldItemDocuments[i].Props.Name == em.Marker.Title)
							{
								this.FieldRecyclerView.ScrollToPosition(i);
								return;
							}
						}
						return;
					}

					// Any other marker tap only matters in Edit, where it may start moving a pin.
					switch (EditingMode)
					{
						case EditingModeEnum.Explore:
							// do nothing
							break;
						case EditingModeEnum.Edit:
							this.MoveOrAppendPointOnMarkerClicked(em);
							break;
						case EditingModeEnum.MovePoint:
							// do nothing
							break;
						default:
							break;
					}
				};

			this.DrawAllItems();
			// Forced, because EditingMode already starts as Explore (value 0) and SwitchMode would
			// otherwise return without setting up the panels.
			this.SwitchMode(EditingModeEnum.Explore, false, true);

			this.ShowAllItem();

			if (this.LastKnownLocationOffline != null)
			{
				this.MoveCameraToPoint(this.GoogleMap, this.LastKnownLocationOffline);
			}

			// Picks up an edit requested before the map was ready.
			if (this.ReservedEditingField != null)
			{
				this.StartEditingItem(this.ReservedEditingField);
			}
		}

		/// <summary>
		/// In Edit the centre pin follows the camera unless the add-pin button is being held; in
		/// MovePoint the pin being moved follows it and the area is recalculated.
		/// </summary>
		public void OnTouchScreen()
		{
			switch (EditingMode)
			{
				case EditingModeEnum.Edit:
					if (!AddPinButton.Pressed)
						this.SetMarkerCenter();
					break;

				case EditingModeEnum.MovePoint:
					this.EditingItemWrapper.MoveEditingPointToCenter();
					this.UpdateInformation();
					break;

				case EditingModeEnum.Explore:
					break;
			}
		}

		public override void OnStart()
		{
			base.OnStart();
		}

		/// <summary>
		/// The timer restarts on every resume; the map is requested only once FieldAdapter shows
		/// that SetupView has finished.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();
			this.MapView?.OnResume();
			this.EnableGnssMarkerTimer();
			IsCalledOnResume = true;

			if (this.FieldAdapter != null)
			{
				this.InitLoadFromStorageManager();
			}
		}

		public override void OnPause()
		{
			this.MapView?.OnPause();
			// Stopping the timer keeps location requests and marker updates from running while the
			// fragment is paused.
			this.DisableGnssMarkerTimer();
			base.OnPause();
		}

		public override void OnStop()
		{
			base.OnStop();
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
		}

		public override void OnDestroy()
		{
			// The activity's back reference is cleared so it no longer calls into this fragment.
			this.MapView?.OnDestroy();

			((HomeActivity)this.Activity).MapEditFragment = null;
			base.OnDestroy();
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			base.OnCreateOptionsMenu(menu, inflater);
			inflater.Inflate(Resource.Menu.mapedit_menu, menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				// The toolbar up arrow behaves like back: it leaves the screen from Explore, asks
				// to cancel from Edit and rolls the pin back from MovePoint.
				case global::Android.Resource.Id.Home:
					switch (this.EditingMode)
					{
						case EditingModeEnum.Explore:
							this.HomeActivity?.StartFragment(new HomeFragment());
							break;

						case EditingModeEnum.Edit:
							this.ExitEditMode();
							break;

						case EditingModeEnum.MovePoint:
							this.ExitPinEditMode();
							break;
					}
					break;
				case Resource.Id.mapedit_floatingactionbutton_reload:
					// Manual reload requests up to 1000 documents instead of the page size of 100.
					LoadData(limit: 1000);
					break;
			}
			return base.OnOptionsItemSelected(item);
		}

		public override void OnLowMemory()
		{
			this.MapView.OnLowMemory();
			base.OnLowMemory();
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			// MapView gets its state after base has saved the fragment's own state.
			this.PreservateInfo(outState);
			base.OnSaveInstanceState(outState);
			this.MapView.OnSaveInstanceState(outState);
		}

		#endregion

		/// <summary>
		/// Called by the activity on back; each mode backs out one level, as the toolbar up arrow
		/// does.
		/// </summary>
		public void OnBackPressedFromActivity()
		{
			switch (EditingMode)
			{
				case EditingModeEnum.Explore:
					this.HomeActivity?.StartFragment(new HomeFragment());
					break;
				case EditingModeEnum.Edit:
					ExitEditMode();
					break;
				case EditingModeEnum.MovePoint:
					ExitPinEditMode();
					break;
				default:
					break;
			}
		}
		public void HideSoftKeyboard()
		{
			InputMethodManager imm = (InputMethodManager)this.Activity.GetSystemService(global::Android.Content.Context.InputMethodService);
			imm.HideSoftInputFromWindow(EditFieldName.WindowToken, HideSoftInputFlags.None);
		}

		/// <summary>
		/// which == -1 is the positive button; negative answers only close the dialog, and after
		/// any positive answer the area text is hidden.
		/// </summary>
		public void OnClick(IDialogInterface dialog, int which)
		{
			if (which == -1)
			{
				if (dialog == this.AlertDialogForEditCancel)
				{
					this.CancelEditingItem();
				}
				else if (dialog == this.AlertDialogForFieldDelete)
				{
					this.DeleteEditingItem();
				}
				else if (dialog == this.AlertDialogForEditCommit)
				{
					this.CommitEditingItem();
				}
				this.HideInformation();
			}
		}

		/// <summary>
		/// Requests the map only while none has been delivered, then refreshes the list rows.
		/// </summary>
		private void InitLoadFromStorageManager()
		{
			if (this.GoogleMap == null)
			{
				this.MapView.GetMapAsync(this.MapReadyCallback);
			}
			this.FieldAdapter.NotifyDataSetChanged();
		}

		private void AddFieldItemWrapper(FirestoreService.FieldItemDocuments fieldItem)
		{
			AddFieldItemWrapper(new MapEditFieldItemWrapper(fieldItem));
		}

		private void AddFieldItemWrapper(MapEditFieldItemWrapper itemWrapper)
		{
			try
			{
				// Wrappers are unique per PropsDocumentId, so repeated loads of the same document
				// add nothing; an exception while checking is logged and the wrapper is dropped.
				if (!FieldItemList.Select(item => item.FieldItemDocuments.PropsDocumentId).Contains(itemWrapper.FieldItemDocuments.PropsDocumentId))
				{
					FieldItemList.Add(itemWrapper);
				}
			}
			catch (Exception ex)
			{
				Log.Debug("AddFieldItemWrapper", ex.Message);
			}
		}

		private void RemoveFieldItemWrapper(MapEditFieldItemWrapper itemWrapper)
		{
			FieldItemList.Remove(itemWrapper);
		}

		/// <summary>
		/// Null starts a brand-new field; a wrapper edits that existing field. Without a map the
		/// request is stored and replayed by the map-ready handler.
		/// </summary>
		private void StartEditingItem(MapEditFieldItemWrapper itemWrapper)
		{
			if (GoogleMap == null)
			{
				ReservedEditingField = itemWrapper;
				return;
			}
			else
			{
				ReservedEditingField = null;
			}

			if (itemWrapper == null)
			{
				// A new field starts with the default name, empty geometry and IsNew set, and
				// cannot be deleted before it is saved.
				string name = this.Activity.GetString(Resource.String.mapedit_editpanel_name_initial);

				FieldItemPropsDocument props = new FieldItemPropsDocument()
				{
					Name = name
				};

				FieldItemGeoDocument geo = new FieldItemGeoDocument();
				var docs = new FirestoreService.FieldItemDocuments(props, geo);
				var newItemWrapper = new MapEditFieldItemWrapper(docs);

				this.EditingItemWrapper = new MapEditEditingFieldItemWrapper(this.GoogleMap, newItemWrapper, true);
				this.ButtonDeleteField.Enabled = false;
			}
			else
			{
				this.EditingItemWrapper = new MapEditEditingFieldItemWrapper(this.GoogleMap, itemWrapper, false);
				this.MoveCameraToFieldBounding(itemWrapper.FieldItemDocuments.Props);
				this.ButtonDeleteField.Enabled = true;
			}

			EditFieldName.Error = null;
			EditFieldName.Text = EditingItemWrapper.FieldItemDocuments.Props.Name;

			// Area must be shown before SwitchMode adds the centre pin for the Edit panel.
			this.UpdateInformation();
			this.SwitchMode(MapEditFragment.EditingModeEnum.Edit);
		}

		private void CancelEditingItem()
		{
			EditingItemWrapper?.CancelEditing();
			this.SwitchMode(MapEditFragment.EditingModeEnum.Explore);
		}

		/// <summary>
		/// Saves a new field by creating it in Firestore, or an existing one through CommitEditing,
		/// then syncs the name everywhere and returns to Explore.
		/// </summary>
		private async Task CommitEditingItem()
		{
			if (EditingItemWrapper == null)
			{
				return;
			}
			if (EditingItemWrapper.IsNew)
			{
				this.AddFieldItemWrapper(EditingItemWrapper.EditingItemWrapper);

				await NaviService.FirestoreService.CreateFieldItem(this.EditFieldName.Text, EditingItemWrapper.CurrentArea, EditingItemWrapper.MapPoints, true);


				// The newest cached document by CreatedAt is taken as the one just created, so
				// this relies on CreateFieldItem having put it into the cache.
				var docs = NaviService.FirestoreService.CachedFieldItemDocuments.OrderByDescending(documents => documents.Props.CreatedAt).FirstOrDefault();
				EditingItemWrapper.SetFieldItem(docs);
				EditingItemWrapper.EditingItemWrapper.SetFieldItem(docs);

				FieldAdapter.Add(docs);
				FieldItemDocumentList.Add(docs);
				FieldItemDocumentList = FieldItemDocumentList.OrderBy(item => item.Props.Name).ToList();

				// The editing overlay and markers are removed and the field is drawn again as a
				// saved outline.
				EditingItemWrapper.RemoveAnnotationAndMarker();
				EditingItemWrapper.RedrawAnnotation(GoogleMap);
			}
			else
			{
				EditingItemWrapper.CommitEditing(NaviService.FirestoreService, EditFieldName.Text);
				EditingItemWrapper.PreparePoints();
			}

			this.EditFieldName.Error = null;
			EditingItemWrapper.FieldItemDocuments.Props.Name = EditFieldName.Text;

			EditingItemWrapper.EditingItemWrapper.FieldItemDocuments.Props.Name = EditFieldName.Text;
			EditingItemWrapper.EditingItemWrapper.FieldNameMarker?.ShowInfoWindow();
			this.MoveCameraToFieldBounding(EditingItemWrapper.FieldItemDocuments.Props);

			// The adapter is reset from the name-sorted document list so the renamed or new field
			// appears in order.
			List<FirestoreService.FieldItemDocuments> fieldItemList = FieldItemDocumentList.OrderBy(item => item.Props.Name).ToList();
			FieldAdapter.Set(fieldItemList);

			FieldAdapter.NotifyDataSetChanged();

			this.SwitchMode(MapEditFragment.EditingModeEnum.Explore);
		}

		/// <summary>
		/// Only fields that already exist in Firestore can be deleted; a new unsaved field returns
		/// at once.
		/// </summary>
		private void DeleteEditingItem()
		{
			if (EditingItemWrapper.IsNew)
			{
				return;
			}

			FirestoreService.FieldItemDocuments doc = FieldItemDocumentList.Where(document => document.Props.Id == EditingItemWrapper.FieldItemDocuments.Props.Id).FirstOrDefault();
			if (doc.Props is not null)
			{
				// The Firestore document is deleted, then the cached copy and the adapter row are
				// removed so the list no longer shows it.
				global::Firebase.Firestore.DocumentReference documentReference = EditingItemWrapper.FieldItemDocuments.Props.GetDocumentReference();
				NaviService.FirestoreService.DeleteDocument(documentReference);

				NaviService.FirestoreService.RemoveFieldItemFromCache(doc);
				FieldAdapter.Remove(doc);
			}

			// Both the saved outline and the editing overlay are taken off the map before the
			// wrapper is dropped from FieldItemList.
			EditingItemWrapper.EditingItemWrapper.RemoveAnnotation(GoogleMap);
			EditingItemWrapper.RemoveAnnotationAndMarker();
			this.RemoveFieldItemWrapper(EditingItemWrapper.EditingItemWrapper);

			this.FieldItemDocumentList.Remove(doc);
			this.FieldItemDocumentList = FieldItemDocumentList.OrderBy(item => item.Props.Name).ToList();

			var list = FieldItemDocumentList.OrderBy(item => item.Props.Name).ToList();
			FieldAdapter.Set(list);
			FieldAdapter.NotifyDataSetChanged();
			this.SwitchMode(MapEditFragment.EditingModeEnum.Explore);
		}

		/// <summary>
		/// Only asks for confirmation; the edit is cancelled in OnClick when the user agrees.
		/// </summary>
		private void ExitEditMode()
		{
			this.HideSoftKeyboard();
			this.AlertDialogForEditCancel.Show();
		}

		/// <summary>
		/// Puts the pin back at the position recorded when MovePoint began and returns to Edit.
		/// </summary>
		private void ExitPinEditMode()
		{
			LatLng rollBackPoint = new LatLng(MovePointRollBackLat, MovePointRollBackLon);
			EditingItemWrapper.EndPointMovindRollBack(rollBackPoint);
			this.SwitchMode(MapEditFragment.EditingModeEnum.Edit);
		}

		/// <summary>
		/// Zooms to a box holding the stored min and max corners of every field; a missing corner
		/// becomes (0, 0, 0) in an empty zone before conversion.
		/// </summary>
		private void ShowAllItem()
		{
			if (0 < FieldItemDocumentList.Count)
			{
				var boundsBuilder = new LatLngBounds.Builder(); // the builder for the new camera position

				FieldItemDocumentList.ForEach(fieldItem =>
				{
					var minUTM = new UtmPoint(fieldItem.Props.ShapeMinUtmPoint?.X ?? 0, fieldItem.Props.ShapeMinUtmPoint?.Y ?? 0, fieldItem.Props.ShapeMinUtmPoint?.Z ?? 0, new UtmZone(fieldItem.Props.ShapeMinUtmPoint?.UtmZone ?? string.Empty));
					var maxUTM = new UtmPoint(fieldItem.Props.ShapeMaxUtmPoint?.X ?? 0, fieldItem.Props.ShapeMaxUtmPoint?.Y ?? 0, fieldItem.Props.ShapeMaxUtmPoint?.Z ?? 0, new UtmZone(fieldItem.Props.ShapeMaxUtmPoint?.UtmZone ?? string.Empty));

					var minLatLon = minUTM.ToLatLonPoint();
					var maxLatLon = maxUTM.ToLatLonPoint();

					boundsBuilder.Include(new LatLng(minLatLon.Lat, minLatLon.Lon));
					boundsBuilder.Include(new LatLng(maxLatLon.Lat, maxLatLon.Lon));
				});

				this.MoveCameraToBoundingBox(boundsBuilder.Build());
			}
			else
			{
				// With no fields the camera waits for the first location fix instead; each call
				// here adds another LocationReady handler.
				this.LocationReady += (object sender, EventArgs e) =>
				{
					this.MoveCameraToGnssPoint();
				};
				this.AddFieldButton.Hide();
				this.EmptyState.Visibility = ViewStates.Visible;
			}
		}

		private void CancelMoving()
		{
			this.EditingItemWrapper.CancelPointMoving();
			this.SwitchMode(MapEditFragment.EditingModeEnum.Edit);
		}


		/// <summary>
		/// Reacts only to markers belonging to the field being edited; tapping one enters MovePoint
		/// for that pin and pans the camera to it.
		/// </summary>
		private void MoveOrAppendPointOnMarkerClicked(global::Android.Gms.Maps.GoogleMap.MarkerClickEventArgs em)
		{
			bool isEdtingMarker = false;
			foreach (var item in EditingItemWrapper.MarkerList)
			{
				if (!em.Marker.Equals(item))
					continue;
				else
					isEdtingMarker = true;
			}

			if (!isEdtingMarker)
				return;

			if (EditingItemWrapper.MarkerList.Count < 1)
				return;

			// The mode switch comes first, since it removes the centre pin before the chosen pin
			// starts following the camera.
			this.SwitchMode(MapEditFragment.EditingModeEnum.MovePoint);
			EditingItemWrapper.StartPointEdit(em.Marker);
			MovePointRollBackLat = em.Marker.Position.Latitude;
			MovePointRollBackLon = em.Marker.Position.Longitude;
			this.Activity.RunOnUiThread(() =>
			{
				var cameraPosition = new CameraPosition.Builder()
					.Target(em.Marker.Position)
					.Zoom(DefaultZoomLevel)
					.Build();

				this.GoogleMap.AnimateCamera(CameraUpdateFactory.NewLatLng(cameraPosition.Target), ZoomDurationMs, null);
			});
		}

		private void SetMarkerCenter()
		{
			if (GoogleMap != null)
			{
				var position = GoogleMap.CameraPosition.Target;
				this.CenterMarker.Position = position;
			}
		}

		private void RemovePoint(Marker marker)
		{
			if (this.EditingItemWrapper != null)
			{
				this.EditingItemWrapper.RemoveEditingPoint(marker);
			}
		}

		private void UpdateInformation()
		{
			this.TextAreaSize.Visibility = ViewStates.Visible;
			// The absolute value is shown, so a negative CurrentArea appears as positive; for
			// example -2500 is passed on as 2500 and then formatted with the unit text.
			this.TextAreaSize.Text = string.Format(MapEditFragment.FieldAreaFormatBase, NaviService.NaviSettings.GetAreaValueTextFrom(Math.Abs(EditingItemWrapper.CurrentArea)), NaviService.NaviSettings.AreaUnitText);
		}

		private void HideInformation()
		{
			this.TextAreaSize.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Zooms to the field's bounding box from its stored min and max UTM corners converted to
		/// latitude and longitude.
		/// </summary>
		private void MoveCameraToFieldBounding(FieldItemPropsDocument propsDocument)
		{
			var boundsBuilder = new LatLngBounds.Builder();

			var minUTM = new UtmPoint(propsDocument.ShapeMinUtmPoint?.X ?? 0, propsDocument.ShapeMinUtmPoint?.Y ?? 0, propsDocument.ShapeMinUtmPoint?.Z ??0, new UtmZone(propsDocument.ShapeMinUtmPoint?.UtmZone ?? string.Empty));
			var maxUTM = new UtmPoint(propsDocument.ShapeMaxUtmPoint?.X ?? 0, propsDocument.ShapeMaxUtmPoint?.Y ?? 0, propsDocument.ShapeMaxUtmPoint?.Z ?? 0, new UtmZone(propsDocument.ShapeMaxUtmPoint?.UtmZone ?? string.Empty));

			var minLatLon = minUTM.ToLatLonPoint();
			var maxLatLon = maxUTM.ToLatLonPoint();

			boundsBuilder.Include(new LatLng(minLatLon.Lat, minLatLon.Lon));
			boundsBuilder.Include(new LatLng(maxLatLon.Lat, maxLatLon.Lon));

			this.MoveCameraToBoundingBox(boundsBuilder.Build());
		}

		private void MoveCameraToBoundingBox(LatLngBounds bounds)
		{
			Activity.RunOnUiThread(() =>
			{
				try
				{
					// Any exception from the bounds update is logged, so a failed zoom does not
					// stop the caller.
					GoogleMap.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(bounds, BoundingBoxZoomPadding), ZoomDurationMs, null);
				}
				catch (Exception ex)
				{
					Log.Debug("MoveCameraToBoundingBox", ex.Message);
				}
			});
		}

		private void MoveCameraToPoint(GoogleMap map, LatLng point)
		{
			Activity.RunOnUiThread(() =>
			{
				var cameraPosition = new CameraPosition.Builder()
					.Target(point)
					.Zoom(DefaultZoomLevel)
					.Build();
				try
				{
					map?.AnimateCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition), ZoomDurationMs, null);
				}
				catch (Exception ex)
				{
					Log.Debug("MoveCameraToPoint", ex.Message);
				}
			});
		}

		/// <summary>
		/// With no fix the GNSS marker is removed; otherwise the camera moves there and the marker
		/// is created on first use or moved.
		/// </summary>
		private void MoveCameraToGnssPoint()
		{
			if (CurrentLocation == null)
			{
				GnssMarker?.Remove();

				return;
			}

			var point = new LatLng(CurrentLocation.Latitude, CurrentLocation.Longitude);

			if (GoogleMap != null)
			{
				this.MoveCameraToPoint(GoogleMap, point);
			}

			if (GnssMarker == null)
			{
				try
				{
					GnssMarker = GoogleMap?.AddMarker(new MarkerOptions().SetPosition(point).SetIcon(this.GnssIcon));
				}
				catch (Exception)
				{
				}
			}
			else
			{
				GnssMarker.Position = point;
			}
		}

		/// <summary>
		/// Each wrapper draws its own outline and name marker on the current map.
		/// </summary>
		private void DrawAllItems()
		{
			foreach (MapEditFieldItemWrapper wrapper in this.FieldItemList)
			{
				wrapper.DrawAnnotation(this.GoogleMap);
			}

		}

		/// <summary>
		/// Raised by GetLocationAsync only when the first fix arrives after having none.
		/// </summary>
		public event EventHandler<EventArgs> LocationReady;

		/// <summary>
		/// Returns when the mode is unchanged unless forced; withAnimation chooses between animated
		/// panel swaps and immediate visibility changes.
		/// </summary>
		private void SwitchMode(MapEditFragment.EditingModeEnum mode, bool withAnimation = true, bool forceChaning = false)
		{
			if (EditingMode == mode && forceChaning == false)
				return;

			EditingMode = mode;

			switch (EditingMode)
			{
				case MapEditFragment.EditingModeEnum.Explore: // switch to list view
					{
						// Leaving edit mode drops the editing wrapper, so code reading
						// EditingItemWrapper must expect null in Explore.
						this.EditingItemWrapper = null;

						// update view
						if (withAnimation)
						{
							// Pending panel animations are cancelled before the end handler is
							// attached, so the hide animation below starts fresh.
							this.AnimationCansel();
							this.HideToBottomAnimation.AnimationEnd += GroupEditBar_HideToBottomAnimation_AnimationEnd;

							this.GroupEditBar.StartAnimation(this.HideToBottomAnimation);
						}
						else
						{
							this.GroupListBar.Visibility = ViewStates.Visible;
							this.GroupEditBar.Visibility = ViewStates.Gone;
						}

						this.AddFieldButton.Show();

						// In portrait the add-pin button is only made invisible; in landscape the
						// floating button's own Hide is used.
						if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Portrait)
						{
							this.AddPinButton.Visibility = ViewStates.Invisible;
						}
						else
						{
							this.AddPinButton.Hide();
						}

						this.CenterMarker?.Remove();
						this.DismissToolTips();
					}
					break;

				case MapEditFragment.EditingModeEnum.Edit: // switch to edit mode
					{
						// update view
						if (withAnimation)
						{
							this.AnimationCansel();
							this.HideToLeftAnimation.AnimationEnd += GroupListBar_HideToLeftAnimation_AnimationEnd;

							this.GroupListBar.StartAnimation(this.HideToLeftAnimation);
						}
						else
						{
							this.GroupListBar.Visibility = ViewStates.Gone;
							this.GroupEditBar.Visibility = ViewStates.Visible;
							this.GroupEditPanel.Visibility = ViewStates.Visible;
							this.GroupEditPanelMoveMode.Visibility = ViewStates.Gone;
						}

						this.AddFieldButton.Hide();

						if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Portrait)
						{
							this.AddPinButton.Visibility = ViewStates.Visible;
						}
						else
						{
							this.AddPinButton.Show();
						}

						// A centre pin is placed at the camera target; OnTouchScreen keeps it
						// there as the map moves.
						if (GoogleMap != null)
						{
							var position = GoogleMap.CameraPosition.Target;
							var markerOptions = new MarkerOptions();
							markerOptions.SetIcon(this.CenterIcon).Anchor(0.5f, 0.5f);
							markerOptions.SetPosition(position);
							this.CenterMarker = GoogleMap.AddMarker(markerOptions);
						}
					}
					break;

				// MovePoint swaps panels without animation and removes the centre pin, since the
				// pin being moved follows the camera instead.
				case MapEditFragment.EditingModeEnum.MovePoint: // switch to moveing mode
					{
						// update view
						if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Portrait)
						{
							this.AddPinButton.Visibility = ViewStates.Invisible;
						}
						else
						{
							this.AddPinButton.Hide();
						}
						this.GroupListBar.Visibility = ViewStates.Gone;
						this.GroupEditBar.Visibility = ViewStates.Visible;
						this.GroupEditPanel.Visibility = ViewStates.Gone;
						this.GroupEditPanelMoveMode.Visibility = ViewStates.Visible;

						this.CenterMarker?.Remove();
					}
					break;
			}
		}

		/// <summary>
		/// Runs when the list slides out: it unsubscribes itself so it fires once per switch, then
		/// slides the edit bar in from the bottom.
		/// </summary>
		private void GroupListBar_HideToLeftAnimation_AnimationEnd(object sender, global::Android.Views.Animations.Animation.AnimationEndEventArgs e)
		{
			this.HideToLeftAnimation.AnimationEnd -= GroupListBar_HideToLeftAnimation_AnimationEnd;
			this.GroupEditBar.StartAnimation(this.ShowFromBottomAnimation);
			this.GroupListBar.Visibility = ViewStates.Gone;
			this.GroupEditBar.Visibility = ViewStates.Visible;
			this.GroupEditPanel.Visibility = ViewStates.Visible;
			this.GroupEditPanelMoveMode.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Runs when the edit bar slides out: it slides the list back in and redraws every field,
		/// or shows the empty state when the cache is empty; this redraw only happens on the
		/// animated path.
		/// </summary>
		private void GroupEditBar_HideToBottomAnimation_AnimationEnd(object sender, global::Android.Views.Animations.Animation.AnimationEndEventArgs e)
		{
			this.HideToBottomAnimation.AnimationEnd -= GroupEditBar_HideToBottomAnimation_AnimationEnd;
			this.GroupListBar.StartAnimation(this.ShowFromLeftAnimation);
			this.GroupListBar.Visibility = ViewStates.Visible;
			this.GroupEditBar.Visibility = ViewStates.Gone;
			this.GroupEditPanel.Visibility = ViewStates.Visible;
			this.GroupEditPanelMoveMode.Visibility = ViewStates.Gone;

			if (NaviService.FirestoreService.CachedFieldItemDocuments.Count > 0)
			{
				this.AddFieldButton.Show();
				this.EmptyState.Visibility = ViewStates.Gone;
				// Clear also removes the GNSS marker, so its reference is dropped and the timer
				// adds a new one.
				this.GoogleMap.Clear();
				this.GnssMarker = null;
				this.DrawAllItems();
			}
			else
			{
				this.AddFieldButton.Hide();
				this.EmptyState.Visibility = ViewStates.Visible;
				this.GoogleMap.Clear();
				this.GnssMarker = null;
			}


		}

		private void SetupAnimations()
		{
			ShowFromLeftAnimation = AnimationUtils.LoadAnimation(this.Context, Resource.Animation.anime_enter_leftscreen);
			HideToLeftAnimation = AnimationUtils.LoadAnimation(this.Context, Resource.Animation.anime_leave_leftscreen);

			ShowFromBottomAnimation = AnimationUtils.LoadAnimation(this.Context, Resource.Animation.anime_enter_bottom);
			HideToBottomAnimation = AnimationUtils.LoadAnimation(this.Context, Resource.Animation.anime_leave_bottom);
		}

		private void AnimationCansel()
		{
			this.ShowFromLeftAnimation.Cancel();
			this.HideToLeftAnimation.Cancel();

			this.ShowFromBottomAnimation.Cancel();
			this.HideToBottomAnimation.Cancel();
		}

		/// <summary>
		/// First tick after 2000 ms, then every 2000 ms; calling it again only restarts the
		/// schedule.
		/// </summary>
		private void EnableGnssMarkerTimer()
		{
			if (this.GnssUpdateTimer is not null)
			{
				this.GnssUpdateTimer.Change(GnssUpdateIntervalMs, GnssUpdateIntervalMs);
			}
		}

		private void DisableGnssMarkerTimer()
		{
			if (this.GnssUpdateTimer is not null)
			{
				// -1 for both due time and period stops the timer without disposing it, so it can
				// be restarted on resume.
				this.GnssUpdateTimer.Change(-1, -1);
			}
		}

		/// <summary>
		/// Same marker logic as MoveCameraToGnssPoint, but the camera stays where the user left it.
		/// </summary>
		private async Task UpdateGnssPointAsync()
		{
			await this.GetLocationAsync();

			if (CurrentLocation == null)
			{
				GnssMarker?.Remove();

				return;
			}

			var point = new LatLng(CurrentLocation.Latitude, CurrentLocation.Longitude);

			if (GnssMarker == null)
			{
				try
				{
					GnssMarker = GoogleMap?.AddMarker(new MarkerOptions().SetPosition(point).SetIcon(this.GnssIcon));
				}
				catch (Exception)
				{
				}
			}
			else
			{
				GnssMarker.Position = point;
			}

		}

		/// <summary>
		/// Does nothing when detached or when fine location permission is missing; each failure
		/// type is logged and CurrentLocation is left unchanged.
		/// </summary>
		public async Task GetLocationAsync()
		{
			if (this.Activity is null)
			{
				return;
			}

			if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this.Activity, global::Android.Manifest.Permission.AccessFineLocation) == global::Android.Content.PM.Permission.Granted)
			{
				try
				{
					// Without internet the last known position is also stored for the map-ready
					// handler to move the camera to.
					if (Microsoft.Maui.Networking.Connectivity.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
					{
						var lastkownLocation = await Microsoft.Maui.Devices.Sensors.Geolocation.GetLastKnownLocationAsync();
						this.LastKnownLocationOffline = new LatLng(lastkownLocation.Latitude, lastkownLocation.Longitude);
					}

					var LastLocation = this.CurrentLocation;
					var location = await Microsoft.Maui.Devices.Sensors.Geolocation.GetLocationAsync(new Microsoft.Maui.Devices.Sensors.GeolocationRequest(GeolocationAccuracy.Medium));
					CurrentLocation = location;

					// LocationReady fires only on the change from no fix to a fix, not on every
					// update.
					if (LastLocation == null && CurrentLocation != null)
					{
						LocationReady?.Invoke(this, new EventArgs());
					}

				}
				catch (Microsoft.Maui.ApplicationModel.FeatureNotSupportedException fnsEx)
				{
					Log.Info("MapEdit Geolocation", $"Not Supported {fnsEx.Message}");
				}
				catch (Microsoft.Maui.ApplicationModel.FeatureNotEnabledException fneEx)
				{
					Log.Info("MapEdit Geolocation", $"Not Enabled: {fneEx.Message}");
				}
				catch (Microsoft.Maui.ApplicationModel.PermissionException pEx)
				{
					Log.Info("MapEdit Geolocation", $"No Permission: {pEx.Message}");
				}
				catch (Exception ex)
				{
					Log.Info("MapEdit Geolocation", $"Grr Error: {ex.Message}");
				}
			}
		}


		#region save and retrieve version

		private void PreservateInfo(Bundle outState)
		{
		}

		private void RetrieveInfo(Bundle savedInstanceState)
		{
		}

		#endregion

		/// <summary>
		/// Anchors the tip left of the add-pin button and shows the dimmed background, which
		/// OnTipDismissed hides again.
		/// </summary>
		public void ShowToolTipDropPins()
		{
			var message = this.HomeActivity.GetString(Resource.String.mapedit_tooltip_drop_pins);
			var builder = new ToolTip.Builder(this.HomeActivity, this.AddPinButton, this.HomeActivity.RootView, message, ToolTip.PositionLeftTo);
			this.ShowToolTip(builder);
			this.ToolTipsBackGround.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// Shown 800 ms later on the main looper; the manager is created once with this fragment as
		/// the dismiss listener.
		/// </summary>
		private void ShowToolTip(ToolTip.Builder builder)
		{
			Handler Handler = new Handler(Looper.MainLooper);

			Action Runnable = () =>
			{
				if (this.ToolTipsManager == null)
				{
					this.ToolTipsManager = new ToolTipsManager(this);
				}

				builder.SetAlign(ToolTip.AlignCenter);
				builder.SetGravity(ToolTip.GravityCenter);
				builder.SetBackgroundColor(this.HomeActivity.GetColor(Resource.Color.aid_primaryColor));
				builder.SetTextColor(this.HomeActivity.GetColor(Resource.Color.aid_black));
				builder.SetTextSize(16);

				this.ToolTipsManager.Show(builder.Build());
			};
			Handler.PostDelayed(Runnable, 800);
		}

		public void DismissToolTips()
		{
			// Dismisses only a tooltip anchored to the add-pin button.
			this.ToolTipsManager?.FindAndDismiss(this.AddPinButton);
		}

		public void OnTipDismissed(View p0, int anchorViewId, bool p2)
		{
			this.ToolTipsBackGround.Visibility = ViewStates.Gone;
		}
	}
}
