/*
 * Supplies background map images to the navigator through IFieldImageHandler, in two ways.
 * FieldImageManager splits the UTM plane into square cells and keys each cell by its centre. For a
 * requested point it returns the image from an in-memory dictionary, else from a dated PNG in the
 * app's files directory. If neither exists, it starts a Mapbox static-map download that saves the
 * PNG and adds the bitmap to the dictionary. SpaceAgriFieldImageManager instead fetches a list of
 * fields once in Init and, for each field, loads or downloads one image sized and centred on the
 * field's bounding box. In both classes the dictionary is read and written under a private lock
 * because downloads finish on worker threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;

using Aid.Geometry;
using Aid.GeoInfo;
using AidGeoInfoView.FieldImage;
using Android.Graphics;
using Connect.Navi.Client.Model;
using Connect.Navi.Client.Api;
using Aid.AgriBusConnect;
using System.Globalization;
using Android.Util;
using Path = System.IO.Path;
using Aid.AgriBusConnect.Navi;

namespace Aid.AgriBusNavi.Maps
{
    /// <summary>
    /// Cell-based image source: each requested point is snapped to a square cell FIELD_IMAGE_SIZE
    /// metres wide, and a cell is looked for first in memory and then as a PNG on disk.
    /// </summary>
    public class FieldImageManager : IFieldImageHandler
    {
        private static string TAG = "FieldImageManager";

        /// <summary>
        /// Number of days a cached PNG stays usable, counted from the date that CreatePNGPathName
        /// writes into its file name; IsExpired adds it to that date.
        /// </summary>
        readonly int EXPIRATION_DAYS = 30;

        /// <summary>
        /// Guards FieldImages, which is read through AllPoints and FieldImageAt and written both by
        /// FieldImageAt and by downloads completing on thread-pool threads.
        /// </summary>
        private readonly object fieldImagesLock = new object();

        #region Properties

        /// <summary>
        /// Keys are cell centres as produced by GridPoint, so a raw position only finds its image
        /// after being snapped, which FieldImageAt does.
        /// </summary>
        public Dictionary<UtmPoint, FieldImage> FieldImages { get; set; } =
            new Dictionary<UtmPoint, FieldImage>();

        /// <summary>
        /// IFieldImageHandler interface
        /// </summary>
        public List<UtmPoint> AllPoints
        {
            // Hands out a copy of the keys taken under the lock, so the caller can iterate while
            // downloads keep adding entries.
            get
            {
                // コーチングモードではネットワーク画像をナビゲータに描画しない
                if (AgriBusNaviService.Instance.NaviSettings.StartCoachMode)
                {
                    // The cache itself is left untouched here; only the list handed to the drawing
                    // side is empty.
                    return new List<UtmPoint>();
                }
                else
                {
                    lock (fieldImagesLock)
                    {
                        return new List<UtmPoint>(FieldImages.Keys);
                    }
                }
            }
        }

        /// <summary>
        /// IFieldImageHandler interface
        /// </summary>
        public FieldImage FieldImageAt(UtmPoint point)
        {
            // グリッド点に変換(丸め込み)
            UtmPoint gridPoint = GridPoint(point);

            // メモリキャッシュ上に存在する場合
            lock (fieldImagesLock)
            {
                // Three tiers are tried in order: memory, then a disk file, then nothing. A null
                // result is what makes NewPoint start a download. Memory comes first so that a
                // cell's PNG is decoded from disk only while it is absent from the dictionary.
                if (FieldImages.ContainsKey(gridPoint))
                {
                    return FieldImages[gridPoint];
                }
            }

            // 有効なキャッシュファイル名が存在し、かつ期限が切れていない場合はファイルから読み込み
            string pathName = FindPNGPathName(gridPoint);
            // FindPNGPathName returns null when no file for this cell exists.
            if (!string.IsNullOrEmpty(pathName))
            {
                // An expired or badly named file is deleted and null is returned, which leads
                // NewPoint to fetch a fresh copy with today's date in its name.
                if (IsExpired(pathName))
                {
                    File.Delete(pathName);
                    return null;
                }

                try
                {
                    // An open or decode failure is logged in the catch below, and the method falls
                    // through to return null.
                    using (FileStream stream = new FileStream(pathName, FileMode.Open))
                    {
                        Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeStream(stream);
                        FieldImage fieldImage = new FieldImage(gridPoint, bitmap, FieldImageConst.FIELD_IMAGE_SIZE,
                            FieldImageConst.FIELD_IMAGE_SIZE);
                        lock (fieldImagesLock)
                        {
                            FieldImages.Add(gridPoint, fieldImage);
                        }
                        return fieldImage;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(TAG, "FieldImageAt Open PNG Failed: " + ex.ToString());
                }
            }

            // Reached when no file exists for the cell or reading it threw.
            return null;
        }

        /// <summary>
        /// IFieldImageHandler interface
        /// </summary>
        public void NewPoint(UtmPoint point)
        {
            // Only a cell with no usable image, in memory or on disk, triggers a download, and the
            // download is queued on the thread pool so the caller does not wait for network I/O.
            if (FieldImageAt(point) == null)
            {
                Task.Run(() =>
                {
                    // The call is not awaited. Its errors are caught and logged inside the method
                    // itself.
                    GetNewFieldImageAsync(point);
                });
            }
        }

        /// <summary>
        /// IFieldImageHandler interface
        /// </summary>
        public int Alpha
        {
            get
            {
                // Read from the user's settings on every access, so a change takes effect at the
                // next draw.
                return AgriBusNaviService.Instance.NaviSettings.BasicSettings.ShowMapAlpha;
            }
        }

        /// <summary>
        /// IFieldImageHandler interface
        /// </summary>
        public UtmPoint FirstLocation
        {
            get
            {
                return AgriBusNaviService.Instance.FirstLocation;
            }
        }

        /// <summary>
        /// IFieldImageHandler interface
        /// </summary>
        public bool AntiAilias
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Fetches the image for the cell containing point and stores it both as a PNG on disk and
        /// in FieldImages. Nothing is done while the session is not online. Network, file and
        /// decode exceptions all end in the catch below and are only logged.
        /// </summary>
        private async void GetNewFieldImageAsync(UtmPoint point)
        {
            try
            {
                // ネットワークがつながっていない場合は処理しない
                if (AgriBusNaviService.Instance.ConnectSession.NetworkStatus != NetworkStatusEnum.Online)
                {
                    return;
                }

                // グリッド点に変換(丸め込み)
                UtmPoint gridPoint = GridPoint(point);

                // 画像で取得する範囲(UTM)
                Vector3 min = new Vector3((double)-FieldImageConst.FIELD_IMAGE_SIZE / 2.0, (double)-FieldImageConst.FIELD_IMAGE_SIZE / 2.0, 0);
                Vector3 max = new Vector3((double)FieldImageConst.FIELD_IMAGE_SIZE / 2.0, (double)FieldImageConst.FIELD_IMAGE_SIZE / 2.0, 0);

                // Corners run from the centre minus half a cell to the centre plus half a cell, so
                // the images of neighbouring cells meet edge to edge.
                UtmPoint minUtm = gridPoint + min;
                UtmPoint maxUtm = gridPoint + max;

                // LatLonに変換
                LatLonPoint minLatLon = minUtm.ToLatLonPoint();
                // Converted to latitude and longitude because the static-image request takes a
                // geographic bounding box, written in lon,lat order in the URL.
                LatLonPoint maxLatLon = maxUtm.ToLatLonPoint();

                // 取得ピクセル
                int size = FieldImageConst.FIELD_PNG_PIXEL;

                // Invariant culture keeps the decimal separator a period; a locale that uses
                // commas would clash with the comma-separated bounding box in the URL.
                string minLon = minLatLon.Lon.ToString(CultureInfo.InvariantCulture);
                string minLat = minLatLon.Lat.ToString(CultureInfo.InvariantCulture);
                string maxLon = maxLatLon.Lon.ToString(CultureInfo.InvariantCulture);
                string maxLat = maxLatLon.Lat.ToString(CultureInfo.InvariantCulture);

                string access_token = "YOUR_MAPBOX_ACCESS_TOKEN";

                // URI
                string url = $"https://api.mapbox.com/styles/v1/mapbox/streets-v11/static/[{minLon},{minLat},{maxLon},{maxLat}]/{size}x{size}?logo=false&access_token={access_token}";

                // The whole response is buffered in memory so the same bytes can be read twice:
                // once to write the PNG and once to decode the bitmap.
                HttpClient httpClient = new HttpClient();
                using (Stream stream = await httpClient.GetStreamAsync(url))
                {
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        await stream.CopyToAsync(memStream);
                        // Rewound because the copy left the position at the end of the buffer.
                        memStream.Seek(0, SeekOrigin.Begin);

                        // 保存フォルダ作成
                        string dirName = Path.Combine(((Android.Content.Context)AgriBusNaviApplication.Instance).FilesDir.AbsolutePath, "FieldImage");
                        if (!Directory.Exists(dirName))
                        {
                            Directory.CreateDirectory(dirName);
                        }

                        // PNGファイル保存
                        string pathName = CreatePNGPathName(gridPoint);
                        // FileMode.Create overwrites an existing file, so a second download for
                        // the same cell on the same day replaces the first.
                        using (FileStream fs = new FileStream(pathName, FileMode.Create))
                        {
                            await memStream.CopyToAsync(fs);
                        }

                        // 画像オブジェクト作成
                        memStream.Seek(0, SeekOrigin.Begin);
                        // Rewound again because writing the file consumed the buffer.
                        Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeStream(memStream);
                        FieldImage fieldImage = new FieldImage(gridPoint, bitmap, FieldImageConst.FIELD_IMAGE_SIZE,
                            FieldImageConst.FIELD_IMAGE_SIZE);

                        // キャッシュに追加
                        lock (fieldImagesLock)
                        {
                            FieldImages.Add(gridPoint, fieldImage);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, "Catch get field image: " + ex.ToString());
            }

        }

        /// <summary>
        /// Snaps a point to the centre of the square cell containing it: each axis is divided by
        /// the cell size, floored, scaled back and offset by half a cell. With a size of 100, Y =
        /// 1234 gives floor(12.34) = 12, so 1200 + 50 = 1250. Y = -30 gives floor(-0.3) = -1, so
        /// -100 + 50 = -50. Flooring therefore puts negative values in the cell below rather than
        /// rounding them toward zero.
        /// </summary>
        private UtmPoint GridPoint(UtmPoint utmPoint)
        {
            double deltaY = utmPoint.Y / FieldImageConst.FIELD_IMAGE_SIZE;
            double deltaYMin = Math.Floor(deltaY);
            double gridY = deltaYMin * FieldImageConst.FIELD_IMAGE_SIZE + FieldImageConst.FIELD_IMAGE_SIZE / 2.0;
            utmPoint.Y = gridY;

            double deltaX = utmPoint.X / FieldImageConst.FIELD_IMAGE_SIZE;
            double deltaXMin = Math.Floor(deltaX);
            double gridX = deltaXMin * FieldImageConst.FIELD_IMAGE_SIZE + FieldImageConst.FIELD_IMAGE_SIZE / 2.0;
            utmPoint.X = gridX;

            // Height is zeroed so that points differing only in Z snap to the same key.
            utmPoint.Z = 0;

            return utmPoint;
        }

        /// <summary>
        /// Builds the PNG path from the cell's hash code and today's date in yyyyMMdd form.
        /// IsExpired later splits this name on '_' and '.' to read the date back, so the two
        /// formats must stay in step.
        /// </summary>
        private string CreatePNGPathName(UtmPoint utmPoint)
        {
            DateTime date = DateTime.Now;
            string dateString = date.ToString("yyyyMMdd");

            string dirName = Path.Combine(((Android.Content.Context)AgriBusNaviApplication.Instance).FilesDir.AbsolutePath, "FieldImage");
            return Path.Combine(dirName, $"fi{utmPoint.GetHashCode()}_{dateString}.png");
        }

        /// <summary>
        /// Finds a saved PNG for the cell by its hash-code prefix, ignoring the date part, and
        /// returns the first match or null. The directory is created when absent so that the
        /// enumeration has a folder to read on first use.
        /// </summary>
        private string FindPNGPathName(UtmPoint utmPoint)
        {
            string dirName = Path.Combine(((Android.Content.Context)AgriBusNaviApplication.Instance).FilesDir.AbsolutePath, "FieldImage");
            if (!Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }

            IEnumerable<string> result = Directory.EnumerateFiles(dirName, $"fi{utmPoint.GetHashCode()}*.png");
            if (result.Count() > 0)
            {
                return result.First();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Decides whether a cached file is too old by reading the date back from its own name. A
        /// name of the form fi&lt;hash&gt;_&lt;yyyyMMdd&gt;.png splits into three pieces, and the
        /// second is the eight-digit date. A name whose second piece is not eight characters long
        /// counts as expired, so FieldImageAt deletes that file.
        /// </summary>
        private bool IsExpired(string pathName)
        {
            string fileName = Path.GetFileName(pathName);
            string[] fileFragment = fileName.Split(new[] { '.', '_' });
            if (fileFragment.Length > 1)
            {
                string dateString = fileFragment[1];
                if (dateString.Length == 8)
                {
                    int year = Convert.ToInt32(dateString.Substring(0, 4));
                    int month = Convert.ToInt32(dateString.Substring(4, 2));
                    int day = Convert.ToInt32(dateString.Substring(6));

                    DateTime fileDate = new DateTime(year, month, day);
                    DateTime visibleFileDate = fileDate.AddDays(EXPIRATION_DAYS);
                    string visibleFileDateString = visibleFileDate.ToString("yyyy/MM/dd");

                    DateTime nowDate = DateTime.Now;
                    string nowDateString = nowDate.ToString("yyyy/MM/dd");
                    // The expiry moment is midnight of the download day plus EXPIRATION_DAYS,
                    // compared against the current time. The file therefore expires at the start
                    // of that day, not at its end.
                    if (visibleFileDate > nowDate)
                    {
                        return false;   // 有効期限内
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            return true;
        }


        #endregion
    }

    /// <summary>
    /// Image source for a fixed set of fields fetched from a server. Each field has one image,
    /// positioned and sized by its bounding box rather than by grid cells, and all images are
    /// loaded or requested up front in Init.
    /// </summary>
    public class SpaceAgriFieldImageManager : IFieldImageHandler
    {
        private static string TAG = "SpaceAgriFieldImageManager";
        private static string IMAGE_DIR = "SpaceAgriFieldImage";
        private readonly object fieldImagesLock = new object();
        #region Properties

        /// <summary>
        /// Set at the start of Init, before the field list is fetched, so it reads true even when
        /// that fetch fails.
        /// </summary>
        public bool Initialized { get; set; }

        public Dictionary<UtmPoint, FieldImage> FieldImages { get; set; } =
            new Dictionary<UtmPoint, FieldImage>();

        public SpaceAgriFieldImageManager()
        {

        }

        /// <summary>
        /// Fetches the field list once with the current session's access token and attaches an
        /// image to each field. Images already on disk are added before Init returns, while missing
        /// ones are downloaded in the background and appear in FieldImages later. An exception from
        /// the list call or the loop is logged and stops the remaining fields.
        /// </summary>
        public void Init()
        {
            Initialized = true;
            string accessToken = AgriBusNaviService.Instance.ConnectSession.AccessToken;
            string baseUrl = "https://navi.example/";
            var api = new NaviApiBuilder<PartnersV1Api>().WithAccessToken(accessToken).WithBaseUrl(baseUrl).Build();
            try
            {
                // フィールド情報取得
                List<RemoteSpaceAgriField> fields = api.GetSpaceAgriFields();
                fields.ForEach(field =>
                {
                    AttachFieldImage(field);
                });
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(TAG, ex.ToString());
            }
        }

        /// <summary>
        /// Chooses between disk and network for one field. The file name comes from the field's
        /// identifiers, so a saved PNG is reused for as long as those identifiers stay the same;
        /// unlike FieldImageManager, there is no expiry check.
        /// </summary>
        private void AttachFieldImage(RemoteSpaceAgriField field)
        {
            string pathName = GetImageFilePath(field);
            if (IsExistsPNGFile(pathName))
            {
                try
                {
                    using (FileStream stream = new FileStream(pathName, FileMode.Open))
                    {
                        var bitmap = Android.Graphics.BitmapFactory.DecodeStream(stream);
                        // BitmapFactory may return an immutable bitmap, and ConvertBitmap writes
                        // pixels back with SetPixels, so an editable ARGB_8888 copy is made first.
                        if (!bitmap.IsMutable)
                        {
                            bitmap = bitmap.Copy(Bitmap.Config.Argb8888, true);
                        }

                        ConvertBitmap(bitmap);

                        // ロードして表示する
                        var fieldImageSize = GetFieldImageSize(field);
                        var gridPoint = GetGridPoint(field);
                        // The image is placed at the bounding-box centre and given the box's width
                        // and height in metres.
                        var fieldImage = new FieldImage(gridPoint, bitmap, fieldImageSize);
                        lock (fieldImagesLock)
                        {
                            FieldImages.Add(gridPoint, fieldImage);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Android.Util.Log.Error("FieldImageManager", "FieldImageAt Open PNG Failed: " + ex.ToString());
                }
            }
            else {

                // The download runs on a worker thread, and its result is added to FieldImages
                // later under the lock shared with readers.
                Task.Run(() =>
                {
                    // 未ダウンロードの場合はＵＲＬからダウンロードする
                    GetNewFieldImageAsync(field);
                });
            }
        }

        public List<UtmPoint> AllPoints
        {
            get
            {
                // コーチングモードではネットワーク画像をナビゲータに描画しない
                if (AgriBusNaviService.Instance.NaviSettings.StartCoachMode)
                {
                    return new List<UtmPoint>();
                }
                else
                {
                    // The same coaching-mode rule and copy-under-lock apply as in
                    // FieldImageManager.AllPoints.
                    lock (fieldImagesLock)
                    {
                        return new List<UtmPoint>(FieldImages.Keys);
                    }
                }
            }
        }
        
        /// <summary>
        /// IFieldImageHandler interface
        /// </summary>
        public int Alpha
        {
            get
            {
                return AgriBusNaviService.Instance.NaviSettings.BasicSettings.ShowMapAlpha;
            }
        }

        /// <summary>
        /// IFieldImageHandler interface
        /// </summary>
        public UtmPoint FirstLocation
        {
            get
            {
                return AgriBusNaviService.Instance.FirstLocation;
            }
        }

        /// <summary>
        /// IFieldImageHandler interface
        /// </summary>
        public bool AntiAilias
        {
            get
            {
                // 画像を半透明化して描画するとアンチエンシアスが無効になるため無効化
                return false;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// IFieldImageHandler interface
        /// </summary>
        public FieldImage FieldImageAt(UtmPoint point)
        {
            // Exact key match only. Points are not snapped here, so only the centres produced by
            // GetGridPoint, as listed by AllPoints, find an image.
            lock (fieldImagesLock)
            {
                if (FieldImages.ContainsKey(point))
                {
                    return FieldImages[point];
                }
            }
            return null;
        }

        /// <summary>
        /// IFieldImageHandler interface
        /// </summary>
        public void NewPoint(UtmPoint point)
        {
        }

        /// <summary>
        /// Builds the same path as CreatePNGPathName, so a file saved after a download is found
        /// here when Init runs again.
        /// </summary>
        private string GetImageFilePath(RemoteSpaceAgriField field)
        {
            return Path.Combine(((Android.Content.Context)AgriBusNaviApplication.Instance).FilesDir.AbsolutePath, IMAGE_DIR + "/" + GetImageFileName(field));
        }

        /// <summary>
        /// Besides checking for the file, creates the image directory when it is missing.
        /// </summary>
        private bool IsExistsPNGFile(string filepath)
        {
            // 保存フォルダ作成
            string dirName = Path.Combine(((Android.Content.Context)AgriBusNaviApplication.Instance).FilesDir.AbsolutePath, IMAGE_DIR);
            if (!Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }

            return File.Exists(filepath);
        }

        private string GetImageFileName(RemoteSpaceAgriField field)
        {
            // The scene id is part of the name, so a new scene for the same field gets a new file
            // name and therefore a new download.
            return $"safi_{field.AreaId}_{field.FarmId}_{field.FieldId}_{field.SceneId}.png";
        }

        private string CreatePNGPathName(RemoteSpaceAgriField field)
        {
            return Path.Combine(((Android.Content.Context)AgriBusNaviApplication.Instance).FilesDir.AbsolutePath, IMAGE_DIR + "/" + GetImageFileName(field));
        }

        /// <summary>
        /// Converts the north-west and south-east corners to UTM and takes the absolute differences
        /// as width and height in metres, so the result does not depend on which corner has the
        /// larger coordinate.
        /// </summary>
        private FieldImageSize GetFieldImageSize(RemoteSpaceAgriField field)
        {
            LatLonPoint nw = new LatLonPoint((double)field.BoundingBox.North, (double)field.BoundingBox.West, 0);
            LatLonPoint se = new LatLonPoint((double)field.BoundingBox.South, (double)field.BoundingBox.East, 0);

            var nwUTM = nw.ToUtmPoint();
            var seUTM = se.ToUtmPoint();

            double width = Math.Abs(nwUTM.X - seUTM.X);
            double height = Math.Abs(nwUTM.Y - seUTM.Y);

            return new FieldImageSize(width, height);
        }
        private UtmPoint GetGridPoint(RemoteSpaceAgriField field)
        {
            LatLonPoint nw = new LatLonPoint((double)field.BoundingBox.North, (double)field.BoundingBox.West, 0);
            LatLonPoint se = new LatLonPoint((double)field.BoundingBox.South, (double)field.BoundingBox.East, 0);

            UtmPoint nwUTM = nw.ToUtmPoint();
            UtmPoint seUTM = se.ToUtmPoint();

            // Midpoint of the two UTM corners, tagged with the north-west corner's zone. This
            // value is the dictionary key, and both the disk path and the download path obtain it
            // from this method.
            UtmPoint gridPoint = new UtmPoint(nwUTM.X + (seUTM.X - nwUTM.X) / 2, nwUTM.Y + (seUTM.Y - nwUTM.Y) / 2, 0, nwUTM.Zone);

            return gridPoint;
        }

        /// <summary>
        /// Downloads the field's image from LocalImageUrl, saves it under the field's file name,
        /// swaps its colour channels and caches it at the field's centre. A field without a URL
        /// gets no image, and errors are logged and swallowed.
        /// </summary>
        private async void GetNewFieldImageAsync(RemoteSpaceAgriField field)
        {
            if (field.LocalImageUrl == null)
            {
                return;
            }
            HttpClient httpClient = new HttpClient();

            LatLonPoint nw = new LatLonPoint((double)field.BoundingBox.North, (double)field.BoundingBox.West, 0);
            LatLonPoint se = new LatLonPoint((double)field.BoundingBox.South, (double)field.BoundingBox.East, 0);

            var nwUTM = nw.ToUtmPoint();
            var seUTM = se.ToUtmPoint();

            var gridPoint = GetGridPoint(field);
            var fieldImageSize = GetFieldImageSize(field);

            try
            {
                // The response is buffered so the same bytes can be written to disk and then
                // decoded.
                using (Stream stream = await httpClient.GetStreamAsync(field.LocalImageUrl))
                {
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        await stream.CopyToAsync(memStream);
                        memStream.Seek(0, SeekOrigin.Begin);

                        // 保存フォルダ作成
                        string dirName = Path.Combine(((Android.Content.Context)AgriBusNaviApplication.Instance).FilesDir.AbsolutePath, IMAGE_DIR);
                        if (!Directory.Exists(dirName))
                        {
                            Directory.CreateDirectory(dirName);
                        }

                        // PNGファイル保存
                        string pathName = CreatePNGPathName(field);
                        using (FileStream fs = new FileStream(pathName, FileMode.Create))
                        {
                            await memStream.CopyToAsync(fs);
                        }

                        // 画像オブジェクト作成
                        memStream.Seek(0, SeekOrigin.Begin);
                        // Decoded from the rewound buffer, then made mutable if needed, as
                        // ConvertBitmap requires.
                        var bitmap = Android.Graphics.BitmapFactory.DecodeStream(memStream);
                        if (!bitmap.IsMutable)
                        {
                            bitmap = bitmap.Copy(Bitmap.Config.Argb8888, true);
                        }

                        ConvertBitmap(bitmap);

                        FieldImage fieldImage = new FieldImage(gridPoint, bitmap, fieldImageSize.Width,
                            fieldImageSize.Height);


                        // キャッシュに追加
                        lock (fieldImagesLock)
                        {
                            FieldImages.Add(gridPoint, fieldImage);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("FieldImageManager", "Catch get field image: " + ex.ToString());
            }
        }

        /// <summary>
        /// Swaps the red and blue channels of every pixel in place, keeping alpha and green, by
        /// rebuilding each value as Argb(alpha, blue, green, red). For example, an opaque pure red
        /// pixel 0xFFFF0000 becomes 0xFF0000FF, pure blue. The bitmap must be mutable for
        /// SetPixels, which is why both callers copy immutable bitmaps first.
        /// </summary>
        private void ConvertBitmap(Bitmap bitmap)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;

            // One int per pixel, width times height entries, read and written row by row with a
            // stride equal to the width.
            int[] array = new int[width * height];
            bool isMutableOriginal = bitmap.IsMutable;
            Bitmap.Config configOriginal = bitmap.GetConfig();

            bitmap.GetPixels(array, 0, width, 0, 0, width, height);

            for (int i = 0; i < array.Length; i++)
            {
                int argb = array[i];
                // beware ARGB is not in the default order !
                Color color = Color.Argb(Color.GetAlphaComponent(argb), Color.GetBlueComponent(argb), Color.GetGreenComponent(argb), Color.GetRedComponent(argb));
                array[i] = color.ToArgb();
            }
            bitmap.SetPixels(array, 0, width, 0, 0, width, height);
        }


        #endregion
    }
}
