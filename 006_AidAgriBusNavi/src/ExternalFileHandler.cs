/*
 * Imports field shapes from a file URI the user picked. ImportFile works out whether the URI holds
 * KML, TSV or a shapefile, reads it through the content resolver with the matching handler, and
 * passes the resulting GeoInfoModule list to AgriBusNaviService.AddFieldsFrom. Progress is
 * reported through the Started, ErrorOccurred, Completed and Cancelled events, whose texts the
 * constructor loads from app resources. When a shapefile has attribute columns, the import stops
 * at a single-choice dialog shown on the activity's UI thread. The dialog's OK handler finishes
 * the import after ImportFile has returned and IsLoading has already been cleared.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using Android.Content;
using Android.Net;
using Android.Database;
using AndroidX.AppCompat.App;
using Aid.GeoInfo;
using Aid.Navigation;
using Aid.AgriBusNavi.Home;
using ArcShape = Aid.GeoInfo.ArcShape;
using Microsoft.AppCenter.Crashes;

namespace Aid.AgriBusNavi
{
	/// <summary>
	/// Started and most errors are raised synchronously inside ImportFile, so handlers must be
	/// attached before it is called; the shapefile dialog raises Completed or Cancelled later.
	/// </summary>
	public class ExternalFileHandler
	{
		// ファイル種別
		private enum FileType
		{
			/// <summary>
			/// Others is kept when neither the scheme nor the name gives a known type, and it leads
			/// to an unsupported-type error.
			/// </summary>
			Others,
			Kml,
			Tsv,
			Shp,
		}

		// AgriBusNaviService
		public AgriBusNaviService NaviService { get; private set; }

		// ImportFileActivity
		public ImportFileActivity ImportFileActivity { get; private set; }

		// 外部ストレージホスト識別子
		private const string ExternalStorageHostIdentifier = "com.android.externalstorage.documents";

		// 読込中フラグ
		public bool IsLoading { get; set; }

		// 開始イベント
		public event EventHandler<TextMessagingEventArgs> Started;

		// エラー発生イベント
		public event EventHandler<TextMessagingEventArgs> ErrorOccurred;

		// 完了イベント
		public event EventHandler<TextMessagingEventArgs> Completed;

		// キャンセルイベント
		public event EventHandler<TextMessagingEventArgs> Cancelled;

		// 排他
		private SemaphoreSlim ImportSemaphore = new SemaphoreSlim(1, 1);

		// 開始メッセージフォーマット文字列基底
		private string StartMessageFormatBase { get; set; } = "File import started : {0}";

		// “File type is not supported.”
		private string FileTypeNotSupportedErrorMessage { get; set; } = "Sorry, File type is not supported.";

		// "File type is not supported on Google Drive."
		private string FileTypeNotSupportedOnGoogleDriveErrorMessage { get; set; } = "Sorry, File type is not supported on Google Drive.";

		// “Some type of shape file (shp, prj, dbf) is missing.”
		private string ShapeFileMissingFileErrorMessage { get; set; } = "Some type of shape file (shp, prj, dbf) is missing.";

		// “Loading error.”
		private string LoadErrorMessage { get; set; } = "Loading error.";

		// “Import cancelled.”
		private string CancelledMessage { get; set; } = "Import cancelled.";

		// 完了メッセージフォーマット文字列基底
		private string CompleteMessageFormatBase { get; set; } = "{1} field shape(s) of {0} are imported.";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="naviService"></param>
		/// <param name="importFileActivity"></param>
		public ExternalFileHandler(AgriBusNaviService naviService, ImportFileActivity importFileActivity)
		{
			// Only the service is checked; importFileActivity is stored as given, and the
			// shapefile dialog uses it as its context and UI thread.
			if (null == naviService)
			{
				throw new ArgumentNullException();
			}

			NaviService = naviService;
			ImportFileActivity = importFileActivity;

			// Each English default is overwritten with the resource string, so the messages follow
			// the app's string resources.
			StartMessageFormatBase = NaviService.GetResourceString(Resource.String.mes_File_Import_Started_Format);
			FileTypeNotSupportedErrorMessage = NaviService.GetResourceString(Resource.String.mes_FileType_Not_Supported);
			FileTypeNotSupportedOnGoogleDriveErrorMessage = NaviService.GetResourceString(Resource.String.mes_FileType_Not_Supported_On_GDrive);
			ShapeFileMissingFileErrorMessage = NaviService.GetResourceString(Resource.String.mes_Shape_File_Missing);
			LoadErrorMessage = NaviService.GetResourceString(Resource.String.mes_Load_Error);
			CancelledMessage = NaviService.GetResourceString(Resource.String.mes_Import_Cancelled);
			CompleteMessageFormatBase = NaviService.GetResourceString(Resource.String.mes_Import_Complete_Format);
		}

		/// <summary>
		/// URIベースのファイル読込(インポート)
		/// </summary>
		/// <param name="context"></param>
		/// <param name="uri"></param>
		public void ImportFile(Context context, Android.Net.Uri uri)
		{
			// The outer catch handles failures in the body, so this flag is normally cleared at
			// the end even when the import fails.
			IsLoading = true;

			var fType = FileType.Others;
			// LastPathSegment serves as the file name only for file: URIs; content URIs take the
			// provider's display name instead.
			var lastPathSegment = uri.LastPathSegment;
			// This is set only when a content URI names a .shp file, and the default branch then
			// prefers it over the generic message.
			var errorMessageOnGDrive = string.Empty;

			try
			{
				// ファイル種別を判定
				var scheme = uri.Scheme;
				var fileName = string.Empty;

				// 実ファイル
				if ("file".Equals(scheme.ToLower()))
				{
					fileName = lastPathSegment;
					// The extension is compared case-insensitively, so "A.KML" counts as KML.
					switch (System.IO.Path.GetExtension(fileName).ToLower())
					{
						case ".kml":
							fType = FileType.Kml;
							break;

						case ".tsv":
							fType = FileType.Tsv;
							break;

						case ".shp":
							fType = FileType.Shp;
							break;
					}
				}

				// プロバイダ経由(タブレット経由とか)
				if ("content".Equals(scheme.ToLower()))
				{
					// 取り出した情報一式
					IDictionary<string, string> idic = new Dictionary<string, string>();
					// A null projection returns every column; a second row repeats column names,
					// so Add throws and the outer catch reports a load error.
					ICursor cursor = context.ContentResolver.Query(uri, null, null, null, null);
					while (cursor.MoveToNext())
					{
						for (int i = cursor.ColumnCount, j = 0; j < i; ++j)
						{
							string key = cursor.GetColumnName(j);
							string value = cursor.GetString(j);
							idic.Add(key, value);
						}
					}
					cursor.Close();

					// mime type から判定
					if (idic.ContainsKey("mime_type"))
					{
						// The MIME check runs first; a known extension in the display name then
						// overrides it, while a .shp name leaves a KML result from the MIME check
						// unchanged.
						if (KmlGeoInfoModuleFileHandler.IsSuitableForMime(idic["mime_type"]))
						{
							fType = FileType.Kml;
						}
					}

					// ファイル名から
					if (idic.ContainsKey("_display_name"))
					{
						fileName = idic["_display_name"];
						switch (System.IO.Path.GetExtension(fileName).ToLower())
						{
							case ".kml":
								fType = FileType.Kml;
								break;

							case ".tsv":
								fType = FileType.Tsv;
								break;

							case ".shp":
								// Unless the MIME check said KML, a .shp on a content URI keeps
								// Others and ends in the default branch with this message.
								errorMessageOnGDrive = $"{FileTypeNotSupportedOnGoogleDriveErrorMessage}"; // shp ファイルはローカルにないと使えず、コピーには [Kit Kat 以上] 専用のAPIが必要と判定
								break;
						}
					}
				}

				// AddFieldsFrom fills these; only the imported count appears in the completion
				// text.
				int numOfImportedModules = 0;
				int numOfDuplicatedModules = 0;
				int numOfErrorModules = 0;

				// ファイル読込開始
				List<GeoInfoModule> giMods = null;
				switch (fType)
				{
					case FileType.Kml:
						// fileName stays empty for a content URI whose provider gives no display
						// name.
						SendStart(fileName);
						try
						{
							using (Stream stream = context.ContentResolver.OpenInputStream(uri))
							{
								KmlGeoInfoModuleFileHandler handler = new KmlGeoInfoModuleFileHandler();
								giMods = handler.Import(stream);
							}
						}
						catch (Exception e)
						{
							// A reader failure is sent to App Center and leaves giMods null, which
							// becomes the load error below.
							Crashes.TrackError(e);
						}

						if (null != giMods)
						{

							NaviService.AddFieldsFrom(giMods, out numOfImportedModules, out numOfDuplicatedModules, out numOfErrorModules);
							if (null != Completed)
							{
								// {0} is the number of modules read and {1} the number added; with
								// the English default, 5 read and 3 added gives "3 field shape(s)
								// of 5 are imported."
								Completed(this, new TextMessagingEventArgs($"{string.Format(CompleteMessageFormatBase, giMods.Count, numOfImportedModules)}"));
							}
						}
						else
						{
							SendError(LoadErrorMessage);
						}
						break;

					// TSV follows the same read, add and report path as KML.
					case FileType.Tsv:
						SendStart(fileName);
						try
						{
							using (Stream stream = context.ContentResolver.OpenInputStream(uri))
							{
								TsvGeoInfoModuleFileHandler handler = new TsvGeoInfoModuleFileHandler();
								giMods = handler.Import(stream);
							}
						}
						catch (Exception e)
						{
							Crashes.TrackError(e);
						}

						if (null != giMods)
						{

							NaviService.AddFieldsFrom(giMods, out numOfImportedModules, out numOfDuplicatedModules, out numOfErrorModules);
							if (null != Completed)
							{
								Completed(this, new TextMessagingEventArgs($"{string.Format(CompleteMessageFormatBase, giMods.Count, numOfImportedModules)}"));
							}
						}
						else
						{
							SendError(LoadErrorMessage);
						}
						break;

					case FileType.Shp:
						SendStart(fileName);

						// Starting at LoadError means an exception before LoadFrom finishes is
						// still reported by the switch after the try.
						ArcShapeFileHandler.ImportResult result = ArcShapeFileHandler.ImportResult.LoadError;
						try
						{
							// The sibling URIs are built by text replacement, so every ".shp" (as
							// the file's extension is written) in the URI string is replaced, not
							// just the extension. An upper-case ".SHP" gets ".PRJ" and ".DBF".
							var shpExtension = System.IO.Path.GetExtension(fileName);
							var prjUri = Android.Net.Uri.Parse(uri.ToString().Replace(shpExtension, shpExtension == ".SHP" ? ".PRJ" : ".prj"));
							var dbfUri = Android.Net.Uri.Parse(uri.ToString().Replace(shpExtension, shpExtension == ".SHP" ? ".DBF" : ".dbf"));

							// shp読込
							ArcShape.ArcShape arcShape = null;
							// If a sibling .prj or .dbf cannot be opened, the exception is caught
							// below and result stays LoadError.
							using (Stream shpStream = context.ContentResolver.OpenInputStream(uri))
							using (Stream prjStream = context.ContentResolver.OpenInputStream(prjUri))
							using (Stream dbfStream = context.ContentResolver.OpenInputStream(dbfUri))
							{
								// LoadFrom sets result, and the switch after the try turns it into
								// a message.
								arcShape = ArcShapeFileHandler.LoadFrom(shpStream, prjStream, dbfStream, out result);
							}

							if (null != arcShape)
							{
								var fields = arcShape.Attribute.FieldDescriptor;
								// A shapefile with attribute columns needs the user to pick a
								// column, so the import continues in the dialog's button handlers.
								if (0 < fields.Length)
								{
									var dialogBuilder = new AlertDialog.Builder(ImportFileActivity, Resource.Style.Theme_Dialog_Alert);
									dialogBuilder.SetTitle(NaviService.GetResourceString(Resource.String.label_Something_Or_Nothing)); // フィールド名

									// フィールド選択ダイアログを表示

									// OK
									var selectedIndex = 0;
									// selectedIndex holds a field column index plus one (the paint
									// entry stands first), not a list position; the paint entry maps
									// to -1 and the initial value is 0.
									dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (s, e) =>
									{
										// OK imports only when a column entry is chosen; otherwise
										// the dialog closes without raising Completed.
										if (selectedIndex > 0) // ペイント項目の判定もあるので安全サイド (ペイント項目々以上で締める)
										{
											// One less gives the selected column index back, so a
											// pick of column 3 passes 3.
											giMods = ArcShapeFileHandler.ConvertToGeoInfoModuleListFrom(arcShape, selectedIndex - 1, -1); // フィールド、ペイント指定取り込み : ペイントフィールドが [0] 番目に挿入されているので、インデックスをひとつ減じる
											if (null != giMods)
											{
												NaviService.AddFieldsFrom(giMods, out numOfImportedModules, out numOfDuplicatedModules, out numOfErrorModules);
												if (null != Completed)
												{
													Completed(this, new TextMessagingEventArgs($"{string.Format(CompleteMessageFormatBase, giMods.Count, numOfImportedModules)}"));
												}
											}
										}
									});

									// NG
									dialogBuilder.SetNegativeButton(Android.Resource.String.Cancel, (s, e) =>
									{
										// Cancel raises Cancelled and imports nothing.
										if (null != Cancelled)
										{
											Cancelled(this, new TextMessagingEventArgs(CancelledMessage));
										}
									});

									// 項目リストを構築
									var items = new List<string>();
									// fieldIdList runs parallel to items: the dialog position k
									// maps to fieldIdList[k], and position 0 is the paint entry.
									var fieldIdList = new List<int>();
									items.Add(NaviService.GetResourceString(Resource.String.label_Paint));
									fieldIdList.Add(-1);
									Aid.GeoInfo.ArcShape.dBaseRecord r = null;
									// Values from the first record are shown next to the field
									// names so the user can recognise each column; with no records
									// only the names are listed.
									if (0 < arcShape.Attribute.Records.Count)
									{
										r = arcShape.Attribute.Records[0];
									}
									for (int i = 0; i < fields.Length; ++i)
									{
										var field = fields[i];
										// Only character fields are offered; fieldIdList keeps
										// each entry's real column index, shifted by the paint
										// entry, so a skipped column does not shift the mapping.
										if ((ArcShape.dBaseFieldType)'C' == field.Type) // C : string 型のデータのみが対象
										{
											var v = field.Name;
											if (null != r)
											{
												// Spaces and NUL characters are trimmed off, so a
												// column NAME whose first value is "North  " is
												// listed as NAME ("North").
												v += string.Format(" (\"{0}\")", ((string)r.Fields[i]).Trim(' ', '\0'));
											}

											items.Add(v);
											fieldIdList.Add(i + 1);
										}
									}
									var itemsArray = items.ToArray();
									// The initial 0 is used as the checked position, so the paint
									// entry first appears checked while selectedIndex still holds
									// 0, not -1.
									dialogBuilder.SetSingleChoiceItems(itemsArray, selectedIndex, (s, e) =>
									{
										// 選択されたフィールドを保持しておく
										selectedIndex = fieldIdList[e.Which];
									});

									// メインスレッドで表示
									ImportFileActivity.RunOnUiThread(() =>
									{
										// The dialog is created and shown through RunOnUiThread
										// because ImportFile may be running off the UI thread.
										dialogBuilder.Create().Show();
									});
								}
								else
								{
									giMods = ArcShapeFileHandler.ConvertToGeoInfoModuleListFrom(arcShape, -1, -1); // フィールド、ペイント指定なし取り込み
								}
							}
							else
							{
								SendError(LoadErrorMessage);
							}
						}
						catch (Exception e)
						{
							Crashes.TrackError(e);
						}

						// Only these two results send a message from here; any other result ends
						// the shapefile case quietly and leaves the rest to the dialog.
						switch (result)
						{
							case ArcShapeFileHandler.ImportResult.MissingFileError:
								SendError(ShapeFileMissingFileErrorMessage);
								break;

							case ArcShapeFileHandler.ImportResult.LoadError:
								SendError(LoadErrorMessage);
								break;
						}
						break;

					// Others, including a content-provided .shp, ends here with an error and no
					// Started event.
					default:
						// クラウドドライブの場合は専用のメッセージを追加する
						if (string.IsNullOrEmpty(errorMessageOnGDrive))
						{
							SendError(FileTypeNotSupportedErrorMessage);
						}
						else
						{
							SendError(errorMessageOnGDrive);
						}
						break;
				}
			}
			catch (Exception e)
			{
				// This catches failures outside the inner try blocks, such as a failed cursor
				// query or a repeated column name.
				SendError(LoadErrorMessage);
				Crashes.TrackError(e);
			}

			IsLoading = false;
		}

		/// <summary>
		/// 取り込み開始を通知
		/// </summary>
		/// <param name="fileName"></param>
		private void SendStart(string fileName)
		{
			// Each event is raised only when it has a subscriber, so a missing handler is skipped
			// rather than failing.
			if (null != Started)
			{
				Started(this, new TextMessagingEventArgs(string.Format(StartMessageFormatBase, fileName)));
			}
		}

		/// <summary>
		/// エラー発生を通知
		/// </summary>
		/// <param name="message"></param>
		private void SendError(string message)
		{
			if (null != ErrorOccurred)
			{
				ErrorOccurred(this, new TextMessagingEventArgs(message));
			}
		}
	}
}
