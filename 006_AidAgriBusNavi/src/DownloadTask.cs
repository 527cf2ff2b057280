/*
 * Downloads one image over HTTP on the AsyncTask background thread and crops it to a circle. When
 * a bitmap was decoded, the result is stored in Result on the UI thread and DownloadDone is
 * raised. Any failure gives a null bitmap: Result keeps its old value and the event does not fire.
 */
using Android.Graphics;
using Android.OS;
using Java.IO;
using Java.Net;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Aid.AgriBusNavi
{
    public class DownloadTask : AsyncTask<string, Java.Lang.Void, Bitmap>
    {
        public Bitmap Result;

        public event EventHandler<EventArgs> DownloadDone;

        protected override Bitmap RunInBackground(params string[] @params)
        {
            // Only the first URL passed to Execute is used.
            return DownloadImage(@params[0]);
        }

        protected override void OnProgressUpdate(params Java.Lang.Object[] values)
        {
            base.OnProgressUpdate(values);
        }

        /// <summary>
        /// AsyncTask calls this on the UI thread, so DownloadDone handlers may touch views
        /// directly.
        /// </summary>
        protected override void OnPostExecute([AllowNull] Bitmap result)
        {
            if (result != null)
            {
                Result = RoundImage(result);
                DownloadDone?.Invoke(this, new EventArgs());
            }
            base.OnPostExecute(result);
        }

        /// <summary>
        /// 画像を取得する
        /// </summary>
        /// <param name="address">URI</param>
        /// <returns>画像</returns>
        private Bitmap DownloadImage(string address)
        {
            Bitmap bitmap = null;
            HttpURLConnection urlConnection = null;

            try
            {
                // URL から画像を取得するための HTTP 接続
                urlConnection = (HttpURLConnection)(new URL(address).OpenConnection());
                // Read timeout 10 s, connect timeout 20 s. Redirects are not followed, so a 3xx
                // answer takes the default case and returns null.
                urlConnection.ReadTimeout = 10000;
                urlConnection.ConnectTimeout = 20000;
                urlConnection.RequestMethod = "GET";
                urlConnection.InstanceFollowRedirects = false;
                urlConnection.SetRequestProperty("Accept-Language", "jp");
                urlConnection.Connect();

                // 通信状態チェック
                switch (urlConnection.ResponseCode)
                {
                    case Java.Net.HttpStatus.Ok: // 200
                        // InputStreamを取得（画像データのストリーム）
                        try
                        {
                            System.IO.Stream stream = urlConnection.InputStream;
                            // 画像をセット
                            bitmap = BitmapFactory.DecodeStream(stream);
                            stream.Close();
                        }
                        catch(Java.IO.IOException e)
                        {
                            e.PrintStackTrace();
                        }

                        break;

                    default:
                        break;
                }
            }
            catch (Java.Lang.Exception ex)
            {
                ex.PrintStackTrace();
            }
            finally
            {
                if (urlConnection != null)
                {
                    // Runs on every path, including after exceptions, so the connection is always
                    // released.
                    urlConnection.Disconnect();
                }
            }
            return bitmap;
        }

        /// <summary>
        /// 円形で画像を切り取る
        /// </summary>
        ///<param name="image">BitMap画像</param>
        ///<returns>丸く切り取った画像</returns>
        private Bitmap RoundImage(Bitmap image)
        {
            int w = image.Width;
            int h = image.Height;

            Bitmap mask = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
            Canvas canvas1 = new Canvas(mask);
            // The circle is centred with radius w/2. For a 200×100 image the circle has radius 100
            // around (100,50), so the image's top and bottom edges clip it.
            canvas1.DrawCircle(w / 2, h / 2, w / 2, new Paint(PaintFlags.AntiAlias));

            Bitmap bitmap2 = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmap2);
            var paint = new Paint();
            canvas.DrawBitmap(mask, 0, 0, paint);
            // SrcIn keeps source pixels only where the destination is opaque. The image drawn next
            // therefore survives only inside the circle already drawn from the mask.
            paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.SrcIn));

            //画像をマスクして円の中に描画
            canvas.DrawBitmap(image, new Rect(0, 0, w, h), new Rect(0, 0, w, h), paint);

            return bitmap2;
        }
    }
}
