/*
 * Lets the user pick a file and import it. A field shape file goes to ExternalFileHandler on a
 * background task, and that handler's Started, ErrorOccurred, Cancelled and Completed events each
 * show a dialog and show or hide the progress bar. An ISOXML choice is read with the ADAPT ISOv4
 * plugin from the chosen file's folder, and its raster-grid prescriptions are walked to build
 * attribute descriptions and a bounding polygon. A test button shows the text of one file from the
 * app's external Documents folder. Request codes tie each chooser launch to its branch in
 * OnActivityResult.
 */
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Android.Views;
using Newtonsoft.Json;
using Aid.GeoInfo;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using AgGateway.ADAPT.ApplicationDataModel.Shapes;
using Point = AgGateway.ADAPT.ApplicationDataModel.Shapes.Point;
using Polygon = Aid.GeoInfo.Polygon;
using Android.Runtime;
using Java.Lang;
using Exception = System.Exception;
using AgGateway.ADAPT.ApplicationDataModel.ADM;
using System.Collections.Generic;
using AgGateway.ADAPT.ApplicationDataModel.Prescriptions;
using AgGateway.ADAPT.ApplicationDataModel.Representations;
using Java.Text;
using Aid.Geometry;

namespace Aid.AgriBusNavi.Home
{
    /// <summary>
    /// SingleTask keeps at most one instance of this activity in its task, and hiding the keyboard
    /// does not recreate it.
    /// </summary>
    [Activity(Label = "ImportFileActivity", Icon = "@mipmap/icon", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden, LaunchMode = Android.Content.PM.LaunchMode.SingleTask, Theme = "@style/Aid.Theme.Home", HardwareAccelerated = true)]
    public class ImportFileActivity : AppCompatActivity
    {
        private AgriBusNaviApplication NaviApplication { get; set; }
        private AgriBusNaviService NaviService { get; set; }
        /// <summary>
        /// Created in OnCreate, so it is null before then.
        /// </summary>
        public ExternalFileHandler ExternalFileHandler { get; private set; }

        public RawProgressBar ProgressBar { get; private set; }

        /// <summary>
        /// These codes tell OnActivityResult which chooser returned, so they must stay distinct.
        /// </summary>
        public const int REQUECT_CHOOSE_FIELD_SHAPE_FILE = 100;
        public const int REQUECT_CHOOSE_ISOXML_FILE = 101;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ImportFileActivity);
            NaviApplication = (AgriBusNaviApplication)Application;
            NaviService = NaviApplication.NaviService;
            var toolbar = FindViewById<Toolbar>(Resource.Id.import_toolbar);
            toolbar.SetContentInsetsAbsolute(0, 0);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayShowHomeEnabled(false);

            ProgressBar = FindViewById<RawProgressBar>(Resource.Id.import_ProgressBar);

            ExternalFileHandler = new ExternalFileHandler(NaviService, this);
            // The empty title makes ShowAlartDialog skip SetTitle, so this dialog has no title.
            ExternalFileHandler.Started += (sender, e) =>
            {
                ShowAlartDialog(string.Empty, e.Message);
                // The handler may raise this event from the import task started in
                // OnActivityResult, so the view change is posted to the UI thread.
                RunOnUiThread(() =>
                {
                    ProgressBar.IsMarqueeMode = true;
                    ProgressBar.Show();
                });
            };
            ExternalFileHandler.ErrorOccurred += (sender, e) =>
            {
                ShowAlartDialog(GetString(Resource.String.import_error), e.Message);
                RunOnUiThread(() =>
                {
                    ProgressBar.Hide();
                });
            };
            ExternalFileHandler.Cancelled += (sender, e) =>
            {
                ShowAlartDialog(string.Empty, e.Message);
                RunOnUiThread(() =>
                {
                    ProgressBar.Hide();
                });
            };
            ExternalFileHandler.Completed += (sender, e) =>
            {
                ShowAlartDialog(GetString(Resource.String.import_error), e.Message);
                RunOnUiThread(() =>
                {
                    ProgressBar.Hide();
                });

            };

            FindViewById(Resource.Id.import_fieldShape).Click += (s, e) =>
            {
                var intent = new Intent(Intent.ActionGetContent);
                // Any MIME type is accepted, and the chosen file's type is not checked before
                // import.
                intent.SetType("*/*");
                intent.AddCategory(Intent.CategoryOpenable);
                var chooser = Intent.CreateChooser(intent, GetString(Resource.String.home_fileimport_direction));
                this.StartActivityForResult(chooser, REQUECT_CHOOSE_FIELD_SHAPE_FILE);
            };
            FindViewById(Resource.Id.import_isoxml).Click += (s, e) =>
            {
                var intent = new Intent(Intent.ActionGetContent);
                intent.SetType("*/*");
                intent.AddCategory(Intent.CategoryOpenable);
                var chooser = Intent.CreateChooser(intent, GetString(Resource.String.home_fileimport_direction));
                this.StartActivityForResult(chooser, REQUECT_CHOOSE_ISOXML_FILE);
            };
            FindViewById(Resource.Id.import_test).Click += (s, e) =>
            {
                // Lists the app-specific external Documents folder; subfolders are not searched.
                string[] fileEntries = System.IO.Directory.GetFiles(((Context)NaviApplication).GetExternalFilesDir(Android.OS.Environment.DirectoryDocuments).Path);
                if (fileEntries.Length == 0)
                {
                    return;
                }
                // After sorting, the last entry is the greatest path; for example, with a.txt and
                // b.txt present, b.txt is shown.
                System.Array.Sort(fileEntries);
                string file = fileEntries[fileEntries.Length - 1];
               

                if (File.Exists(file))
                {

                    // If reading fails, the exception is caught and the text view keeps its old
                    // text.
                    try
                    {
                        string fileContent = System.IO.File.ReadAllText(file);
                        var texrView = FindViewById<TextView>(Resource.Id.import_TestTextView);
                        RunOnUiThread(() =>
                        {
                            texrView.Text = fileContent;
                        });
                    }
                    catch (System.Exception)
                    {

                    }
                }
            };
        }
        /// <summary>
        /// These lifecycle overrides only forward to the base class.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
        }
        protected override void OnRestart()
        {
            base.OnRestart();
        }
        protected override void OnResume()
        {
            base.OnResume();
        }
        protected override void OnPause()
        {
            base.OnPause();
        }
        protected override void OnStop()
        {
            base.OnStop();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }
        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // The action bar's home button ends this activity with an OK result.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                GoBackToHomeActivity();
            }
            return base.OnOptionsItemSelected(item);
        }


        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Any result that is not OK is ignored, so data is only dereferenced when a file was
            // chosen.
            switch (requestCode)
            {
                case REQUECT_CHOOSE_FIELD_SHAPE_FILE:
                    if (resultCode == Result.Ok)
                    {
                        // The import runs off the UI thread, and progress and results come back
                        // through the handler's events.
                        Task.Run(() =>
                        {
                            ExternalFileHandler.ImportFile(this, data.Data);
                        });
                    }
                    break;
                case REQUECT_CHOOSE_ISOXML_FILE:
                    if (resultCode == Result.Ok)
                    {
                        // Only the folder of this URI path is used, because the plugin imports a
                        // whole folder.
                        var filepath = data.Data.Path;
                        ImportIsoxml(filepath);

                    }
                    break;
                default:
                    break;
            }
        }
        public void GoBackToHomeActivity()
        {
            // The result is set before Finish so the activity that started this one receives OK.
            SetResult(Result.Ok);
            
            Finish();
        }
        /// <summary>
        /// The progress bar is shown on the calling UI thread before the work moves to a background
        /// task, and it is hidden after the await completes.
        /// </summary>
        private async void ImportIsoxml(string filepath)
        {
            ProgressBar.IsMarqueeMode = true;
            ProgressBar.Show();
            await Task.Run(() =>
            {
                string rootFolder = Path.GetDirectoryName(filepath);
                var plugin = new AgGateway.ADAPT.ISOv4Plugin.Plugin();
                // The plugin can return several data models from one folder; each one's catalog is
                // searched for prescriptions.
                IList<ApplicationDataModel> adaptList = plugin.Import(rootFolder);
                if (adaptList != null)
                {
                    foreach (var adapt in adaptList)
                    {
                        var prescriptions = adapt.Catalog.Prescriptions;
                        if (prescriptions != null)
                        {
                            foreach (var pres in prescriptions)
                            {
                                // Only raster-grid prescriptions are handled; other prescription
                                // types are skipped.
                                if (pres is RasterGridPrescription)
                                {
                                    var grid = (RasterGridPrescription)pres;
                                    // Collects each product lookup id used by any rate, once each,
                                    // in order of first use.
                                    List<int> rxProductLookupIds = new List<int>();
                                    foreach (var f in grid.Rates)
                                    {
                                        foreach(var r in f.RxRate)
                                        {
                                            var id = r.RxProductLookupId;
                                            if (!rxProductLookupIds.Contains(id))
                                            {
                                                rxProductLookupIds.Add(id);
                                            }
                                        }
                                    }
                                    List<NumericAttributeInfo> attributeInfos = new List<NumericAttributeInfo>();
                                    Dictionary<int, RxProductLookup> rxRateMap = new Dictionary<int, RxProductLookup>();
                                    var attributeIndex = 0;
                                    // The loop walks a copy because ids with no matching lookup
                                    // are removed from the original list inside it.
                                    foreach(var id in new List<int>(rxProductLookupIds))
                                    {
                                        // A lookup matches when its ReferenceId equals the rate's
                                        // id.
                                        var item = pres.RxProductLookups.Find((p) => { return p.Id.ReferenceId == id; });
                                        if(item == null)
                                        {
                                            // Unmatched ids get no attribute, and the index is not
                                            // advanced, so indices stay dense: with ids 3, 7 and 9
                                            // where 7 has no lookup, 3 gets 0 and 9 gets 1.
                                            rxProductLookupIds.Remove(id);
                                            continue;
                                        }
                                        // The ids are already distinct, so this Add never meets a
                                        // duplicate key.
                                        rxRateMap.Add(id, item);
                                        NumericAttributeInfo info = new NumericAttributeInfo();
                                        info.Name = item.Representation.Description;
                                        info.AttributeIndex = attributeIndex;
                                        // Every attribute gets the same format and unit, whatever
                                        // its product.
                                        info.Format = "0";
                                        info.Unit = "kg/ha";
                                        attributeIndex++;
                                        attributeInfos.Add(info);
                                    }
                                    Dictionary<string, NumericAttributeInfo> attributeInfoMap = new Dictionary<string, NumericAttributeInfo>();
                                    foreach(var info in attributeInfos)
                                    {
                                        // When two lookups share a description, only the
                                        // first one is kept in the map.
                                        if (!attributeInfoMap.ContainsKey(info.Name))
                                        {
                                            attributeInfoMap.Add(info.Name, info);
                                        }
                                    }
                                    // The grid origin becomes the reference point shared by the
                                    // polygon below.
                                    var refPoint = ConvertFrom(grid.Origin);
                                    var utmRefPoint = refPoint.UtmPoint;
                                    // Cell width and height are given as a latitude/longitude pair
                                    // and converted to UTM, giving the cell size as a vector.
                                    var cellSizeLL = new LatLonPoint(grid.CellWidth.Value.Value, grid.CellHeight.Value.Value);
                                    var cellSize = cellSizeLL.ToUtmPoint();
                                    var vector = new Vector3(cellSize.X, cellSize.Y);
                                    var minX_minY = new LatLonPoint(grid.BoundingBox.MinX.Value.Value, grid.BoundingBox.MinY.Value.Value);
                                    var maxX_minY = new LatLonPoint(grid.BoundingBox.MaxX.Value.Value, grid.BoundingBox.MinY.Value.Value);
                                    var minX_maxY = new LatLonPoint(grid.BoundingBox.MinX.Value.Value, grid.BoundingBox.MaxY.Value.Value);
                                    var maxX_maxY = new LatLonPoint(grid.BoundingBox.MaxX.Value.Value, grid.BoundingBox.MaxY.Value.Value);
                                    // The four corners are added in order around the box, so each
                                    // consecutive pair forms one side.
                                    Polygon bbox = new Polygon();
                                    bbox.RefPoint = refPoint;
                                    bbox.AddNew(minX_minY);
                                    bbox.AddNew(minX_maxY);
                                    bbox.AddNew(maxX_maxY);
                                    bbox.AddNew(maxX_minY);
                                }
                            }
                        }
                    }
                }
            });
            // This line runs only after the background task finishes, so the bar stays visible for
            // the whole import.
            ProgressBar.Hide();

        }
        public static GeoPoint ConvertFrom(Point adaptPoint)
        {
            // A point without Z gets 0 as its height.
            return new GeoPoint(adaptPoint.X, adaptPoint.Y, adaptPoint.Z.HasValue ? adaptPoint.Z.Value : 0);
        }
        public void ShowAlartDialog(string title, string message)
        {
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this);
            // An empty title skips SetTitle, so the dialog shows only the message.
            if(title != string.Empty)
            {
                dialogBuilder.SetTitle(title);
            }
            dialogBuilder.SetMessage(message);
            // The OK handler is empty; pressing the button just closes the dialog.
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (e, p) => {
            });
            // The builder is set up on the calling thread, but the dialog is created and shown on
            // the UI thread, so the import events can call this from a worker thread.
            RunOnUiThread(() =>
            {
                dialogBuilder.Create().Show();
            });
        }
        
    }
}
