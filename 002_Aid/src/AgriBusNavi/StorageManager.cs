/*
 * Owns the app's on-device storage: it picks a root folder, creates the DB and log folders, builds
 * one handler per kind of geographic item and per kind of settings item, and opens one SQLite
 * connection that it hands to every handler's repository. Load, save, count and demo-removal calls
 * fan out to those handlers, mostly wrapped in a BlockHandlingStarted/BlockHandlingEnded pair.
 * SyncConnect runs the field, task-record and reference-line sync in that order on a background
 * task, guarded by a one-slot semaphore, and turns the outcome into at most one event chosen by
 * mode. Log lines go to a timestamped file through the ILogger implementation between StartLogging
 * and StopLogging. The constructor must run before OpenDB, since OpenDB uses the database path and
 * the handlers it sets up.
 */
using Aid.AgriBusConnect;
using Aid.Utility;
using Android.Content;
using Android.OS;
using Android.Util;
using Java.IO;
using Microsoft.AppCenter.Crashes;
using SQLite;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.IO;

namespace Aid.AgriBusNavi
{
	public class StorageManager:ILogger
	{
		/// <summary>
		/// Selects what LoadAll reads: PreLoadAsFreePlan and FullyReload take the same path and
		/// load fields, task records and reference lines, while ReLoadOnlyTaskRecord loads task
		/// records alone.
		/// </summary>
		public enum LoadType
		{
			PreLoadAsFreePlan,
			ReLoadOnlyTaskRecord,
			FullyReload,
		}
		/// <summary>
		/// Folder names are joined under the chosen storage root; task records are kept in the
		/// folder named by TrackDirName.
		/// </summary>
		public const string AppRootDirName  = "AgriBus";
		public const string CRLF = "\r\n";
		public const string DBDirName       = "DB";
        public const string LogDirName      = "Log";
		public const string FieldDirName    = "Field";		
		public const string TrackDirName    = "Track";
		public const string RefLineDirName  = "RefLine";
		public const string GridPointsDirName = "GridPoints";
		public const string DBFileName      = "navi.db";
		public const string TrackLogDelimiter = "-----";
		public const string SystemLogFileNameFormat = "{0}.log";
		public const string SystemLogFileNamedateTimeFormat = "yyyyMMddHHmmss";
		public const int DefaultMaxNumOfTrackPoints = 500000;
		/// <summary>
		/// Cancellation flag passed by reference into each handler's Sync, so a CancelSyncConnect
		/// call made while the background task runs is seen through that reference; SyncConnect
		/// clears it at the start of each run.
		/// </summary>
		public bool _SyncCancelled = false;
		/// <summary>
		/// Reset together with _SyncCancelled at the start of each run and passed by reference to
		/// the handlers; when it is true at the end and _SyncCancelled is false, the API cancel
		/// messages are used.
		/// </summary>
		public bool _SyncCancelledAPI = false;
		public int MaxNumOfTrackPoints { get; set; } = DefaultMaxNumOfTrackPoints;
		public void LoadAll(PlanEnum plan, bool autoUnload = false, int daysToUnloadFromLastModified = 3, LoadType loadType = LoadType.FullyReload)
		{
			// No try/finally surrounds the body, so an exception from a handler skips the ended
			// event and listeners see a block that started but never ended.
			RaiseBlockHandlingStartedEvent();

			// Only the task-record load gets this retention start, so older task records are
			// limited by plan while fields and reference lines are passed null instead.
			DateTime startTimeForTaskRecord = ConnectUtils.GetStartTimeForTaskRecordRetentionBy(plan);

            switch (loadType)
			{
				case LoadType.PreLoadAsFreePlan:
				case LoadType.FullyReload:
					FieldItemHandler.LoadAll(null, false, autoUnload, null, false);
					TaskRecordItemHandler.LoadAll(startTimeForTaskRecord, true, autoUnload, daysToUnloadFromLastModified, false);

					RefLineItemHandler.LoadAll(null, true, autoUnload, null, false);
					break;
				case LoadType.ReLoadOnlyTaskRecord:
                    // The task-record-only reload differs from the full load only in its last
                    // argument, which is true here and false in the full load.
                    TaskRecordItemHandler.LoadAll(startTimeForTaskRecord, true, autoUnload, daysToUnloadFromLastModified, true);
                    break;
				default:
					break;
			}

            // Runs for every loadType, including ReLoadOnlyTaskRecord: each loaded task record not
            // yet complete is marked complete and written back through the repository, one update
            // per changed item.
            foreach (TaskRecordItem taskRecordItem in TaskRecordItemHandler.List.ItemListArray)
			{
				if (taskRecordItem.Complete == false)
				{
					taskRecordItem.Complete = true;
					TaskRecordItemHandler.Repository.Update(taskRecordItem);
				}
			}

            RaiseBlockHandlingEndedEvent();
		}
		/// <summary>
		/// Delegates to the field, task-record and reference-line handlers; grid-point files are
		/// not included.
		/// </summary>
		public void RemoveUnregisterdFiles()
		{
			FieldItemHandler.RemoveUnregisterdFiles();
			TaskRecordItemHandler.RemoveUnregisterdFiles();
            RefLineItemHandler.RemoveUnregisterdFiles();
		}
		/// <summary>
		/// Loads the six settings handlers in a fixed order inside one block-handling pair.
		/// </summary>
		public void LoadAllSettings()
		{
			RaiseBlockHandlingStartedEvent();

			GnssSettingsItemHandler.LoadAll();
			GnssCorrectionSettingsItemHandler.LoadAll();
			ImuSettingsItemHandler.LoadAll();
			VehicleSettingsItemHandler.LoadAll();
			AutoSteerSettingsItemHandler.LoadAll();
			ImplementSettingsItemHandler.LoadAll();

			RaiseBlockHandlingEndedEvent();
        }
        /// <summary>
        /// Fills the three counts from each handler's SyncItemCount against the given session,
        /// limiting task records to the plan's retention start; unlike LoadAll it raises no
        /// block-handling events.
        /// </summary>
        public void CountAll(PlanEnum plan, out int fields, out int taskrecords, out int reflines, ConnectSession connectSession)
        {
            DateTime startTimeForTaskRecord = ConnectUtils.GetStartTimeForTaskRecordRetentionBy(plan);

            fields = FieldItemHandler.SyncItemCount(null, connectSession);
            taskrecords = TaskRecordItemHandler.SyncItemCount(startTimeForTaskRecord, connectSession);
            reflines = RefLineItemHandler.SyncItemCount(null, connectSession);
        }
        /// <summary>
        /// Saves fields, task records and reference lines; grid points are not saved here.
        /// SyncConnect calls this before and after syncing.
        /// </summary>
        public void SaveAll()
		{
			RaiseBlockHandlingStartedEvent();

			FieldItemHandler.SaveAll();
			TaskRecordItemHandler.SaveAll();
            RefLineItemHandler.SaveAll();

			RaiseBlockHandlingEndedEvent();
        }
		public void SaveAllSettings()
		{
			RaiseBlockHandlingStartedEvent();

            GnssSettingsItemHandler.SaveAll();
			GnssCorrectionSettingsItemHandler.SaveAll();
            ImuSettingsItemHandler.SaveAll();
            VehicleSettingsItemHandler.SaveAll();
            AutoSteerSettingsItemHandler.SaveAll();
            ImplementSettingsItemHandler.SaveAll();

			RaiseBlockHandlingEndedEvent();
        }
        /// <summary>
        /// Each of these four methods wraps one list's RemoveItemsAndModulesForDemo in a
        /// block-handling pair; they differ only in which handler's list they clear.
        /// </summary>
        public void RemoveFieldItemsAndModulesForDemo()
        {
            RaiseBlockHandlingStartedEvent();

            FieldItemHandler.List.RemoveItemsAndModulesForDemo();

            RaiseBlockHandlingEndedEvent();
        }
        public void RemoveTaskRecordItemsAndModulesForDemo()
        {
            RaiseBlockHandlingStartedEvent();

            TaskRecordItemHandler.List.RemoveItemsAndModulesForDemo();

            RaiseBlockHandlingEndedEvent();
        }
        public void RemoveRefLineItemsAndModulesForDemo()
        {
            RaiseBlockHandlingStartedEvent();

            RefLineItemHandler.List.RemoveItemsAndModulesForDemo();

            RaiseBlockHandlingEndedEvent();
        }
        public void RemoveGridPointsItemsAndModulesForDemo()
        {
            RaiseBlockHandlingStartedEvent();

            GridPointsItemHandler.List.RemoveItemsAndModulesForDemo();

            RaiseBlockHandlingEndedEvent();
        }
        
        /// <summary>
        /// These raise the block events with fresh EventArgs; the null-conditional call makes them
        /// do nothing when no listener is attached.
        /// </summary>
        public void RaiseBlockHandlingStartedEvent()
        {
            BlockHandlingStarted?.Invoke(this, new EventArgs());
        }
        public void RaiseBlockHandlingEndedEvent()
        {
            BlockHandlingEnded?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// Set to true only after the semaphore is taken and back to false on every exit path of
        /// SyncConnect; the semaphore, not this flag, is what turns away a second run.
        /// </summary>
        public bool SyncConnectRunning { get; private set; } = false;
        /// <summary>
        /// English defaults; the _Upload and _Download variants have no default and stay null until
        /// SetSyncMessageText fills all of them from resources, which the constructor does.
        /// </summary>
        public string SyncConnectAlreadyRunningErrorMessage { get; set; } = "Error : Sync already running.";
        public string SyncConnectStartedMessage { get; set; } = "Sync started.";
        public string SyncConnectErrorMessage { get; set; } = "Sync error occurred : No connect session.";
        public string SyncConnectInfoErrorMessage { get; set; } = "Sync error occurred : No connect info.";
        public string SyncConnectCancelledMessage { get; set; } = "Sync cancelled.";
        public string SyncConnectCancelledMessage_Upload { get; set; }
        public string SyncConnectCancelledMessage_Download { get; set; }
        public string SyncConnectCancelledMessageAPI { get; set; } = "Sync cancelled.";
        public string SyncConnectCancelledMessageAPI_Upload { get; set; }
        public string SyncConnectCancelledMessageAPI_Download { get; set; }
        public string SyncConnectErrorMessageFormatBase { get; set; } = "Sync error occurred : {0}";
        public string SyncConnectErrorMessageFormatBase_Upload { get; set; }
        public string SyncConnectErrorMessageFormatBase_Download { get; set; }
        public string SyncConnectCompletedSomeErrorsMessage { get; set; } = "Sync completed. But some errors.";
        public string SyncConnectCompletedSomeErrorsMessage_Upload { get; set; }
        public string SyncConnectCompletedSomeErrorsMessage_Download { get; set; }
        public string SyncConnectCompletedMessage { get; set; } = "Sync completed.";
        public string SyncConnectCompletedMessage_Upload { get; set; }
        public string SyncConnectCompletedMessage_Download { get; set; }

        /// <summary>
        /// Replaces every sync message with the localized string from the given context's Android
        /// resources. The three API cancel texts come from resources named SyncConnectCanselledApi,
        /// SyncConnectCanselledApi_Upload and SyncConnectCanselledApi_Download, so renames must
        /// keep both sides in step.
        /// </summary>
        public void SetSyncMessageText(Context context)
		{
			SyncConnectAlreadyRunningErrorMessage = context.Resources.GetString(Resource.String.SyncConnectAlreadyRunningErrorMessage);
			SyncConnectStartedMessage = context.Resources.GetString(Resource.String.SyncConnectStartedMessage);
			SyncConnectErrorMessage = context.Resources.GetString(Resource.String.SyncConnectErrorMessage);
			SyncConnectInfoErrorMessage = context.Resources.GetString(Resource.String.SyncConnectInfoErrorMessage);
			SyncConnectCancelledMessage = context.Resources.GetString(Resource.String.SyncConnectCancelledMessage);
			SyncConnectCancelledMessage_Upload = context.Resources.GetString(Resource.String.SyncConnectCancelledMessage_Upload);
			SyncConnectCancelledMessage_Download = context.Resources.GetString(Resource.String.SyncConnectCancelledMessage_Download);
			SyncConnectCancelledMessageAPI = context.Resources.GetString(Resource.String.SyncConnectCanselledApi);
            SyncConnectCancelledMessageAPI_Upload = context.Resources.GetString(Resource.String.SyncConnectCanselledApi_Upload);
            SyncConnectCancelledMessageAPI_Download = context.Resources.GetString(Resource.String.SyncConnectCanselledApi_Download);
            SyncConnectErrorMessageFormatBase = context.Resources.GetString(Resource.String.SyncConnectErrorMessageFormatBase);
			SyncConnectErrorMessageFormatBase_Upload = context.Resources.GetString(Resource.String.SyncConnectErrorMessageFormatBase_Upload);
			SyncConnectErrorMessageFormatBase_Download = context.Resources.GetString(Resource.String.SyncConnectErrorMessageFormatBase_Download);
			SyncConnectCompletedSomeErrorsMessage = context.Resources.GetString(Resource.String.SyncConnectCompletedSomeErrorsMessage);
			SyncConnectCompletedSomeErrorsMessage_Upload = context.Resources.GetString(Resource.String.SyncConnectCompletedSomeErrorsMessage_Upload);
			SyncConnectCompletedSomeErrorsMessage_Download = context.Resources.GetString(Resource.String.SyncConnectCompletedSomeErrorsMessage_Download);
			SyncConnectCompletedMessage = context.Resources.GetString(Resource.String.SyncConnectCompletedMessage);
			SyncConnectCompletedMessage_Upload = context.Resources.GetString(Resource.String.SyncConnectCompletedMessage_Upload);
			SyncConnectCompletedMessage_Download = context.Resources.GetString(Resource.String.SyncConnectCompletedMessage_Download);
        }

		/// <summary>
		/// SyncConnectの多重実行を防ぐセマフォ
		/// </summary>
		private SemaphoreSlim SyncConnectSemaphore { get; set; } = new SemaphoreSlim(1, 1);
		#region SyncConnectのイベント
        /// <summary>
        /// SyncConnectの開始のイベント
        /// </summary>
        public event EventHandler<MessagingEventArgs> SyncStarted;
		/// <summary>
		/// SyncConnectの中止のイベント
		/// </summary>
		public event EventHandler<MessagingEventArgs> SyncCancelled;
		/// <summary>
		/// SyncConnectの進捗のイベント
		/// </summary>
		public event EventHandler<ProgressEventArgs> SyncProgress;
		/// <summary>
		/// SyncConnectの完了のイベント
		/// </summary>
		public event EventHandler<MessagingEventArgs> SyncCompleted;
		/// <summary>
		/// SyncConnectの多重実行エラーのイベント
		/// </summary>
		public event EventHandler<MessagingEventArgs> SyncAlreadyRunningError;
		/// <summary>
		/// SyncConnectのエラーのイベント
		/// </summary>
		public event EventHandler<MessagingEventArgs> SyncError;
		/// <summary>
		/// SyncConnectのダウンロード可能な項目数のカウントの終了イベント
		/// </summary>
		public event EventHandler<FinishedDownloadableCountEventArgs> FinishedDownloadableItemCount;
        #endregion
        #region SyncConnectForSettingsのイベント
		public event EventHandler<MessagingEventArgs> SyncStartedForSettings;
		/// <summary>
		/// Completion and error are raised by SyncConnectForSettings from its background task.
		/// </summary>
		public event EventHandler<MessagingEventArgs> SyncCompletedForSettings;
		public event EventHandler<MessagingEventArgs> SyncErrorForSettings;
		#endregion
		/// <summary>
		/// Besides choosing the work, the mode picks the message variant: Sync uses the unsuffixed
		/// texts, Download and Upload the _Download and _Upload texts, and JustCountDownloadable
		/// gets no error, cancel or completion message at all, only FinishedDownloadableItemCount.
		/// </summary>
		public enum SyncMode
		{
			/// <summary>
			/// Default mode of SyncModeEnum; its events use the unsuffixed message texts.
			/// </summary>
			Sync,
			/// <summary>
			/// ダウンロードのみのモード
			/// </summary>
			Download,
			/// <summary>
			/// ダウンロード可能な対象数のカウントモード
			/// </summary>
			JustCountDownloadable,
			/// <summary>
			/// アップロードのみのモード
			/// </summary>
			Upload
        }
        /// <summary>
        /// Set from the mode of the latest SyncConnect call before the running check, so a call
        /// that is turned away still changes it.
        /// </summary>
        public SyncMode SyncModeEnum { get; set; } = SyncMode.Sync;

        /// <summary>
        /// Bit values let callers combine kinds, e.g. Field | RefLine is 1 + 4 = 5 and syncs fields
        /// and reference lines but not task records.
        /// </summary>
        [Flags]

		public enum DoSync
		{
			Field = 1,
			TaskRecord = 2,
			RefLine = 4
        }
		/// <summary>
		/// SyncConnectとしてクラウドに送信する処理、データをタブレットに受信する処理を行うメソッド
		/// </summary>
		public void SyncConnect(PlanEnum plan, ConnectSession connectSession, SyncMode syncMode, DoSync doSyncFlag)
		{
			
			// Body of the background run; it is built here but started only after the semaphore is
			// taken and the session yields user and token info.
			Action action = new Action(() =>
			{
				List<string> syncErrorMessages = new List<string>();

				// Both cancel flags start false so a cancel left over from an earlier run does not
				// end this one.
				_SyncCancelled = _SyncCancelledAPI = false;

				try
				{
					// Local items are saved before syncing and again after it, except in the
					// counting mode, which skips both saves.
					if (syncMode != SyncMode.JustCountDownloadable)
					{
						SaveAll();
					}
					// The handlers run in the order field, task record, reference line, sharing
					// the two cancel flags by reference and one error-message list; the progress
					// handlers in the constructor map their percentages into three bands in the
					// same order.
					if (doSyncFlag.HasFlag(DoSync.Field))
					{
						FieldItemHandler.Sync.Sync(connectSession, plan, ref _SyncCancelled, ref _SyncCancelledAPI, syncErrorMessages, syncMode);
					}
					if (doSyncFlag.HasFlag(DoSync.TaskRecord))
					{
						TaskRecordItemHandler.Sync.Sync(connectSession, plan, ref _SyncCancelled, ref _SyncCancelledAPI, syncErrorMessages, syncMode);
					}
					if (doSyncFlag.HasFlag(DoSync.RefLine))
					{
						RefLineItemHandler.Sync.Sync(connectSession, plan, ref _SyncCancelled, ref _SyncCancelledAPI, syncErrorMessages, syncMode);
					}
					if (syncMode != SyncMode.JustCountDownloadable)
					{
						SaveAll();
					}
				}
				catch (Exception ex)
				{
					// An exception skips the remaining handlers and the second save; the error
					// event uses the mode's format with the exception message, the counting mode
					// raises none, and the exception is also sent to App Center and logged.
					switch (syncMode)
					{
						case SyncMode.Sync:
                            SyncError?.Invoke(this, new MessagingEventArgs(string.Format(SyncConnectErrorMessageFormatBase, ex.Message)));
							break;
                        case SyncMode.Download:
                            SyncError?.Invoke(this, new MessagingEventArgs(string.Format(SyncConnectErrorMessageFormatBase_Download, ex.Message)));
                            break;
                        case SyncMode.Upload:
                            SyncError?.Invoke(this, new MessagingEventArgs(string.Format(SyncConnectErrorMessageFormatBase_Upload, ex.Message)));
                            break;
                        default:
                            break;
                    }
                    Crashes.TrackError(ex);
                    Log.Info(SyncConnectErrorMessageFormatBase, ex.Message);
                }
				finally
				{
                    // Released before any outcome event, so a listener may start a new sync from
                    // inside that event. The finally block also runs after the catch, so a run
                    // that threw can still end in one of the events below.
                    SyncConnectSemaphore.Release();
                    SyncConnectRunning = false;

                    // At most one outcome event follows, chosen in this priority: user cancel, API
                    // cancel, completion with collected errors, download count, plain completion;
                    // in the counting mode the cancel and error branches raise nothing.
                    if (_SyncCancelled)
					{
                        switch (syncMode)
                        {
							case SyncMode.Sync:
								SyncCancelled?.Invoke(this, new MessagingEventArgs(SyncConnectCancelledMessage));
								break;
							case SyncMode.Download:
                                SyncCancelled?.Invoke(this, new MessagingEventArgs(SyncConnectCancelledMessage_Download));
                                break;
							case SyncMode.Upload:
                                SyncCancelled?.Invoke(this, new MessagingEventArgs(SyncConnectCancelledMessage_Upload));
                                break;
                            default:
                                break;
                        }
					}
					else if (_SyncCancelledAPI)
					{
                        switch (syncMode)
                        {
                            case SyncMode.Sync:
                                SyncCancelled?.Invoke(this, new MessagingEventArgs(SyncConnectCancelledMessageAPI));
                                break;
                            case SyncMode.Download:
                                SyncCancelled?.Invoke(this, new MessagingEventArgs(SyncConnectCancelledMessageAPI_Download));
                                break;
                            case SyncMode.Upload:
                                SyncCancelled?.Invoke(this, new MessagingEventArgs(SyncConnectCancelledMessageAPI_Upload));
                                break;
                            default:
                                break;
                        }
                    }
					else if (syncErrorMessages.Count > 0)
					{
                        switch (syncMode)
                        {
                            case SyncMode.Sync:
                                SyncCompleted?.Invoke(this, new MessagingEventArgs(SyncConnectCompletedSomeErrorsMessage));
                                break;
                            case SyncMode.Download:
                                SyncCompleted?.Invoke(this, new MessagingEventArgs(SyncConnectCompletedSomeErrorsMessage_Download));
                                break;
                            case SyncMode.Upload:
                                SyncCompleted?.Invoke(this, new MessagingEventArgs(SyncConnectCompletedSomeErrorsMessage_Upload));
                                break;
                            default:
                                break;
                        }
                        // Only the error count and the first collected message are logged; the
                        // list is non-empty in this branch.
                        Log.Info(SyncConnectCompletedSomeErrorsMessage, "Count:" + syncErrorMessages.Count +
																	" Error[0]:" + syncErrorMessages[0]);
					}
					else if(syncMode==SyncMode.JustCountDownloadable)
					{
						// Kinds not requested are reset to 0 so the event does not report whatever
						// count a handler kept from an earlier run; e.g. DoSync.Field alone
						// reports the field count with 0 task records and 0 reference lines.
						if (!doSyncFlag.HasFlag(DoSync.Field))
						{
							FieldItemHandler.Sync.NumberOfDownloadableItem = 0;
                        }
						if (!doSyncFlag.HasFlag(DoSync.TaskRecord))
						{
							TaskRecordItemHandler.Sync.NumberOfDownloadableItem = 0;
                        }
						if (!doSyncFlag.HasFlag(DoSync.RefLine))
						{
                            RefLineItemHandler.Sync.NumberOfDownloadableItem = 0;
                        }
						int fieldCount = FieldItemHandler.Sync.NumberOfDownloadableItem;
                        int taskrecordCount = TaskRecordItemHandler.Sync.NumberOfDownloadableItem;
                        int reflineCount = RefLineItemHandler.Sync.NumberOfDownloadableItem;
                        FinishedDownloadableItemCount?.Invoke(this, new FinishedDownloadableCountEventArgs(fieldCount, taskrecordCount, reflineCount));
                    }
					else
					{
                        switch (syncMode)
                        {
                            case SyncMode.Sync:
                                SyncCompleted?.Invoke(this, new MessagingEventArgs(SyncConnectCompletedMessage));
                                break;
                            case SyncMode.Download:
                                SyncCompleted?.Invoke(this, new MessagingEventArgs(SyncConnectCompletedMessage_Download));
                                break;
                            case SyncMode.Upload:
                                SyncCompleted?.Invoke(this, new MessagingEventArgs(SyncConnectCompletedMessage_Upload));
                                break;
                            default:
                                break;
                        }
                    }
				}
			});

			SyncModeEnum = syncMode;

            // Wait(0) does not block: if another run holds the single slot, the caller gets
            // SyncAlreadyRunningError at once and nothing else happens.
            if (!SyncConnectSemaphore.Wait(0))
			{
				SyncAlreadyRunningError?.Invoke(this, new MessagingEventArgs(SyncConnectAlreadyRunningErrorMessage));
				return;
			}
			SyncConnectRunning = true;

			// Raised before the session is checked, so listeners can see SyncStarted followed
			// directly by SyncError.
			SyncStarted?.Invoke(this, new MessagingEventArgs(SyncConnectStartedMessage));
			if (connectSession != null)
			{
				UserAndTokenInfo userAndTokenInfo = connectSession.GetUserAndTokenInfo();

				if (userAndTokenInfo != null)
				{
					// The task is not awaited; SyncConnect returns at once and the outcome arrives
					// later through events raised on a thread-pool thread.
					Task task = Task.Run(action);
				}
				else
				{
                    // Without user and token info the slot is released at once and
                    // SyncConnectInfoErrorMessage is raised for every mode except the counting
                    // one.
                    SyncConnectSemaphore.Release();
                    SyncConnectRunning = false;

					switch (syncMode)
					{
                        case SyncMode.Sync:
							SyncError?.Invoke(this, new MessagingEventArgs(SyncConnectInfoErrorMessage));
							break;
                        case SyncMode.Download:
                            SyncError?.Invoke(this, new MessagingEventArgs(SyncConnectInfoErrorMessage));
                            break;
                        case SyncMode.Upload:
                            SyncError?.Invoke(this, new MessagingEventArgs(SyncConnectInfoErrorMessage));
                            break;
                        default:
							break;
                    }
                }
			}
			else
			{
                // A null session also releases the slot and reports SyncConnectErrorMessage, again
                // with no event in the counting mode.
                SyncConnectSemaphore.Release();
                SyncConnectRunning = false;

                switch (syncMode)
                {
                    case SyncMode.Sync:
                        SyncError?.Invoke(this, new MessagingEventArgs(SyncConnectErrorMessage));
                        break;
                    case SyncMode.Download:
                        SyncError?.Invoke(this, new MessagingEventArgs(SyncConnectErrorMessage));
                        break;
                    case SyncMode.Upload:
                        SyncError?.Invoke(this, new MessagingEventArgs(SyncConnectErrorMessage));
                        break;
                    default:
                        break;
                }
            }
		}
		/// <summary>
		/// 設定をクラウドと同期するメソッド
		/// </summary>
		public void SyncConnectForSettings(SyncTarget target, PlanEnum plan, ConnectSession connectSession, int versionCode, string currentKey)
		{
			// Unlike SyncConnect, this uses no semaphore and raises nothing when the session or
			// its user and token info is missing; the call simply returns.
			if (connectSession != null)
			{
				UserAndTokenInfo userAndTokenInfo = connectSession.GetUserAndTokenInfo();
				if (userAndTokenInfo != null)
				{
					// On the background task: save all settings, sync only the chosen target, copy
					// wheelbases, run version-change handling for every settings handler, then
					// save again so those later changes are stored.
					Task task = Task.Run(() =>
					{
						try
						{
							SaveAllSettings();

							// Passed by reference to the target's sync along with currentKey.
							bool currentKeyChanged = false;
                            switch (target)
							{
								case SyncTarget.GnssSettings:
									GnssSettingsItemHandler.Sync.Sync(connectSession, plan, ref currentKeyChanged, currentKey);
									break;
								case SyncTarget.GnssCorrectionSettings:
									GnssCorrectionSettingsItemHandler.Sync.Sync(connectSession, plan, ref currentKeyChanged, currentKey);
									break;
								case SyncTarget.ImuSettings:
									ImuSettingsItemHandler.Sync.Sync(connectSession, plan, ref currentKeyChanged, currentKey);
									break;
								case SyncTarget.VehicleSettings:
									VehicleSettingsItemHandler.Sync.Sync(connectSession, plan, ref currentKeyChanged, currentKey);
									break;
								case SyncTarget.AutoSteerSettings:
									AutoSteerSettingsItemHandler.Sync.Sync(connectSession, plan, ref currentKeyChanged, currentKey);
									break;
								case SyncTarget.ImplementSettings:
									ImplementSettingsItemHandler.Sync.Sync(connectSession, plan, ref currentKeyChanged, currentKey);
									break;
								default:
									break;
							}

							CopyWheelBaseFromVehicleSettingsItemToAutoSteerSettingsItem();

							OnVersionChanged(versionCode);

							SaveAllSettings();

							// The completion event is raised only when no exception occurred; the
							// catch raises the error event instead.
							SyncCompletedForSettings?.Invoke(this, new MessagingEventArgs(SyncConnectCompletedMessage));
						}
						catch (Exception ex)
						{
							// Any exception skips the remaining steps, including the second save,
							// and raises SyncErrorForSettings with the unsuffixed error format;
							// the completion event is then not raised.
							Crashes.TrackError(ex);
							Log.Info("", ex.Message);
							SyncErrorForSettings?.Invoke(this, new MessagingEventArgs(string.Format(SyncConnectErrorMessageFormatBase, ex.Message)));
						}
                    });
				}
			}
		}
		/// <summary>
		/// SyncConnectとしてクラウドに送信する処理、データをタブレットに受信する処理を行うメソッドをキャンセルするメソッド
		/// </summary>
		public void CancelSyncConnect()
		{
			// Only sets the user cancel flag; running handlers see it through their reference, and
			// when the run ends SyncCancelled is raised with the mode's cancel message ahead of
			// any errors. A cancel made while no run is active is cleared when the next run
			// starts.
			_SyncCancelled = true;
		}

		#region データの読み込み状態
		public float TaskRecordLoadingPercentage { get; private set; } = 0;
		public float FieldLoadingPercentage { get; private set; } = 0;
		public float RefLineLoadingPercentage { get; private set; } = 0;
		public float GridPointsLoadingPercentage { get; private set; } = 0;
		public bool CancelLoading { get; set; } = false;
		#endregion

		#region データベースの内容
        /// <summary>
        /// データベースのオブジェクト
        /// </summary>
        public SQLiteConnection DB { get; private set; }

		#endregion
		#region ログファイルへの書き込み内容
		/// <summary>
		/// Java stream for the log file, null while logging is stopped; StartLogging, FlushLog and
		/// RecordLog use it under LogOutputSyncObject.
		/// </summary>
		private FileOutputStream LogOutputStreamWriter { get; set; }
		private object LogOutputSyncObject { get; set; } = new object();
		#endregion
		#region ストレージのディレクトリーパス
		/// <summary>
		/// ストレージに保存するときに、パブリック記憶領域のストレージを優先するかのフラグ
		/// </summary>
		private bool StorageSaveToPublic { get; set; } = false;
		/// <summary>
		/// プライベート記憶領域のルートディレクトリーへのパス
		/// </summary>
		private string StoragePrivateRootDirPath { get; set; }
		/// <summary>
		/// パブリック記憶領域のルートディレクトリーへのパス
		/// </summary>
		public string StoragePublicRootDirPath { get; set; }
		/// <summary>
		/// パブリック記憶領域とプライベート記憶領域のどちらかが使用できるかによって、使用するルートディレクトリーへのパス
		/// </summary>
		private string StorageRootDirPath { get; set; }
		/// <summary>
		/// データベースファイルを保存するディレクトリーのパス
		/// </summary>
		private string StorageDBDirPath { get; set; }
		/// <summary>
		/// システムログのパス
		/// </summary>
		private string StorageLogDirPath { get; set; }
		/// <summary>
		/// 圃場を保存するディレクトリーへのパス
		/// </summary>
		public static string StorageFieldDirPath { get; private set; }
		/// <summary>
		/// 作業記録を保存するディレクトリーへのパス
		/// </summary>
		public static string StorageTaskRecordDirPath { get; private set; }
		/// <summary>
		/// 参照線を保存するディレクトリーへのパス
		/// </summary>
		public static string StorageRefLineDirPath { get; private set; }
		/// <summary>
		/// 参照点更新を保存するディレクトリーへのパス
		/// </summary>
		public static string StorageGridPointsDirPath { get; private set; }
		/// <summary>
		/// データベースファイルへのパス
		/// </summary>
		private string DBFilePath { get; set; }
		/// <summary>
		/// ログファイルへのパス
		/// </summary>
		private string LogFilePath { get; set; }
        #endregion
        #region アイテムの取り扱いハンドラー
		/// <summary>
		/// 圃場アイテムの取り扱いハンドラ
		/// </summary>
		public GeoInfoItemHandler<FieldItem> FieldItemHandler { get; private set; }
		/// <summary>
		/// 作業記録アイテムの取り扱いハンドラ
		/// </summary>
		public GeoInfoItemHandler<TaskRecordItem> TaskRecordItemHandler { get; private set; }
		/// <summary>
		/// 参照線アイテムの取り扱いハンドラ
		/// </summary>
		public GeoInfoItemHandler<RefLineItem> RefLineItemHandler { get; private set; }
		/// <summary>
		/// 参照点更新アイテムの取り扱いハンドラ
		/// </summary>
		public GeoInfoItemHandler<GridPointsItem> GridPointsItemHandler { get; private set; }
		/// <summary>
		/// GNSS設定アイテムの取り扱いハンドラ
		/// </summary>
		public SettingsItemHandler<GnssSettingsItem> GnssSettingsItemHandler { get; private set; }
		/// <summary>
		/// GNSS補正設定アイテムの取り扱いハンドラ
		/// </summary>
		public SettingsItemHandler<GnssCorrectionSettingsItem> GnssCorrectionSettingsItemHandler { get; private set; }
		/// <summary>
		/// IMU設定アイテムの取り扱いハンドラ
		/// </summary>
		public SettingsItemHandler<ImuSettingsItem> ImuSettingsItemHandler { get; private set; }
		/// <summary>
		/// 車両設定アイテムの取り扱いハンドラ
		/// </summary>
		public SettingsItemHandler<VehicleSettingsItem> VehicleSettingsItemHandler { get; private set; }
		/// <summary>
		/// 自動操舵設定アイテムの取り扱いハンドラ
		/// </summary>
		public SettingsItemHandler<AutoSteerSettingsItem> AutoSteerSettingsItemHandler { get; private set; }
		/// <summary>
		/// 農具設定アイテムの取り扱いハンドラ
		/// </summary>
		public SettingsItemHandler<ImplementSettingsItem> ImplementSettingsItemHandler { get; private set; }
		#endregion

		#region SyncConnectForSettingsの同期処理
		public enum SyncTarget
		{
			GnssSettings,
			GnssCorrectionSettings,
			ImuSettings,
			VehicleSettings,
			AutoSteerSettings,
			ImplementSettings
		}
		#endregion

        #region 処理のブロックの始めと終わりを示すイベント
        public event EventHandler<EventArgs> BlockHandlingStarted;
        public event EventHandler<EventArgs> BlockHandlingEnded;
        #endregion


		/// <summary>
		/// The public root is computed only when external storage reports mounted; the root
		/// actually used is the public one only if StorageSaveToPublic is also true, so with its
		/// initial false value the private path passed in is used.
		/// </summary>
		public StorageManager(Context context, string storagePrivateRootDirPath)
		{
			StoragePrivateRootDirPath = storagePrivateRootDirPath;
			string external = Android.OS.Environment.ExternalStorageState;
			if (external == "mounted")
			{
				string extenalNaviRootPath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
				StoragePublicRootDirPath = System.IO.Path.Combine(extenalNaviRootPath, AppRootDirName);
            }
			if (StorageSaveToPublic && external == "mounted")
			{
				StorageRootDirPath = StoragePublicRootDirPath;
				
			}
			else
			{
				StorageRootDirPath = StoragePrivateRootDirPath;
			}

			// Must follow the root choice, since it builds the DB and log folder paths from
			// StorageRootDirPath.
			PrepareStorageDirAndDB();

			// These paths are static, so each new instance overwrites them and readers see the
			// root of the most recently constructed manager.
			StorageFieldDirPath = System.IO.Path.Combine(StorageRootDirPath, FieldDirName);
			StorageTaskRecordDirPath = System.IO.Path.Combine(StorageRootDirPath, TrackDirName);
			StorageRefLineDirPath = System.IO.Path.Combine(StorageRootDirPath, RefLineDirName);
			StorageGridPointsDirPath = System.IO.Path.Combine(StorageRootDirPath, GridPointsDirName);
			TaskRecordItemHandler = new GeoInfoItemHandler<TaskRecordItem>(StorageTaskRecordDirPath, new TaskRecordItemSync());
			FieldItemHandler = new GeoInfoItemHandler<FieldItem>(StorageFieldDirPath, new FieldItemSync());

			RefLineItemHandler = new GeoInfoItemHandler<RefLineItem>(StorageRefLineDirPath, new RefLineItemSync());
            // Grid points get no sync object, which is why no progress handler is attached to them
            // below and SyncConnect never syncs them.
            GridPointsItemHandler = new GeoInfoItemHandler<GridPointsItem>(StorageGridPointsDirPath, null);

			GnssSettingsItemHandler = new SettingsItemHandler<GnssSettingsItem>(new SettingsItemSync<GnssSettingsItem>());
			GnssCorrectionSettingsItemHandler = new SettingsItemHandler<GnssCorrectionSettingsItem>(new SettingsItemSync<GnssCorrectionSettingsItem>());
			ImuSettingsItemHandler = new SettingsItemHandler<ImuSettingsItem>(new SettingsItemSync<ImuSettingsItem>());
			VehicleSettingsItemHandler = new SettingsItemHandler<VehicleSettingsItem>(new SettingsItemSync<VehicleSettingsItem>());
			AutoSteerSettingsItemHandler = new SettingsItemHandler<AutoSteerSettingsItem>(new SettingsItemSync<AutoSteerSettingsItem>());
			ImplementSettingsItemHandler = new SettingsItemHandler<ImplementSettingsItem>(new SettingsItemSync<ImplementSettingsItem>());

			// Task-record progress is mapped into the middle band: a report of 60 becomes 33 + 60
			// / 3 = 53.
			TaskRecordItemHandler.Sync.SyncProgress += (object sender, ProgressEventArgs e) =>
			{
				if (SyncProgress != null)
				{
					ProgressEventArgs progressEventArgs = new ProgressEventArgs(33 + e.ProgressPercentage / 3);
					SyncProgress.Invoke(this, progressEventArgs);
				}
			};
            // Field progress fills the first band: a report of 60 becomes 60 / 3 = 20.
            FieldItemHandler.Sync.SyncProgress += (object sender, ProgressEventArgs e) =>
            {
				if (SyncProgress != null)
				{
                    ProgressEventArgs progressEventArgs = new ProgressEventArgs(e.ProgressPercentage / 3);
					SyncProgress.Invoke(this, progressEventArgs);
                }

            };
            // Reference-line progress fills the last band: a report of 60 becomes 67 + 20 = 87.
            RefLineItemHandler.Sync.SyncProgress += (object sender, ProgressEventArgs e) =>
            {
				if (SyncProgress != null)
				{
                    ProgressEventArgs progressEventArgs = new ProgressEventArgs(67 + e.ProgressPercentage / 3);
                    SyncProgress.Invoke(this, progressEventArgs);
                }
            };

            // Runs last and overwrites the English defaults, including the _Upload and _Download
            // texts that were null until now.
            SetSyncMessageText(context);
        }

		/// <summary>
		/// Builds the DB and log folder paths under the chosen root and a log file name from the
		/// current local time, then creates the folders.
		/// </summary>
		private void PrepareStorageDirAndDB()
		{
			StorageDBDirPath = Path.Combine(StorageRootDirPath, DBDirName);
			StorageLogDirPath = Path.Combine(StorageRootDirPath, LogDirName);


			DateTime DateTimeForFileName = DateTime.Now;
			// The name is the year as four digits, then month, day, hour, minute and second as two
			// digits each and milliseconds as three, with no separators, followed by .log; two
			// managers get the same name only if created in the same millisecond.
			string strDateTimeForFileName = string.Format("{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}{6:000}",
											DateTimeForFileName.Year, DateTimeForFileName.Month, DateTimeForFileName.Day,
											DateTimeForFileName.Hour, DateTimeForFileName.Minute, DateTimeForFileName.Second, DateTimeForFileName.Millisecond);

			LogFilePath = System.IO.Path.Combine(StorageLogDirPath, string.Format(SystemLogFileNameFormat, strDateTimeForFileName));

			// Existing directories are left as they are; any failure is only reported to App
			// Center, and because DBFilePath is set after the DB folder step, a failure before
			// that step leaves DBFilePath null.
			try
			{
				//ディレクトリーの作成
				DirectoryInfo directoryInfo = new DirectoryInfo(StorageRootDirPath);
				if (!directoryInfo.Exists)
				{
					directoryInfo.Create();
				}
				directoryInfo = new DirectoryInfo(StorageDBDirPath);
				if (!directoryInfo.Exists)
				{
					directoryInfo.Create();
				}
				DBFilePath = Path.Combine(StorageDBDirPath, DBFileName);

				directoryInfo = new DirectoryInfo(StorageLogDirPath);
				if (!directoryInfo.Exists)
				{
					directoryInfo.Create();
				}
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
			}

			// The public root is created only when StorageSaveToPublic is set, separately from the
			// chosen root above.
			if (StorageSaveToPublic)
			{
				try
				{
					//ディレクトリーの作成
					DirectoryInfo directoryInfo = new DirectoryInfo(StoragePublicRootDirPath);
					if (!directoryInfo.Exists)
					{
						directoryInfo.Create();
					}
				}
				catch (Exception ex)
				{
					Crashes.TrackError(ex);
				}
			}
		}
		
		/// <summary>
		/// データベースをオープンするメソッド
		/// </summary>
		public void OpenDB()
		{
			// Repeated calls keep the existing connection.
			if (DB != null)
				return;

			try
			{
				// The second argument is sqlite-net's storeDateTimeAsTicks, so DateTime columns
				// are stored as ticks.
				DB = new SQLiteConnection(DBFilePath, true);

				// All ten repositories are given the same connection.
				FieldItemHandler.Repository.UpdateDB(DB);
				TaskRecordItemHandler.Repository.UpdateDB(DB);
				RefLineItemHandler.Repository.UpdateDB(DB);
				GridPointsItemHandler.Repository.UpdateDB(DB);

				GnssSettingsItemHandler.Repository.UpdateDB(DB);
				GnssCorrectionSettingsItemHandler.Repository.UpdateDB(DB);
				ImuSettingsItemHandler.Repository.UpdateDB(DB);
				VehicleSettingsItemHandler.Repository.UpdateDB(DB);
				AutoSteerSettingsItemHandler.Repository.UpdateDB(DB);
				ImplementSettingsItemHandler.Repository.UpdateDB(DB);

			}
			catch (Exception ex)
			{
				// If the connection constructor throws, DB stays null and a later OpenDB tries
				// again; a failure while handing it to a repository leaves DB set, so later calls
				// return early.
				Crashes.TrackError(ex);
			}
		}
		/// <summary>
		/// データベースをクローズするメソッド
		/// </summary>
		public void CloseDB()
		{
			if (DB == null)
				return;

			// The property is cleared before the repositories so a later OpenDB opens a fresh
			// connection.
			DB.Close();
			DB = null;

			FieldItemHandler.Repository.ClearDB();
			TaskRecordItemHandler.Repository.ClearDB();
			RefLineItemHandler.Repository.ClearDB();
			GridPointsItemHandler.Repository.ClearDB();

			GnssSettingsItemHandler.Repository.ClearDB();
			GnssCorrectionSettingsItemHandler.Repository.ClearDB();
			ImuSettingsItemHandler.Repository.ClearDB();
			VehicleSettingsItemHandler.Repository.ClearDB();
			AutoSteerSettingsItemHandler.Repository.ClearDB();
			ImplementSettingsItemHandler.Repository.ClearDB();
		}
		/// <summary>
		/// テーブルと保存されているファイルを削除するメソッド
		/// </summary>
		public void DestroyTablesAndFiles()
		{
			// Table names are formed by replacing $TABLE, mostly with the item type name plus s;
			// the task-record and implement-settings tables are named literally. DB must be open,
			// since Execute is called on it directly.
			string strSqlBase = "DELETE FROM $TABLE";
			DB.Execute(strSqlBase.Replace("$TABLE", nameof(FieldItem) + "s"));
			DB.Execute(strSqlBase.Replace("$TABLE", "TaskRecords"));
			DB.Execute(strSqlBase.Replace("$TABLE", nameof(RefLineItem) + "s"));
			DB.Execute(strSqlBase.Replace("$TABLE", nameof(GridPointsItem) + "s"));

			DB.Execute(strSqlBase.Replace("$TABLE", nameof(GnssSettingsItem) + "s"));
			DB.Execute(strSqlBase.Replace("$TABLE", nameof(GnssCorrectionSettingsItem) + "s"));
			DB.Execute(strSqlBase.Replace("$TABLE", nameof(ImuSettingsItem) + "s"));
			DB.Execute(strSqlBase.Replace("$TABLE", nameof(VehicleSettingsItem) + "s"));
			DB.Execute(strSqlBase.Replace("$TABLE", nameof(AutoSteerSettingsItem) + "s"));
			DB.Execute(strSqlBase.Replace("$TABLE", "ImplmentSettingsItems"));

			//圃場データー
			string[] files = System.IO.Directory.GetFiles(StorageFieldDirPath);
			foreach (string file in files)
			{
				System.IO.File.Delete(file);
			}
			//軌跡データー
			files = System.IO.Directory.GetFiles(StorageTaskRecordDirPath);
			foreach (string file in files)
			{
				System.IO.File.Delete(file);
			}
		}
		/// <summary>
		/// バージョンコードの変化に応じて、設定を初期化するメソッド
		/// </summary>
		/// <param name="currentVersionCode"></param>
		public void OnVersionChanged(int currentVersionCode)
		{
			// Each settings handler applies its own version-change handling for the given version
			// code.
			GnssSettingsItemHandler.OnVersionChanged(currentVersionCode);
			GnssCorrectionSettingsItemHandler.OnVersionChanged(currentVersionCode);
			ImuSettingsItemHandler.OnVersionChanged(currentVersionCode);
			VehicleSettingsItemHandler.OnVersionChanged(currentVersionCode);
			AutoSteerSettingsItemHandler.OnVersionChanged(currentVersionCode);
			ImplementSettingsItemHandler.OnVersionChanged(currentVersionCode);
		}
		/// <summary>
		/// 車両設定のホイールベースを自動操舵設定にコピーするメソッド
		/// </summary>
		public void CopyWheelBaseFromVehicleSettingsItemToAutoSteerSettingsItem()
		{

			// Walks the auto-steer items in list order and stops at the first whose VersionCode
			// exceeds 223, leaving that item and all later ones unchanged; earlier items with a
			// matching vehicle key take the vehicle's wheelbase.
			foreach (AutoSteerSettingsItem autoSteerSettingsItem in AutoSteerSettingsItemHandler.List.ItemListArray)
			{
				if (autoSteerSettingsItem.VersionCode > 223)
				{
					return;
				}
				// Items with no vehicle setting under the same key are skipped and keep their own
				// wheelbase.
				if (!VehicleSettingsItemHandler.List.ContainsKeyInItems(autoSteerSettingsItem.Key))
				{
					continue;
				}
				VehicleSettingsItem vehicleSettingsItem = VehicleSettingsItemHandler.List.GetItem(autoSteerSettingsItem.Key);
				// If GetItem yields null, the item keeps its own wheelbase but is still updated.
				autoSteerSettingsItem.WheelBase = vehicleSettingsItem?.WheelBase ?? autoSteerSettingsItem.WheelBase;
				AutoSteerSettingsItemHandler.Update(autoSteerSettingsItem);
			}
		}

		#region ログ記録のメソッド

		/// <summary>
		/// ログへの書き込みを開始するメソッド
		/// </summary>
		public void StartLogging()
		{
			// The stream is created once, so further calls while it is open do nothing. Creating
			// it again after StopLogging opens the same LogFilePath, and a Java FileOutputStream
			// built without the append flag starts that file empty.
			try
			{
				lock (LogOutputSyncObject)
				{
					if (LogOutputStreamWriter == null)
						LogOutputStreamWriter = new FileOutputStream(new Java.IO.File(LogFilePath));
				}
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
			}
		}
		/// <summary>
		/// ログをフラッシュするメソッド
		/// </summary>
		public void FlushLog()
		{
			try
			{
				lock (LogOutputSyncObject)
				{
					if (LogOutputStreamWriter != null)
					{
						// FD.Sync asks the operating system to write the file's buffered data to
						// the device before Flush is called.
						LogOutputStreamWriter.FD.Sync();
						LogOutputStreamWriter.Flush();
					}
				}
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
			}
		}
		/// <summary>
		/// ログファイルへの書き込みを停止するメソッド
		/// </summary>
		public void StopLogging()
		{
			// Flushes under the lock first, then closes, disposes and clears the stream so a later
			// StartLogging can create a new one.
			FlushLog();

			try
			{
				if (LogOutputStreamWriter != null)
				{
					LogOutputStreamWriter.Close();
					LogOutputStreamWriter.Dispose();
					LogOutputStreamWriter = null;
				}
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
			}
		}

		void ILogger.RecordLog(string tag, string message)
		{
			// When logging is off the line is dropped without error.
			if (LogOutputStreamWriter != null)
			{
				try
				{
					lock (LogOutputSyncObject)
					{
						// Each entry is one CRLF-terminated UTF-8 line of four tab-separated
						// fields: the text %LOG, the current TimerCountUtility.TimerCount, the tag
						// and the message.
						LogOutputStreamWriter.Write(Encoding.UTF8.GetBytes(string.Format("%LOG\t{0}\t{1}\t{2}\r\n",
							TimerCountUtility.TimerCount,
							tag,
							message)));

					}
				}
				catch (Exception ex)
				{
					Crashes.TrackError(ex);
				}
			}
		}
		#endregion

	}
}
