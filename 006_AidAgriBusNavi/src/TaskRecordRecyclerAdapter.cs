/*
 * Shows task records and reference lines in one RecyclerView list, newest first, and adds
 * reference lines only for plans above Free. The adapter builds TaskAndRefList from two source
 * lists by sorting and then merging them, and it binds each row through one of two view holders,
 * filling the field name after an asynchronous Firestore lookup. A tap finds the item again in the
 * FirestoreService caches by the holder's BoundString and raises Click. A long press toggles that
 * key in the inherited SelectedItemKeyList, and that key list drives select-all, deletion from
 * Firestore and the caches, and text export. Names and captions are edited in a dialog that writes
 * to both Firestore and the cached document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.App;
using Android.Content;
using static Aid.AgriBusNavi.FirestoreService;
using Aid.AgriBusConnect;
using Firebase.Firestore;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace Aid.AgriBusNavi {

	public class TaskRecordRecyclerAdapter : RecyclerViewAdapter {

		/// <summary>
		/// Raised from a thread-pool task after a row tap, so handlers do not run on the UI thread.
		/// The args carry CurrentItem as it is read when that task runs, with -1 as the second
		/// value.
		/// </summary>
		public event EventHandler<GeoItemDocumentEventArgs> Click;
		/// <summary>
		/// Raised after a confirmed deletion when the deleted keys include CurrentItem, which is
		/// set to null just before.
		/// </summary>
		public event EventHandler DeleteCurrentItem;
		/// <summary>
		/// Raised after a confirmed deletion when CurrentItem was not among the deleted keys,
		/// including when CurrentItem is null.
		/// </summary>
		public event EventHandler DeleteItem;

		/// <summary>
		/// The last tapped item, or the first row after each rebuild in InitialSettings.
		/// SetCurrentItem fills it from the caches, so it is null when the tapped key is not
		/// cached.
		/// </summary>
		IGeoItemDocuments CurrentItem { get; set; }

		/// <summary>
		/// Read from the application singleton on every access, so dialogs and colors use whatever
		/// HomeActivity it holds at that moment.
		/// </summary>
		private HomeActivity HomeActivity => AgriBusNaviApplication.Instance.HomeActivity;

		/// <summary>
		/// Rows in display order; RecyclerView positions index straight into this list.
		/// </summary>
		public List<IGeoItemDocuments> TaskAndRefList { get; private set; }

		/// <summary>
		/// Returned by GetItemViewType and switched on in OnCreateViewHolder, SetItemEvent,
		/// ShowEditTextDialog and SetNameAndCaption, so the two values must stay distinct.
		/// </summary>
		public enum ViewType : int {
            TaskRecordItem = 0,
            RefLineItem = 1
        }

		/// <summary>
		/// Row drawn in YellowOrange; -1 highlights none. It is a position in TaskAndRefList, so
		/// after a rebuild it marks whatever item now sits there.
		/// </summary>
		public int ClickedPosition = -1;

        /// <summary>
        /// Sources for TaskAndRefList. SortList sorts them in place before merging.
        /// </summary>
        private List<TaskRecordItemDocuments> FilteredTaskRecordItems;
        private List<RefLineItemDocuments> FilteredRefLineItems;
		/// <summary>
		/// A holder whose BoundString equals this value ignores long presses, so it cannot enter
		/// the selection.
		/// </summary>
		public const string FreePlanRestrictionBoundString = "FreePlanRestricted";

        public TaskRecordRecyclerAdapter() : base() {

            // When the service or its FirestoreService is missing, the adapter starts from empty
            // lists so sorting and merging still run. The list objects obtained here are the ones
            // SortList sorts in place.
            FilteredTaskRecordItems = AgriBusNaviService.Instance?.FirestoreService?.CachedTaskRecordItemDocuments ?? new List<TaskRecordItemDocuments>();
            FilteredRefLineItems = AgriBusNaviService.Instance?.FirestoreService?.CachedRefLineItemDocuments ?? new List<RefLineItemDocuments>();

            InitialSettings();
        }

        /// <summary>
        /// Sorts and merges, then makes the newest row current. With no rows, CurrentItem keeps its
        /// previous value.
        /// </summary>
        private void InitialSettings() {

            SortList();

            if(TaskAndRefList.Count > 0) {
                CurrentItem = TaskAndRefList[0];
			}
        }

        private void SortList() {

			// Comparing t2 to t1 reverses the default order, so starts at 7:00 and 9:00 end up as
			// [9:00, 7:00]. CombineList depends on this descending order when it walks both lists
			// from the end.
			FilteredTaskRecordItems.Sort((t1, t2) => {
				return t2.StartDatetime.CompareTo(t1.StartDatetime);
			});

			FilteredRefLineItems.Sort((t1, t2) => {
				return t2.Props.CreatedAt.CompareTo(t1.Props.CreatedAt);
			});

			CombineList();
		}

		/// <summary>
		/// If a source is null, TaskAndRefList is left as it was.
		/// </summary>
		private void CombineList() {

            if(FilteredTaskRecordItems == null || FilteredRefLineItems == null) {
                return;
			}

            // Task records form the backbone, and reference lines are inserted between them below.
            TaskAndRefList = new List<IGeoItemDocuments>();
            FilteredTaskRecordItems.ForEach(item => {
                TaskAndRefList.Add(item);
            });

			// Reference lines are left out when the plan is unknown (not a PlanEnum) or is Free or
			// lower, so such accounts see task records only.
			if (!(NaviService?.AccountManager?.MyPlan is PlanEnum plan) || plan <= PlanEnum.Free) {
				return;
			}
			// Walks reference lines from oldest to newest. With no task records each one goes to
			// index 0, so the newest ends on top.
			for (int j = FilteredRefLineItems.Count - 1; j >= 0; j--) {
				if (FilteredTaskRecordItems.Count == 0) {
					TaskAndRefList.Insert(0, FilteredRefLineItems[j]);
					continue;
				}
				// Finds the oldest task whose end is later than the line's sort time and inserts
				// the line just after it. Example: tasks T0 ending 10:00 and T1 ending 8:00, lines
				// R0 at 9:00 and R1 at 7:00. R1 fits at i=1 (7:00 < 8:00) and lands at index 2,
				// giving [T0,T1,R1]. R0 fails at i=1, fits at i=0 and lands at index 1, giving
				// [T0,R0,T1,R1]. A line that is not before any task's end goes to index 0.
				for (int i = FilteredTaskRecordItems.Count - 1; i >= 0; i--) {
					//=> TaskItem is newer than RefLineItem
					if (FilteredRefLineItems[j].DateTimeForSorting < FilteredTaskRecordItems[i].EndDatetime) {
						TaskAndRefList.Insert(i + 1, FilteredRefLineItems[j]);
						break;
					} else if (i == 0) {
						TaskAndRefList.Insert(0, FilteredRefLineItems[j]);
						break;
					}
				}
			}
		}

        /// <summary>
        /// Replaces both sources by reference and rebuilds the rows. The RecyclerView is not
        /// notified here.
        /// </summary>
        public void Set(List<TaskRecordItemDocuments> taskRecordItemDocuments, List<RefLineItemDocuments> refLineItemDocuments) {

            FilteredTaskRecordItems = taskRecordItemDocuments;
            FilteredRefLineItems = refLineItemDocuments;
            // Emptied first so that, when a source is null and CombineList returns early, the
            // adapter shows no rows instead of the previous list.
            TaskAndRefList = new List<IGeoItemDocuments>();
			InitialSettings();
		}

		/// <summary>
		/// Reports 0 when TaskAndRefList is null. A NullReferenceException is sent to App Center
		/// Crashes and also yields 0.
		/// </summary>
		public override int ItemCount {
			get {
				int itemCount = 0;
				try {
					if (TaskAndRefList != null) {
						itemCount = TaskAndRefList.Count;
					}
				} catch(NullReferenceException e) {
					Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
				}
				return itemCount;
			}
		}

		/// <summary>
		/// Types other than the two document classes fall back to the base class's view type.
		/// </summary>
		public override int GetItemViewType(int position) {
			if (TaskAndRefList[position] is TaskRecordItemDocuments) {
				return (int)ViewType.TaskRecordItem;
			} else if (TaskAndRefList[position] is RefLineItemDocuments) {
				return (int)ViewType.RefLineItem;
			}

			return base.GetItemViewType(position);
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) {

			switch (viewType) {
				case (int)ViewType.TaskRecordItem:
					// attachToRoot is false because the RecyclerView attaches the row itself.
					View tritemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_record_detail, parent, false);
					return new TaskRecordDetailViewHolder(tritemView);

				case (int)ViewType.RefLineItem:
					View refitemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_record_refdetail, parent, false);
					return new RefLineDetailViewHolder(refitemView);
			}
			
			// An unrecognized view type yields no holder.
			return null;
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position) {
			// A holder with no BoundString has never been bound, and only then are click handlers
			// attached, so recycled holders do not collect duplicate handlers. This must be read
			// before binding, because binding sets BoundString.
			bool isFresh = (((RecyclerViewHolder)holder).BoundString == null);
			int viewType = GetItemViewType(position);
			var vh = holder as RecyclerViewHolder;

			// A position past the end leaves an empty, unselected holder and returns before
			// SetItemEvent.
			if (GetItemFromPosition(position) == null) {
				vh.BoundString = string.Empty;
				vh.IsSelected = false;
				return;
			}

			// Neither setter is awaited; each runs up to its Firestore lookup and then returns
			// here.
			switch (TaskAndRefList[position]) {
				case TaskRecordItemDocuments taskItemDocuments:
					SetTaskRecordViewHolder((TaskRecordDetailViewHolder)vh, taskItemDocuments, position);
					break;

				case RefLineItemDocuments refLineItemDocuments:
					SetRefLineViewHolder((RefLineDetailViewHolder)vh, refLineItemDocuments.Props, position);
					break;
			}

			if (isFresh) {
				SetItemEvent(vh, viewType);
			}
		}

		/// <summary>
		/// async void: the field name is filled in after an await, and a holder that by then shows
		/// another item is left to that item's binding; exceptions after the try block cannot be
		/// awaited by callers.
		/// </summary>
		private async void SetTaskRecordViewHolder(TaskRecordDetailViewHolder vh, TaskRecordItemDocuments taskRecord, int position) {

			// BoundString keys the holder for selection, tap lookup, the edit dialog and the
			// stale-lookup check after the await.
			vh.BoundString = taskRecord.PropsDocumentId;
			vh.IsSelected = SelectedItemKeyList.Contains(taskRecord.PropsDocumentId);
			vh.Working.Visibility = ViewStates.Gone;

			if (!string.IsNullOrEmpty(taskRecord.Name)) {
				vh.Date.Text = taskRecord.Name;
			} else {
				// Unnamed records show their start date in parentheses.
				vh.Date.Text = "(" + taskRecord.StartDatetime.ToShortDateString() + ")";
			}

			// Only the ClickedPosition row is highlighted. Every other row gets Dark_Gray, which
			// also clears a highlight that a recycled holder carried.
			if (position == ClickedPosition) {
				vh.View.SetBackgroundColor(new Android.Graphics.Color(HomeActivity.GetColor(Resource.Color.YellowOrange)));
			} else {
				vh.View.SetBackgroundColor(new Android.Graphics.Color(HomeActivity.GetColor(Resource.Color.Dark_Gray)));
			}

			// The placeholder stays when there is no field reference, when the lookup throws, or
			// when it returns no name.
			vh.Field.Text = "---";
			if (!string.IsNullOrEmpty(taskRecord.FieldItemPropsRef)){
				try {
					var fieldItemDocument = await NaviService.FirestoreService.GetFieldItemDocuments(taskRecord.FieldItemPropsRef);
					// The holder was bound to another record while this awaited. Returning here
					// keeps this record's field name off that row.
					if (vh.BoundString != taskRecord.PropsDocumentId) {
						return;
					}
					if (fieldItemDocument != null && fieldItemDocument.Props != null && !string.IsNullOrEmpty(fieldItemDocument.Props.Name)) {
						vh.Field.Text = fieldItemDocument.Props.Name;
					}
				} catch (Exception e){
					Console.WriteLine(e.Message);
				}
			}

			var sb = new StringBuilder();
			// Start and end times are joined as "start - end" in short time format.
			sb.Append(taskRecord.StartDatetime.ToShortTimeString());
			sb.Append(" - ");
			sb.Append(taskRecord.EndDatetime.ToShortTimeString());
			vh.Time.Text = sb.ToString();

			// Area and distance text comes from NaviSettings, which applies the user's unit
			// formatting.
			vh.Area.Text = NaviService.NaviSettings.GetAreaTextFrom(taskRecord.WorkedArea);

			vh.OverlappedArea.Text = NaviService.NaviSettings.GetAreaTextFrom(taskRecord.OverlappedArea);

			vh.Distance.Text = NaviService.NaviSettings.GetDistanceTextFrom(taskRecord.Distance);

			// The inline name and caption editors stay hidden; editing goes through
			// ShowEditTextDialog.
			vh.NameEdit.Visibility = ViewStates.Gone;
			vh.CaptionEdit.Visibility = ViewStates.Gone;
			NaviService.FirestoreService.IsMine(taskRecord.SessionId);

		}

		private async void SetRefLineViewHolder(RefLineDetailViewHolder vh, RefLineItemPropsDocument props, int position) {
			// Resets the icon margin on every bind, before any content is set.
			vh.ChangeViewHolderLayout();

			vh.BoundString = props.Id;
			vh.IsSelected = SelectedItemKeyList.Contains(props.Id);

			if (!string.IsNullOrEmpty(props.Name)) {
				vh.Date.Text = props.Name;
			} else {
				// Unnamed lines show their full creation timestamp, where task rows show only the
				// date.
				vh.Date.Text = "(" + props.CreatedAt.ToString() + ")";
			}

			vh.RefIcon.SetImageResource(Resource.Drawable.ic_ref_off);

			if (position == ClickedPosition) {
				vh.View.SetBackgroundColor(new Android.Graphics.Color(HomeActivity.GetColor(Resource.Color.YellowOrange)));
			} else {
				vh.View.SetBackgroundColor(new Android.Graphics.Color(HomeActivity.GetColor(Resource.Color.Dark_Gray)));
			}

			vh.Field.Text = "---";
			if (!string.IsNullOrEmpty(props.FieldItemPropsRef)) {
				try {
					var fieldItemDocument = await NaviService.FirestoreService.GetFieldItemDocuments(props.FieldItemPropsRef);
					// Same stale-holder check as for task rows, keyed by props.Id.
					if (vh.BoundString != props.Id) {
						return;
					}
					if (fieldItemDocument.Props != null && !string.IsNullOrEmpty(fieldItemDocument.Props.Name)) {
						vh.Field.Text = fieldItemDocument.Props.Name;
					}
				} catch (Exception e){
					Console.WriteLine(e.Message);
				}
			}

			// Localized label for the line type.
			vh.Type.Text = GetRefLineTypeText(props.RefLineType);

			var maxUtmZone = new Aid.GeoInfo.UtmZone(props.ShapeMaxUtmPoint?.UtmZone ?? string.Empty);

			// UTM shows the stored direction as is; WGS84 recomputes it from the trimmed
			// direction and the shape's minimum UTM point, with missing coordinates taken as 0.
			switch (NaviService.NaviSettings.BasicSettings.GeodeticSystem) {
				case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.utm:
					// Four decimals, so 12.34567 is shown as 12.3457.
					vh.Direction.Text = string.Format("{0:0.0000}", props.RefDirection);
					break;

				case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.wgs84:
					Aid.GeoInfo.UtmPoint trimmedBasePoint = new Aid.GeoInfo.UtmPoint(props.ShapeMinUtmPoint?.X ?? 0,
						props.ShapeMinUtmPoint?.Y ?? 0, props.ShapeMinUtmPoint?.Z ?? 0,
						new Aid.GeoInfo.UtmZone(props.ShapeMinUtmPoint?.UtmZone ?? string.Empty));
					vh.Direction.Text = string.Format("{0:0.0000}", Aid.Utility.DirectionUtility.CalDirectionWgs84((float)props.TrimmedRefDirection, trimmedBasePoint));
					break;
			}

			// Value and unit are derived separately from the same length and shown in two views.
			vh.Length.Text = NaviService.NaviSettings.GetDistanceValueTextFrom(props.Length);
			vh.LengthUnit.Text = NaviService.NaviSettings.GetDistanceUnitText(props.Length);

			// Direction lines show the direction group and hide the length group, while Straight
			// and Robot lines do the reverse. Both groups are set every time because a reused
			// holder may have shown a line of another type.
			if (props.RefLineType == RefLineItemPropsDocument.RefLineTypeEnum.Direction) {
				vh.Slash1.Visibility = ViewStates.Visible;
				vh.Direction.Visibility = ViewStates.Visible;
				vh.DirectionUnit.Visibility = ViewStates.Visible;
				vh.Slash3.Visibility = ViewStates.Gone;
				vh.Length.Visibility = ViewStates.Gone;
				vh.LengthTitle.Visibility = ViewStates.Gone;
				vh.LengthUnit.Visibility = ViewStates.Gone;

			} else if (props.RefLineType == RefLineItemPropsDocument.RefLineTypeEnum.Straight) {
				vh.Slash1.Visibility = ViewStates.Gone;
				vh.Direction.Visibility = ViewStates.Gone;
				vh.DirectionUnit.Visibility = ViewStates.Gone;
				vh.Slash3.Visibility = ViewStates.Visible;
				vh.Length.Visibility = ViewStates.Visible;
				vh.LengthTitle.Visibility = ViewStates.Visible;
				vh.LengthUnit.Visibility = ViewStates.Visible;

			} else if (props.RefLineType == RefLineItemPropsDocument.RefLineTypeEnum.Robot) {
				vh.Slash1.Visibility = ViewStates.Gone;
				vh.Direction.Visibility = ViewStates.Gone;
				vh.DirectionUnit.Visibility = ViewStates.Gone;
				vh.Slash3.Visibility = ViewStates.Visible;
				vh.Length.Visibility = ViewStates.Visible;
				vh.LengthTitle.Visibility = ViewStates.Visible;
				vh.LengthUnit.Visibility = ViewStates.Visible;

			}

			NaviService.FirestoreService.IsMine(props.SessionId);
		}

		private void SetItemEvent(RecyclerViewHolder vh, int viewType) {

			// Without a Click subscriber a tap does nothing, and the highlight does not move
			// either.
			vh.View.Click += (sender, e) => {
				if (Click != null) {
					SetCurrentItem(vh, viewType);

					// Handlers run on a thread-pool thread, so any UI work they do has to be
					// posted back to the main thread.
					System.Threading.Tasks.Task.Run(() => {
						Click(this, new GeoItemDocumentEventArgs(CurrentItem, -1));
					});
					// LayoutPosition is the row's current place. A full data-set change redraws
					// every row, which moves the highlight.
					this.ClickedPosition = vh.LayoutPosition;
					this.NotifyDataSetChanged();
				}
			};

			vh.View.LongClick += (sender, e) => {
				// Toggling keeps SelectedItemKeyList free of duplicates. The row is recolored at
				// once through GetColumnColor instead of a rebind.
				if (vh.BoundString == FreePlanRestrictionBoundString) {
					return;
				}
				if (vh.IsSelected) {
					vh.IsSelected = false;
					if (SelectedItemKeyList.Contains(vh.BoundString)) {
						SelectedItemKeyList.Remove(vh.BoundString);
					}
				} else {
					vh.IsSelected = true;
					if (!SelectedItemKeyList.Contains(vh.BoundString)) {
						SelectedItemKeyList.Add(vh.BoundString);
					}
				}
				vh.View.SetBackgroundColor(GetColumnColor(vh.LayoutPosition, vh));
			};

			// The row's menu image opens the edit dialog for the item keyed by BoundString.
			vh.ImageView.Click += (sender, e) => {
				switch (viewType) {
					case (int)ViewType.TaskRecordItem:
						var taskDocuments = NaviService.FirestoreService.CachedTaskRecordItemDocuments.Where(item => item.PropsDocumentId == vh.BoundString).FirstOrDefault();
						ShowEditTextDialog((int)ViewType.TaskRecordItem, vh.BoundString);
						break;

					case (int)ViewType.RefLineItem:
						var refLineDocuments = NaviService.FirestoreService.CachedRefLineItemDocuments.Where(item => item.Props.Id == vh.BoundString).FirstOrDefault();
						ShowEditTextDialog((int)ViewType.RefLineItem, vh.BoundString);
						break;
				}
			};
		}

		/// <summary>
		/// Two fields are prefilled from the cached document. OK saves both and rebinds all rows;
		/// Cancel closes without changes.
		/// </summary>
		private void ShowEditTextDialog(int viewtype, string id) {

            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(HomeActivity);
            var inflater = (LayoutInflater)HomeActivity.GetSystemService(Context.LayoutInflaterService);
            var view = inflater.Inflate(Resource.Layout.view_dialog_edit_name, null);
            var edittext1 = view.FindViewById<EditText>(Resource.Id.view_dialog_edit_name_editor1);
            var edittext2 = view.FindViewById<EditText>(Resource.Id.view_dialog_edit_name_editor2);

            edittext1.Hint = HomeActivity.GetString(Resource.String.str_name);
            edittext2.Hint = HomeActivity.GetString(Resource.String.str_caption);

			string dialogTitleString = string.Empty;
            switch (viewtype) {
                case (int)ViewType.TaskRecordItem:
                    var taskDocuments = NaviService.FirestoreService.CachedTaskRecordItemDocuments.Where(item => item.PropsDocumentId == id).FirstOrDefault();
                    edittext1.Text = string.IsNullOrEmpty(taskDocuments.Name) ? string.Empty : taskDocuments.Name;
                    edittext2.Text = string.IsNullOrEmpty(taskDocuments.Caption) ? string.Empty : taskDocuments.Caption;
					// The title falls back to the start timestamp when the record has no name.
					dialogTitleString = string.IsNullOrEmpty(taskDocuments.Name) ? taskDocuments.StartDatetime.ToString() : taskDocuments.Name;
                    break;

                case (int)ViewType.RefLineItem:
                    var refLineDocuments = NaviService.FirestoreService.CachedRefLineItemDocuments.Where(item => item.Props.Id == id).FirstOrDefault();
                    edittext1.Text = string.IsNullOrEmpty(refLineDocuments.Props.Name) ? string.Empty : refLineDocuments.Props.Name;
                    edittext2.Text = string.IsNullOrEmpty(refLineDocuments.Props.Caption) ? string.Empty : refLineDocuments.Props.Caption;
					dialogTitleString = string.IsNullOrEmpty(refLineDocuments.Props.Name) ? refLineDocuments.Props.CreatedAt.ToString() : refLineDocuments.Props.Name;
                    break;
            }

			builder.SetTitle(dialogTitleString);
			builder.SetView(view);

			builder.SetPositiveButton(Android.Resource.String.Ok, (dsender, de) => {
                SetNameAndCaption(viewtype, id, edittext1.Text, edittext2.Text);
                this.NotifyDataSetChanged();
            });

			builder.SetNegativeButton(Android.Resource.String.Cancel, (dsender, de) => {
				return;
            });

			builder.Show();
		}

        /// <summary>
        /// Writes name, caption and updated_at to the item's "v1" props document. It also changes
        /// the cached object in place, so the NotifyDataSetChanged that follows shows the new text
        /// without reloading.
        /// </summary>
        private void SetNameAndCaption(int viewtype, string id, string name, string caption) {

			Dictionary<string, Java.Lang.Object> keyValues = new Dictionary<string, Java.Lang.Object>();

			DocumentReference documentReference = null;
			switch (viewtype) {
				case (int)ViewType.TaskRecordItem:
					var taskDocuments = NaviService.FirestoreService.CachedTaskRecordItemDocuments.Where(item => item.PropsDocumentId == id).FirstOrDefault();
					documentReference = taskDocuments.GetRootPropsDocument().GetDocumentReference("v1");
                    keyValues.Add("name", name);
					keyValues.Add("caption", caption);
					// The local time from DateTime.Now is converted by GetJavaDate for Firestore.
					keyValues.Add("updated_at", Aid.AgriBusConnect.FirestoreUtility.GetJavaDate(DateTime.Now));
                    taskDocuments.Name = name;
					taskDocuments.Caption = caption;
					break;

				case (int)ViewType.RefLineItem:
					var refLineDocuments = NaviService.FirestoreService.CachedRefLineItemDocuments.Where(item => item.Props.Id == id).FirstOrDefault();
					documentReference = refLineDocuments.GetPropsDocumentReference("v1");
                    keyValues.Add("name", name);
					keyValues.Add("caption", caption);
					keyValues.Add("updated_at", Aid.AgriBusConnect.FirestoreUtility.GetJavaDate(DateTime.Now));
                    refLineDocuments.Props.Name = name;
					refLineDocuments.Props.Caption = caption;
					break;
			}

			// An unknown view type leaves the reference null, and nothing is written.
			if (documentReference != null){
                NaviService.FirestoreService.UpdateDocument(documentReference, keyValues, true);
			}
        }

		/// <summary>
		/// Resolves the tapped row by BoundString in the caches rather than by position. An
		/// unmatched key sets CurrentItem to null, and an unknown view type leaves it unchanged.
		/// </summary>
		private void SetCurrentItem(RecyclerViewHolder vh, int viewType) {

			switch (viewType) {
				case (int)ViewType.TaskRecordItem:
					CurrentItem = NaviService.FirestoreService.CachedTaskRecordItemDocuments
						.Where(documents => documents.PropsDocumentId == vh.BoundString).FirstOrDefault();
					break;

				case (int)ViewType.RefLineItem:
					CurrentItem = NaviService.FirestoreService.CachedRefLineItemDocuments
						.Where(documents => documents.Props.Id == vh.BoundString).FirstOrDefault();
					break;
			}
		}

		/// <summary>
		/// Returns null when the list is null or the position is at or beyond Count.
		/// </summary>
		private IGeoItemDocuments GetItemFromPosition(int positon) {
			IGeoItemDocuments geoItem = null;

			if (TaskAndRefList != null) {
				if (TaskAndRefList.Count > positon) {
					geoItem = TaskAndRefList[positon];
				}
			}

			return geoItem;
		}

		/// <summary>
		/// The Robot label is a fixed string. Values not listed give an empty string.
		/// </summary>
		public static string GetRefLineTypeText(RefLineItemPropsDocument.RefLineTypeEnum refLineType) {
			string refLineTypeText = string.Empty;

			switch (refLineType) {
				case RefLineItemPropsDocument.RefLineTypeEnum.Direction:
					refLineTypeText = Android.App.Application.Context.GetString(Resource.String.str_direction);
					break;
				case RefLineItemPropsDocument.RefLineTypeEnum.Straight:
					refLineTypeText = Android.App.Application.Context.GetString(Resource.String.str_abline);
					break;
				case RefLineItemPropsDocument.RefLineTypeEnum.Robot:
					refLineTypeText = "Robot";
					break;
			}
			return refLineTypeText;
		}

		/// <summary>
		/// Same mapping for RefLineItem's enum, so both document and item types get matching
		/// labels.
		/// </summary>
		public static string GetRefLineTypeText(RefLineItem.RefLineTypeEnum refLineType) {
			string refLineTypeText = string.Empty;

			switch (refLineType) {
				case RefLineItem.RefLineTypeEnum.Direction:
					refLineTypeText = Android.App.Application.Context.GetString(Resource.String.str_direction);
					break;
				case RefLineItem.RefLineTypeEnum.Straight:
					refLineTypeText = Android.App.Application.Context.GetString(Resource.String.str_abline);
					break;
				case RefLineItem.RefLineTypeEnum.Robot:
					refLineTypeText = "Robot";
					break;
			}
			return refLineTypeText;
		}

		/// <summary>
		/// Adds each row's PropsDocumentId once; the rebind then draws the rows as selected.
		/// </summary>
		public void SelectAll() {

			var selectedKeyList = SelectedItemKeyList;

			foreach (var item in TaskAndRefList) {
				if (!selectedKeyList.Contains(item.PropsDocumentId)) {
					selectedKeyList.Add(item.PropsDocumentId);
				}
			}
			this.NotifyDataSetChanged();
		}

		public void DeleteSelectionItems() {

			// With nothing selected, an alert is shown instead of the confirmation.
			if (NumOfSelectedItems <= 0) {
				HomeActivity?.ShowAlartDialog(string.Empty, HomeActivity.GetString(Resource.String.str_select_align_to_delete), false);
				return;
			}

			var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(HomeActivity);
			builder.SetTitle(HomeActivity.GetString(Resource.String.str_confirmation));
			builder.SetMessage(string.Format(HomeActivity.GetString(Resource.String.str_confirm_delete_align), NumOfSelectedItems));
			builder.SetPositiveButton(Android.Resource.String.Ok, (dsender, de) => {
				// A copy, because SelectedItemKeyList is cleared below but the keys are still
				// needed to test CurrentItem.
				var selectedKeyList = new List<string>(SelectedItemKeyList);
				string succedForDeletedDocument = string.Empty;

				foreach (string key in selectedKeyList) {
					// Each key is looked up in both caches, and a match in either is deleted.
					var taskDocuments = NaviService.FirestoreService.CachedTaskRecordItemDocuments.Where(documents => documents.PropsDocumentId == key).FirstOrDefault();
					var refLineDocuments = NaviService.FirestoreService.CachedRefLineItemDocuments.Where(documents => documents.PropsDocumentId == key).FirstOrDefault();
					if (taskDocuments != null) {
                        // The task group document and each of its props documents go into one
                        // batch, so a single commit deletes them together.
                        var batch = FirebaseFirestore.Instance.Batch();
                        var taskDocumentRef = taskDocuments.GetTaskGroupDocumentRef("v1");
						batch.Delete(taskDocumentRef);
						
						taskDocuments.PropsList.ForEach(props => {
							var subDocumentRef = props.GetDocumentReference("v1");
							batch.Delete(subDocumentRef);
						});
						
						NaviService.FirestoreService.BatchCommit(batch, true);
						// The cache entry is removed as soon as BatchCommit returns.
						NaviService.FirestoreService.CachedTaskRecordItemDocuments.Remove(taskDocuments);
					}
					
					if (refLineDocuments != null) {
						var refLineDocumentRef = refLineDocuments.Props.GetDocumentReference("v1");
                        NaviService.FirestoreService.DeleteDocument(refLineDocumentRef, true);
						NaviService.FirestoreService.CachedRefLineItemDocuments.Remove(refLineDocuments);
					}
				}
				SelectedItemKeyList.Clear();

				// Rows are rebuilt from FilteredTaskRecordItems and FilteredRefLineItems, not from
				// the caches changed above.
				SortList();

				this.NotifyDataSetChanged();
				// With CurrentItem null the lookup key is null, Contains returns false, and
				// DeleteItem is raised.
				if (selectedKeyList.Contains(CurrentItem?.PropsDocumentId)) {
					CurrentItem = null;
					DeleteCurrentItem?.Invoke(this, new EventArgs());
				} else {
					DeleteItem?.Invoke(this, new EventArgs());
				}

				if (!string.IsNullOrEmpty(succedForDeletedDocument)) {
					var head = HomeActivity.GetString(Resource.String.str_complete_deletion);
					var tail = HomeActivity.GetString(Resource.String.str_delete_doc);
					HomeActivity.ShowAlartDialog(head, tail + succedForDeletedDocument, false);
				}
			});
			builder.SetNegativeButton(Android.Resource.String.Cancel, (dsender, de) => {
				return;
			});

			builder.Show();
		}

		/// <summary>
		/// Writes each selected task record that this device recorded as a text file in public
		/// storage, named after its field and creation time (FieldName_yyyyMMddHHmmss.txt, NOFIELD
		/// without a field, _0, _1 and so on on a name clash), in the module format of the storage.
		/// </summary>
		public void ExportTaskRecord() {
			// Without a public storage path, nothing is exported.
			string dirPath = NaviService.StorageManager.StoragePublicRootDirPath;
			if (string.IsNullOrEmpty(dirPath)) {
				return;
			}
			var handler = NaviService.StorageManager.TaskRecordItemHandler;
			foreach (string key in SelectedItemKeyList) {
				// The key is looked up in the handler's item list and that entry is loaded. Items
				// without a Module are skipped.
				var item = handler.Load(handler.List.ItemListArray.Where(record => record.PropsDocumentId == key).FirstOrDefault());
				if (item?.Module == null) {
					continue;
				}
				string path = System.IO.Path.Combine(dirPath, (string.IsNullOrEmpty(item.FieldName) ? "NOFIELD" : item.FieldName) + "_" + item.CreatedDateTime.ToString("yyyyMMddHHmmss"));
				string targetPath = path + ".txt";
				// The counter restarts for each record, so each file takes the first free suffix.
				for (int c = 0; System.IO.File.Exists(targetPath); c++) {
					targetPath = path + string.Format("_{0}", c) + ".txt";
				}
				// Creating a directory that already exists has no effect. Each file ends with
				// CRLF.
				System.IO.Directory.CreateDirectory(dirPath);
				System.IO.File.WriteAllText(targetPath, item.Module.ToString() + "\r\n");
			}
		}

		/// <summary>
		/// Holder for task record rows. It also fills the base holder's ImageView, NameEdit and
		/// CaptionEdit from the cell_record_detail layout.
		/// </summary>
		public class TaskRecordDetailViewHolder : RecyclerViewHolder {

			public TextView Date { get; private set; }
			public TextView Working { get; private set; }
			public TextView Field { get; private set; }
			public TextView Time { get; private set; }
			public TextView Area { get; private set; }
			public TextView OverlappedArea { get; set; }
			public TextView Distance { get; private set; }
			public TextView Slash { get; set; }

			public TaskRecordDetailViewHolder(View item) : base(item) {
				ImageView = item.FindViewById<ImageView>(Resource.Id.tr_cell_menu_image_view);
				Date = item.FindViewById<TextView>(Resource.Id.tr_cell_date);
				Working = item.FindViewById<TextView>(Resource.Id.tr_cell_working);
				Field = item.FindViewById<TextView>(Resource.Id.tr_cell_field);
				Time = item.FindViewById<TextView>(Resource.Id.tr_cell_time);
				Area = item.FindViewById<TextView>(Resource.Id.tr_cell_area);
				OverlappedArea = item.FindViewById<TextView>(Resource.Id.tr_cell_overlapped_area);
				Distance = item.FindViewById<TextView>(Resource.Id.tr_cell_distance);
				Slash = item.FindViewById<TextView>(Resource.Id.tr_cell_slash);
				NameEdit = item.FindViewById<EditText>(Resource.Id.tr_cell_name);
				CaptionEdit = item.FindViewById<EditText>(Resource.Id.tr_cell_caption);
			}

			/// <summary>
			/// Applies one color to every text and edit view in the row.
			/// </summary>
			public void SetViewHolderTextColor(Color color) {
				Date.SetTextColor(color);
				Working.SetTextColor(color);
				Field.SetTextColor(color);
				Time.SetTextColor(color);
				Area.SetTextColor(color);
				OverlappedArea.SetTextColor(color);
				Distance.SetTextColor(color);
				Slash.SetTextColor(color);
				NameEdit.SetTextColor(color);
				CaptionEdit.SetTextColor(color);
			}
		}

		/// <summary>
		/// Holder for reference line rows, looking up tr_cell_ ids in the cell_record_refdetail
		/// layout.
		/// </summary>
		public class RefLineDetailViewHolder : RecyclerViewHolder {

			public ImageView RefIcon { get; private set; }
			public TextView Date { get; private set; }
			public TextView Field { get; private set; }
			public TextView Type { get; private set; }
			public TextView Slash1 { get; set; }
			public TextView Direction { get; private set; }
			public TextView DirectionUnit { get; set; }
			public TextView Slash3 { get; set; }
			public TextView LengthTitle { get; set; }
			public TextView Length { get; private set; }
			public TextView LengthUnit { get; set; }

			public RefLineDetailViewHolder(View item) : base(item) {
				ImageView = item.FindViewById<ImageView>(Resource.Id.tr_cell_menu_image_view);
				RefIcon = item.FindViewById<ImageView>(Resource.Id.tr_cell_ref_image);
				Date = item.FindViewById<TextView>(Resource.Id.tr_cell_date);
				Field = item.FindViewById<TextView>(Resource.Id.tr_cell_field);
				Type = item.FindViewById<TextView>(Resource.Id.tr_cell_type);
				Slash1 = item.FindViewById<TextView>(Resource.Id.tr_cell_slash1);
				Direction = item.FindViewById<TextView>(Resource.Id.tr_cell_direction);
				DirectionUnit = item.FindViewById<TextView>(Resource.Id.tr_cell_direction_unit);
				Slash3 = item.FindViewById<TextView>(Resource.Id.tr_cell_slash3);
				LengthTitle = item.FindViewById<TextView>(Resource.Id.tr_cell_length_title);
				Length = item.FindViewById<TextView>(Resource.Id.tr_cell_length);
				LengthUnit = item.FindViewById<TextView>(Resource.Id.tr_cell_length_unit);
			}

			/// <summary>
			/// Applies one color to every text view in the row; the icons are left unchanged.
			/// </summary>
			public void SetViewHolderTextColor(Color color) {
				Date.SetTextColor(color);
				Field.SetTextColor(color);
				Type.SetTextColor(color);
				Slash1.SetTextColor(color);
				Direction.SetTextColor(color);
				DirectionUnit.SetTextColor(color);
				Slash3.SetTextColor(color);
				LengthTitle.SetTextColor(color);
				Length.SetTextColor(color);
				LengthUnit.SetTextColor(color);
			}

			/// <summary>
			/// Sets RefIcon's left margin to 48, a value Android layout parameters read as pixels,
			/// not dp.
			/// </summary>
			public void ChangeViewHolderLayout() {
				((ViewGroup.MarginLayoutParams)RefIcon.LayoutParameters).LeftMargin = 48;
				((ViewGroup.MarginLayoutParams)RefIcon.LayoutParameters).LeftMargin = 48;
			}
		}
	}
}
