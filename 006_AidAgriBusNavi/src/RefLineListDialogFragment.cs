/*
 * Shows a dialog that lists saved guidance reference lines beside a map. From it the user can
 * preview a line, apply it to the auto-drive module, clear it, rename or delete entries, and
 * change the sort and filter. OnCreateDialog inflates the layout, wires the buttons, and builds
 * the nested RefLineDetailAdapter from the shared Firestore cache. It then applies the sort and
 * filter saved on NaviFormActivity and picks the line or location shown first. Tapping a row makes
 * the adapter rebuild a RefLineItem in a background task and raise Click; the fragment stores it
 * as DisplayedRefLine, draws it and moves the camera. The apply button hands DisplayedRefLine to
 * the auto-drive module and stamps updated_at, while deletes and renames write to both Firestore
 * and the shared cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Firebase.Firestore;
using Aid.GeoInfo;
using AidAgriBusConnect = Aid.AgriBusConnect;
using Aid.Utility;
using Aid.AgriBusCore;
using Aid.AgriBusConnect;

namespace Aid.AgriBusNavi
{
    // ------------------------------------------
    // 実線モード 開始設定　リスト表示用のダイアログ
    // ------------------------------------------
    public class RefLineListDialogFragment : GuidanceBaseDialogFragment
    {
        // リスト表示用のテーブル表示
        private RefLineDetailAdapter Adapter;
        /// <summary>
        /// Holds the list built in OnCreateDialog; the filter dialog reaches its
        /// LinearLayoutManager again to scroll back to the top after the sort changes.
        /// </summary>
        private RecyclerView RefLineDetailRecyclerView;

        // 要素の定義
        public RelativeLayout RefLineListDialogLayout { get; set; }

        #region // このクラスで使用している変数および定数

        /// <summary>
        /// The close, settings and sort controls are looked up in OnCreateDialog, and each gets a
        /// click handler there.
        /// </summary>
        private ImageView CloseIcon { get; set; }
        private ImageView SettingIcon { get; set; }
        private View SortBtn { get; set; }

        /// <summary>
        /// These three views form the empty-state area that UpdateEmptyStateView toggles from the
        /// account plan and the number of listed lines.
        /// </summary>
        private ImageView EmptyImage { get; set; }
        private TextView EmptyText { get; set; }
        private TextView NeedStandardPlanText { get; set; }

        #endregion

        #region // ダイアログの呼出と、それに付帯する値渡し

        // 基準線モードから実線モードへの切り替えだった場合の基準線座標
        public RefLineItem ReuseProposal { get; set; }
        #endregion

        /// <summary>
        /// Not read or written anywhere in this class.
        /// </summary>
        private int CheckedItemId { get; set; } // 一件だけ表示させるチェックボタンの変数

        #region コンストラクタ

        /// <summary>
        /// Android recreates fragments through the parameterless constructor, so after a recreation
        /// ReuseProposal is null and the dialog opens in its ordinary list mode.
        /// </summary>
        public RefLineListDialogFragment() { }

        /// <summary>
        /// Passing a line switches the dialog to its sensitivity-adjust mode: a different title, an
        /// extra message, an UpdatedAt sort, the inside-field filter forced on, and the passed line
        /// preselected.
        /// </summary>
        public RefLineListDialogFragment(RefLineItem reuseProposal) : this()
        {
            // Every branch of OnCreateDialog that checks for reuse reads this property, so it must
            // be set before the dialog is created.
            ReuseProposal = reuseProposal;
        }

        #endregion


        #region ライフサイクルのコールバック

        /// <summary>
        /// Builds the whole dialog. The order matters: views first, then the adapter and its sort,
        /// then the initial selection (positions index the sorted list), then the status text and
        /// empty state.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle bundle)
        {
            //inflaterを使ってXMLからレイアウト情報を入手
            View view = ((LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.refline_listdialog, null);

            // 感度調整で利用するレイアウト全体
            if(!(ReuseProposal is null))
            {
                // In reuse mode the title becomes the sensitivity-adjust text and the reuse
                // message is shown; otherwise both keep their layout defaults.
                view.FindViewById<TextView>(Resource.Id.refline_listdialog_title).Text = GetString(Resource.String.adjust_sensitivity);
                view.FindViewById<TextView>(Resource.Id.reUse_reference_line_msg).Visibility = ViewStates.Visible;
            }
            
            // 追加・編集等の基準線一覧を非表示にするエリア
            RefLineListDialogLayout = view.FindViewById<RelativeLayout>(Resource.Id.refline_listdialog_body);

            // 一覧を閉じるためのアイコン
            CloseIcon = view.FindViewById<ImageView>(Resource.Id.ref_gg_line_page_close_image);
            // Closing does not touch the applied reference line; only the apply and unset buttons
            // change it.
            CloseIcon.Click += (sender, e) => Dismiss();

            // 設定を呼び出すためのアイコン
            SettingIcon = view.FindViewById<ImageView>(Resource.Id.ref_gg_line_page_setting_image);
            // Opens the settings dialog in place of this one, so the user moves from the list to
            // settings rather than stacking the two.
            SettingIcon.Click += (sender, e) =>
            {
                AndroidX.Fragment.App.FragmentTransaction transaction = NaviFormActivity.SupportFragmentManager.BeginTransaction();
                // Any settings dialog already registered under the same tag is removed in the same
                // transaction, so Show never leaves two copies on screen.
                AndroidX.Fragment.App.Fragment prevShow = NaviFormActivity.SupportFragmentManager.FindFragmentByTag("RefLineSettingDialog");
                if (prevShow != null)
                {
                    transaction.Remove(prevShow);
                }
                var dialog = new RefLineSettingDialogFragment();

                // ListDialogから呼び出したら、ディスプレイのカラー化ボタンのトグルボタンをOFFにする
                Bundle args = new Bundle();
                // The settings dialog reads this flag to learn it was opened from the list; the
                // comment above describes the toggle it turns off.
                args.PutBoolean("launch_from_list_dialog", true);
                dialog.Arguments = args;

                // Show commits the transaction that also holds the Remove above, so the removal
                // and the new dialog apply together.
                dialog.Show(transaction, "RefLineSettingDialog");
                // The flag is set before Dismiss, so the base class already sees it during the
                // dismissal that follows.
                IsClickedNeutralButton = true;
                // The list dialog closes once the settings dialog has been shown.
                Dismiss();
            };

            // フィルタリングのボタン
            SortBtn = view.FindViewById(Resource.Id.ref_gg_line_page_sort_image);
            // Opens the sort and filter picker; confirming it rebuilds the adapter list and unsets
            // the previewed line.
            SortBtn.Click += (sender, e) => ShowSortFilterDialog();

            // 基準線の非カラー表示のための配置
            UnsetRefLineButton = view.FindViewById<Button>(Resource.Id.ref_line_List_dialog_btn_no_color);
            // Clears the line twice over: the overridden UnsetRefLine resets the base-class state
            // and refreshes the list, then the auto-drive module drops its own reference line.
            UnsetRefLineButton.Click += (sender, e) =>
            {
                UnsetRefLine();
                NaviService.GuidanceController.AutoDriveModule.ClearRefLine();
            };

            // 適用ボタンの配置
            ApplyRefLineButton = view.FindViewById<Button>(Resource.Id.ref_line_List_dialog_btn_color);
            // Does nothing when no line is previewed; otherwise it applies the line and closes the
            // dialog.
            ApplyRefLineButton.Click += (sender, e) => ApplyDisplayedRefLine();


            // MapViewの取得
            MapView = view.FindViewById<MapView>(Resource.Id.ref_line_List_dialog_map_view);

            // 『empty』と表示するテキスト
            EmptyImage = view.FindViewById<ImageView>(Resource.Id.pl_empty_image);
            // Both empty-state views are shown or hidden together for paid plans, while free plans
            // hide EmptyText and show NeedStandardPlanText instead.
            EmptyText = view.FindViewById<TextView>(Resource.Id.pl_empty_text);
            NeedStandardPlanText = view.FindViewById<TextView>(Resource.Id.pl_empty_text_need_standard_plan);

            // MapViewの設定
            MapView.OnCreate(bundle); // マップデータのサーバ通信開始(アプリ起動時の最初の一回だけの実行のため。あとは自動)

            // 基準線リストの値を探すもとになるアダプター
            Adapter = new RefLineDetailAdapter(DisplayedRefLine, RefLineListDialogLayout);
            // When a delete removed the line the adapter held as current, the preview is unset
            // too, and the empty state is rechecked because the list may now be empty.
            Adapter.DeleteCurrentRefLine += (sender, e) =>
            {
                UnsetRefLine();
                UpdateEmptyStateView();
            };
            // Any other delete only affects the row count, so just the empty-state views are
            // refreshed.
            Adapter.DeleteRefLine += (sender, e) =>
            {
                UpdateEmptyStateView();
            };

            // カスタムされたアダプターの使用で、一覧から地図が移動する対象を選択している状態
            Adapter.Click += (sender, e) =>
            {
                // The adapter builds the line in a background task and raises Click on the UI
                // thread.
                DisplayedRefLine = (RefLineItem)e.Item;

                // ガイダンスインターバルだけアダプター側で再設定しているから、それだけこっち側で再設定
                DisplayedRefLine.GuidanceInterval = (float)NaviService.NaviSettings.CurrentImplementSetting.GuidanceInterval;

                // The previewed line is drawn in the colour style from the basic settings, and the
                // camera is then fitted to the line's bounds.
                DrawRefLine(DisplayedRefLine, NaviService.NaviSettings.BasicSettings.GuidanceLineColorStyle);
                MoveCameraToRefLineBounding(DisplayedRefLine);
                // Refreshes the status text so it reflects the newly previewed line next to the
                // applied one.
                UpdateCurrentRefLineStatus();
            };
            
            // 追加・編集・削除リストの外枠を決める？ところ
            RefLineDetailRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.pl_object_list);

            // リストの表示様式を選択する処理。ググった限り、サンプルはLinearだから、リストはこれでいい
            RefLineDetailRecyclerView.SetLayoutManager(new LinearLayoutManager(NaviFormActivity));

            // RecyclerViewのスクロールを無効にしているので、滑らかにスクロールしたい！
            // https://stackoverflow.com/questions/38276059/recyclerview-doesnt-scroll-smoothly-ensurevisible-causes-slow-scrolling
            // slower and laggyScrollAcceleration
            RefLineDetailRecyclerView.NestedScrollingEnabled = false;

            // 上記にセットしてある外枠の内側にアダプターを埋め込むことで、リスト全体がスクロールできる
            RefLineDetailRecyclerView.SetAdapter(Adapter);

            // ソートとフィルタリングの読み込み
            Adapter.SetOrderBy(
                ReuseProposal != null ? OrderByEnum.UpdatedAt : NaviFormActivity.SavedOrderByEnum,  // 基準線の感度を調整する場合は、更新日別で並び替える
                NaviFormActivity.SavedFilteredRefLineType, // 種類
                NaviFormActivity.SavedIsNamed, // 名称
                ReuseProposal != null ? true : NaviFormActivity.SavedInSideField // 場内
                );

            // 最初に表示される基準線の座標をモデルperと紐づける記述
            // 再利用する基準線が渡された場合
            //   →渡された基準線を表示する
            if (ReuseProposal != null)
            {
                // If the reused line was filtered out, GetPositionFromRefLineItem falls back to 0.
                // The list then scrolls to the top and marks the first row as clicked.
                var position = Adapter.GetPositionFromRefLineItem(ReuseProposal.ModuleKey);
                ((LinearLayoutManager)RefLineDetailRecyclerView.GetLayoutManager()).ScrollToPositionWithOffset(position, 0);
                // Only the reuse branch sets ClickedPosition, so that row gets the clicked
                // background. In the next branch ClickedPosition stays -1, and the row matching
                // the applied line is highlighted instead.
                Adapter.ClickedPosition = position;
                // The reused line becomes the preview with the guidance colour. It is also handed
                // to the start-up camera member, and the fallback location is cleared.
                DisplayedRefLine = ReuseProposal;
                DisplayedRefLineColorStyle = NaviService.NaviSettings.BasicSettings.GuidanceLineColorStyle;
                GeoInfoItemMoveCameraOnStart = DisplayedRefLine;
                LastKnownLocationOnStart = null;
            }
            // 呼出時に基準線が指定されていた場合
            //   →指定された基準線を表示する
            else if (NaviService.CurrentRefLine != null)
            {
                // The line already applied in NaviService is located in the sorted list and
                // scrolled to the top of the view.
                int position = Adapter.GetPositionFromRefLineItem(NaviService.CurrentRefLine.ModuleKey);
                ((LinearLayoutManager)RefLineDetailRecyclerView.GetLayoutManager()).ScrollToPositionWithOffset(position, 0);
                // The applied line is previewed as well, so pressing apply without tapping a row
                // reapplies the same line.
                DisplayedRefLine = NaviService.CurrentRefLine;
                DisplayedRefLineColorStyle = NaviService.NaviSettings.BasicSettings.GuidanceLineColorStyle;
                GeoInfoItemMoveCameraOnStart = DisplayedRefLine;
                LastKnownLocationOnStart = null;
            }
            // 呼出時に基準線が指定されていない場合
            //   →端末にGNSSを接続して、最後に位置情報を受け取ってから実施する
            //   →最後に位置情報を受け取った時点の緯度・経度で、地図表示をする
            else
            {
                // With no line to show, only a location is given for the start-up camera, built
                // from the latitude and longitude of NaviService.FirstLocation.
                GeoInfoItemMoveCameraOnStart = null;
                LastKnownLocationOnStart = new LatLng(NaviService.FirstLocation.ToLatLonPoint().Lat, NaviService.FirstLocation.ToLatLonPoint().Lon);
            }

            // 基準線ステータスの表示
            InitRefLineStatusTextView(view);

            // 非表示位置の定義
            NotSetRefLine = view.FindViewById<TextView>(Resource.Id.ref_left_kind);

            // Both status and empty state are computed once here; later changes refresh them from
            // the click, delete and unset paths.
            UpdateCurrentRefLineStatus();
            UpdateEmptyStateView();

            // ここから、AlertDialogで追加編集リストのダイアログを表示している
            var builder = new Android.App.AlertDialog.Builder(Activity, Resource.Style.AgriBusDialog);
            // The inflated view becomes the whole content of an AlertDialog styled with the
            // AgriBusDialog theme.
            builder.SetView(view);
            //Dialogオブジェクトを作成、取得
            return builder.Create();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Extends the base unset with a full list refresh, so check marks and highlighted rows are
        /// redrawn against the cleared state.
        /// </summary>
        public override void UnsetRefLine()
        {
            base.UnsetRefLine();
            // Adapter is only assigned in OnCreateDialog, so this override relies on the dialog
            // having been created first.
            Adapter.NotifyDataSetChanged();
        }

        #endregion

        #region // このクラス中で使用しているメソッドの定義

        /// <summary>
        /// Chooses the empty-state views from the plan and the adapter's row count. For example, on
        /// a Standard plan with a filter that leaves 0 lines, both the image and the empty text are
        /// shown.
        /// </summary>
        private void UpdateEmptyStateView()
        {
            // The work is posted to the UI thread because delete callbacks may come from dialog
            // handlers. When NaviFormActivity is null, the whole update is skipped.
            NaviFormActivity?.RunOnUiThread(() =>
            {
                // None and Free mirror ItemCount, which reports 0 rows for those plans, so the
                // plan notice takes the place of the plain empty text.
                switch (NaviService.AccountManager.MyPlan)
                {
                    case PlanEnum.None:
                    case PlanEnum.Free:
                        this.NeedStandardPlanText.Visibility = ViewStates.Visible;
                        this.EmptyImage.Visibility = ViewStates.Visible;
                        this.EmptyText.Visibility = ViewStates.Gone;
                        break;
                    case PlanEnum.Standard:
                    default:
                        this.NeedStandardPlanText.Visibility = ViewStates.Gone;
                        // Counts the adapter's filtered copy, not the shared cache, so a filter
                        // that hides every line also shows the empty state.
                        if (Adapter.CashedRefLineItems.Count == 0)
                        {
                            this.EmptyImage.Visibility = ViewStates.Visible;
                            this.EmptyText.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            this.EmptyImage.Visibility = ViewStates.Gone;
                            this.EmptyText.Visibility = ViewStates.Gone;
                        }
                        break;
                }
            });
        }

        /// <summary>
        /// Applies the previewed line: it refreshes the list, gives the line to the auto-drive
        /// module, turns steering control on, updates the status, stamps the matching Firestore
        /// document and closes the dialog.
        /// </summary>
        private void ApplyDisplayedRefLine()
        {
            // When nothing is previewed the button press is ignored and the dialog stays open.
            if (DisplayedRefLine != null)
            {
                Adapter.NotifyDataSetChanged();
                // The auto-drive module gets the line before steering control is switched on, so
                // control starts with the new line.
                NaviService.GuidanceController.AutoDriveModule.RefLine = DisplayedRefLine;
                NaviService.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.On);
                UpdateCurrentRefLineStatus();
                // updated のprops更新
                var target = NaviService.FirestoreService.CachedRefLineItemDocuments.Where(item => item.Props.Id == DisplayedRefLine.ModuleKey).FirstOrDefault();
                if (target != null)
                {
                    // The "v1" argument selects the props document path used by
                    // GetPropsDocumentReference; the same path is passed when names are edited.
                    var dRef = target.GetPropsDocumentReference("v1");
                    var values = new Dictionary<string, Java.Lang.Object>()
                    {
                        { "updated_at", AidAgriBusConnect.FirestoreUtility.GetJavaDate(DateTime.Now) }
                    };
                    NaviService.FirestoreService.UpdateDocument(dRef, values, true);
                    // The cached UpdatedAt is set to match what was written, so the next UpdatedAt
                    // sort lists this line first without reloading from Firestore.
                    target.Props.UpdatedAt = DateTime.Now;
                }
                // Dismiss is reached only on the non-null path, so the dialog closes only after a
                // line was actually applied.
                Dismiss();
            }
        }

        // ソートフィルタの組み合わせを選択する表示
        private void ShowSortFilterDialog()
        {            
            // 追加編集リスト上部のフィルタリング用ラジオボタンとそれに紐づくボタン
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(NaviFormActivity);
            // The picker is a separate AppCompat dialog whose view is inflated fresh each time, so
            // its controls start from the values saved on NaviFormActivity.
            View fastSearchView = ((LayoutInflater)NaviFormActivity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.ref_filter_dialog, null);
            
            // The name checkbox keeps only named lines; the inside-field checkbox keeps only lines
            // whose field reference contains the current field's key.
            CheckBox chkName = fastSearchView.FindViewById<CheckBox>(Resource.Id.geoinfo_list_dialog_check_name);
            CheckBox chkInsideField = fastSearchView.FindViewById<CheckBox>(Resource.Id.geoinfo_list_dialog_check_inside_field);
            // The four order radios map one-to-one onto OrderByEnum values.
            RadioButton ordCreatedAtRadioButton = fastSearchView.FindViewById<RadioButton>(Resource.Id.refline_list_dialog_radio_created_at);
            RadioButton ordUpdateAtRadioButton = fastSearchView.FindViewById<RadioButton>(Resource.Id.refline_list_dialog_radio_updated_at);
            RadioButton ordNameRadioButton = fastSearchView.FindViewById<RadioButton>(Resource.Id.refline_list_dialog_radio_ordering_name);
            RadioButton ordNearestRadioButton = fastSearchView.FindViewById<RadioButton>(Resource.Id.refline_list_dialog_radio_ordering_nearest);
            // The three type radios map onto FilteredRefLineType values.
            RadioButton typeBothRadioButton = fastSearchView.FindViewById<RadioButton>(Resource.Id.refline_list_dialog_radio_type_both);
            RadioButton typeStraightRadioButton = fastSearchView.FindViewById<RadioButton>(Resource.Id.refline_list_dialog_radio_type_straight);
            RadioButton typeCurvedRadioButton = fastSearchView.FindViewById<RadioButton>(Resource.Id.refline_list_dialog_radio_type_curved);

            // ソートフィルタ状態の読み込み
            switch (NaviFormActivity.SavedOrderByEnum)
            {
                // Each saved order value checks its matching radio. A value outside the four cases
                // leaves all four unchecked, and confirming then falls back to CreatedAt.
                case OrderByEnum.CreatedAt:
                    ordCreatedAtRadioButton.Checked = true;
                    break;
                case OrderByEnum.UpdatedAt:
                    ordUpdateAtRadioButton.Checked = true;
                    break;
                case OrderByEnum.Name:
                    ordNameRadioButton.Checked = true;
                    break;
                case OrderByEnum.NearBy:
                    ordNearestRadioButton.Checked = true;
                    break;
            }
            switch (NaviFormActivity.SavedFilteredRefLineType)
            {
                // The saved type is restored the same way, and Both is the fallback when no radio
                // is checked on confirm.
                case FilteredRefLineType.Both:
                    typeBothRadioButton.Checked = true;
                    break;
                case FilteredRefLineType.Straight:
                    typeStraightRadioButton.Checked = true;
                    break;
                case FilteredRefLineType.Curved:
                    typeCurvedRadioButton.Checked = true;
                    break;
            }

            // ソートフィルタ状態と画面との値を一致させる
            chkName.Checked = NaviFormActivity.SavedIsNamed;
            // The checkboxes copy the saved flags directly, so an unchanged confirm reapplies the
            // same filter.
            chkInsideField.Checked = NaviFormActivity.SavedInSideField;

            // The inflated picker view becomes the dialog content, and the positive button below
            // reads its controls back when the user confirms.
            builder.SetView(fastSearchView);

            // okボタンの記述
            builder.SetPositiveButton(Android.Resource.String.Ok, (dsender, de) => {

                // フィルタリングの初期値
                OrderByEnum orderBy = OrderByEnum.CreatedAt;

                #region // ソート条件のラジオボタンが押されたか否かで分岐している条件分岐
                // The checks run in a fixed order and a later match overwrites an earlier one, so
                // if several radios were checked, NearBy would win over Name, UpdatedAt and
                // CreatedAt.
                if (ordCreatedAtRadioButton.Checked)
                    orderBy = OrderByEnum.CreatedAt;
                if (ordUpdateAtRadioButton.Checked)
                    orderBy = OrderByEnum.UpdatedAt;
                if (ordNameRadioButton.Checked)
                    orderBy = OrderByEnum.Name;
                if (ordNearestRadioButton.Checked)
                    orderBy = OrderByEnum.NearBy;
                #endregion

                // Starts as Both, so with no type radio checked every line type is kept.
                FilteredRefLineType refLineType = FilteredRefLineType.Both;
                #region // フィルタリング条件のラジオボタンが押されたか否かで分岐している条件分岐
                // As with the order radios, a later match here overwrites an earlier one.
                if(typeBothRadioButton.Checked)
                    refLineType = FilteredRefLineType.Both;
                if(typeStraightRadioButton.Checked)
                    refLineType = FilteredRefLineType.Straight;
                if(typeCurvedRadioButton.Checked)
                    refLineType = FilteredRefLineType.Curved;
                #endregion

                // 入力されている状況を、並び替えの条件文とフィルタリング条件とともにアダプターに送る
                    Adapter.SetOrderBy(orderBy, refLineType, chkName.Checked, chkInsideField.Checked);

                // 入力されている状況を、SavedOrderByEnum関数とSavedFilteredRefLineType関数とSavedIsNamed関数とSavedInSideField関数とに送る
                NaviFormActivity.SavedOrderByEnum = orderBy;
                // The choices are also saved on NaviFormActivity, so the next time this dialog
                // opens it uses the same sort and filter, except in reuse mode.
                NaviFormActivity.SavedFilteredRefLineType = refLineType;
                NaviFormActivity.SavedIsNamed = chkName.Checked;
                NaviFormActivity.SavedInSideField = chkInsideField.Checked;

                // スクロール制御
                ((LinearLayoutManager)RefLineDetailRecyclerView.GetLayoutManager()).ScrollToPositionWithOffset(0, 0);

                // 絞り込みをしたら、地図上のガイドラインは一旦解除する
                Adapter.ClickedPosition = -1;
                // Setting ClickedPosition to -1 first makes OnBindViewHolder fall back to
                // highlighting the applied line. UnsetRefLine then clears the preview and triggers
                // the refresh.
                UnsetRefLine();

            });
            // キャンセルボタンの記述
            builder.SetNegativeButton(Android.Resource.String.Cancel, (dsender, de) => { });
            // Cancel closes the picker without changing the list or the saved settings.
            builder.Show();
        }
        #endregion

        #region // このクラスないで使用しているサブクラスの定義

        #region // ダイアログ上のソートの条件を、小分けにしている定数
        /// <summary>
        /// The sort orders offered by the filter dialog; SetOrderBy turns each one into a LINQ
        /// ordering.
        /// </summary>
        public enum OrderByEnum
        {
            /// <summary>
            /// NearBy sorts by squared latitude and longitude distance to the minimum shape point,
            /// and only when a positive current position is known.
            /// </summary>
            NearBy = 0,
            Name = 1,
            CreatedAt = 2,
            UpdatedAt = 3,
        }
        #endregion

        #region // ダイアログ上のフィルタリングの条件を、小分けにしている定数
        /// <summary>
        /// The type filters; Both keeps all line types, while Straight and Curved keep only lines
        /// of exactly that type.
        /// </summary>
        public enum FilteredRefLineType
        {
            Both = 0,
            Straight = 1,
            Curved = 2,
        }
        #endregion

        #region  スクロールビューに関する記述、アダプター

        // リスト表示させるための機能を、ThisLineListAdapterで受けて、
        // それに対して、摘み取り地記録のとき作成したリストを表示させるように記述している
        public class RefLineDetailAdapter :RecyclerViewAdapter
        {
            #region // このクラスで使用している定数

            /// <summary>
            /// String constants kept by the adapter; NoFieldName is the field text shown when a
            /// line's field cannot be resolved to a name.
            /// </summary>
            public const string FreePlanRestrictionBoundString = "FreePlanRestricted";

            public const string NoFieldName = "-----";
            public const string NoValue = "---";

            #endregion


            #region // このクラスで使用している変数

            /// <summary>
            /// Set to the fragment's line when the adapter is built and replaced on every
            /// successful row click. After a delete it decides which event is raised.
            /// </summary>
            private RefLineItem CurrentRefLine { get; set; }
            private RelativeLayout RefLineListDialogLayout { get; set; }
            /// <summary>
            /// The adapter's own sorted and filtered copy of the shared cache; positions, ItemCount
            /// and the empty state all index this list, not the shared one.
            /// </summary>
            public List<FirestoreService.RefLineItemDocuments> CashedRefLineItems { get; private set; }
            /// <summary>
            /// Index of the tapped row, or -1 when none is chosen. A value of -1 makes rows fall
            /// back to highlighting the line applied in NaviService.
            /// </summary>
            public int ClickedPosition { get; set; }= -1;

            #endregion

            #region // イベントとそれに紐づくプロパティ

            /// <summary>
            /// Click carries the rebuilt RefLineItem; the two delete events tell the fragment
            /// whether the line the adapter held as current was deleted.
            /// </summary>
            public event EventHandler<GeoInfoItemEventArgs> Click;
            public event EventHandler DeleteCurrentRefLine;
            public event EventHandler DeleteRefLine;
            #endregion


            #region // クラスのコンストラクタの記述

            /// <summary>
            /// Copies the shared cache and, if the given line is not in it, appends a props
            /// document built from that line so it can still be listed.
            /// </summary>
            public RefLineDetailAdapter(RefLineItem currentRefLine,RelativeLayout refLineListDialogLayout)
            {
                // ダイアログが呼ばれた瞬間の生データを残しておく
                CashedRefLineItems = new List<FirestoreService.RefLineItemDocuments>(AgriBusNaviService.Instance.FirestoreService.CachedRefLineItemDocuments);

                CurrentRefLine = currentRefLine;

                if (CurrentRefLine != null)
                {
                    // Cache entries are matched on PropsDocumentId against the line's ModuleKey.
                    if (!CashedRefLineItems.Select(item => item.PropsDocumentId).Contains(CurrentRefLine.ModuleKey))
                    {
                        // 無ければ追加
                        RefLineItemPropsDocument raxProps = new RefLineItemPropsDocument();
                        raxProps.Id = currentRefLine.ModuleKey; 
                        raxProps.SessionId = currentRefLine.SessionId;
                        raxProps.Name = currentRefLine.Name;
                        raxProps.Caption = currentRefLine.Caption;
                        raxProps.Length = currentRefLine.Length;
                        // The enum is converted by integer value, so the two line-type enums must
                        // keep matching numeric values, for example Straight in both.
                        raxProps.RefLineType = (RefLineItemPropsDocument.RefLineTypeEnum)Enum.ToObject(typeof(RefLineItemPropsDocument.RefLineTypeEnum), (int)currentRefLine.RefLineType);
                        raxProps.RefDirection = currentRefLine.RefDirection;
                        raxProps.RefDirectionTrim = currentRefLine.RefDirectionTrim;
                        raxProps.RefPointTrimX = currentRefLine.RefPointTrimX;
                        raxProps.RefPointTrimY = currentRefLine.RefPointTrimY;
                        raxProps.RefPointTrimZ = currentRefLine.RefPointTrimZ;
                        // A missing start index becomes 0 and a missing end index becomes 1, so
                        // the built document always has a two-point index range.
                        raxProps.RefLineStartIndex = !currentRefLine.RefLineStartIndex.HasValue ? 0 : (int)currentRefLine.RefLineStartIndex;
                        raxProps.RefLineEndIndex = !currentRefLine.RefLineEndIndex.HasValue ? 1 : (int)currentRefLine.RefLineEndIndex;
                        // Both corner points are copied field by field, with the zone as a string,
                        // into the connect library's point type.
                        raxProps.ShapeMinUtmPoint = new AidAgriBusConnect.ShapeUtmPoint(currentRefLine.ShapeMinUtmPoint.X, currentRefLine.ShapeMinUtmPoint.Y, currentRefLine.ShapeMinUtmPoint.Z, currentRefLine.ShapeMinUtmPoint.Zone.ZoneString);
                        raxProps.ShapeMaxUtmPoint = new AidAgriBusConnect.ShapeUtmPoint(currentRefLine.ShapeMaxUtmPoint.X, currentRefLine.ShapeMaxUtmPoint.Y, currentRefLine.ShapeMaxUtmPoint.Z, currentRefLine.ShapeMaxUtmPoint.Zone.ZoneString);
                        raxProps.GuidanceInterval =currentRefLine.GuidanceInterval;
                        raxProps.FieldItemPropsRef = currentRefLine.FieldItemPropsPath;
                        // The appended entry has no second document, only props; row clicks look
                        // up the shared cache, so this entry can be shown but not converted on
                        // tap.
                        CashedRefLineItems.Add(new FirestoreService.RefLineItemDocuments(raxProps, null));

                    }
                }

                // Stored for the adapter, although nothing in this class reads it afterwards.
                RefLineListDialogLayout = refLineListDialogLayout;
            }

            #endregion

            #region // アダプタの挙動に関する記述

            /// <summary>
            /// Each row is inflated from ref_line_button without being attached to the parent, as
            /// RecyclerView requires.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                return new RefLineDetailViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ref_line_button, parent, false));
            }

            /// <summary>
            /// Binds one row. Click handlers are attached only on a holder's first bind, and they
            /// read vh.BoundString when clicked, so a recycled holder acts on the line it currently
            /// shows.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var vh = holder as RefLineDetailViewHolder;

                // A holder that has never been bound has a null BoundString. Every bind sets it to
                // a value, including an empty string, so later binds skip attaching handlers
                // again.
                bool isInitialBind = vh.BoundString == null ? true : false;
                var item = GetRefLineItemFrom(position);

                // GetRefLineItemFrom returns null past the end of the list, and then the row is
                // blanked instead of showing stale text.
                if (item == null)
                {
                    vh.BoundString = string.Empty;
                    vh.IsSelected = false;
                    vh.Date.Text = string.Empty;
                    vh.Field.Text = string.Empty;
                    vh.Type.Text = string.Empty;
                    vh.Direction.Text = string.Empty;
                    vh.Length.Text = string.Empty;
                }
                else
                {
                    vh.BoundString = item.PropsDocumentId;
                    // Selection is tracked by document id, so it survives re-sorting, which
                    // changes row positions.
                    vh.IsSelected = SelectedItemKeyList.Contains(item.PropsDocumentId) ? true : false;
                    if (!string.IsNullOrEmpty(item.Props.Name))
                    {
                        // 表示する Nameが設定されていれば、Nameを表示する
                        var spannable = new SpannableString(item.Props.Name);
                        StyleSpan style = new StyleSpan(TypefaceStyle.Bold);
                        // The bold span covers the full name, from index 0 to its length; rows
                        // without a name show the created date in plain text.
                        spannable.SetSpan(style, 0, spannable.Length(), SpanTypes.ExclusiveExclusive);

                        // 太字
                        vh.Date.SetText(spannable, TextView.BufferType.Spannable);
                    }
                    else
                    {
                        // 表示する Nameが設定されていなければ、更新日時を括弧()でくくって表示する
                        vh.Date.Text = "(" + item.Props.CreatedAt.ToString() + ")";
                    }
                    
                    // The line applied in NaviService gets a check mark and blue text on every row
                    // that shows it, whatever the click state.
                    if((NaviService.CurrentRefLine != null) && (item.PropsDocumentId == NaviService.CurrentRefLine.ModuleKey))
                    {
                        vh.Icon.SetImageResource(Resource.Drawable.check_mark);
                        vh.SetViewHolderTextColor(new Android.Graphics.Color(NaviFormActivity.GetColor(Resource.Color.text_blue)));
                    }
                    else
                    {
                        vh.Icon.SetImageResource(Resource.Drawable.check_blank);
                        vh.SetViewHolderTextColor(new Android.Graphics.Color(NaviFormActivity.GetColor(Resource.Color.main_navi_text_color)));
                    }

                    // Background rule: the clicked row is red; with no clicked row, the applied
                    // line's row is red; otherwise rows use the base colour. For example, after a
                    // filter change ClickedPosition is -1, so the applied row stays red.
                    if(position == ClickedPosition)
                    {
                        // クリックされているときは、白っぽくする
                        vh.View.SetBackgroundColor(new Android.Graphics.Color(NaviFormActivity.GetColor(Resource.Color.list_red)));
                    }
                    else if(ClickedPosition < 0)
                    {
                        // クリックされた状態から、フィルタリング条件を変更した時に、リストをリフレッシュしているが同じ箇所
                        if ((NaviService.CurrentRefLine != null) && (item.PropsDocumentId == NaviService.CurrentRefLine.ModuleKey))
                        {
                            vh.View.SetBackgroundColor(new Android.Graphics.Color(NaviFormActivity.GetColor(Resource.Color.list_red)));
                        }
                        else
                        {
                            vh.View.SetBackgroundColor(new Android.Graphics.Color(NaviFormActivity.GetColor(Resource.Color.list_base)));
                        }
                    }
                    else
                    {
                        vh.View.SetBackgroundColor(new Android.Graphics.Color(NaviFormActivity.GetColor(Resource.Color.list_base)));
                    }
                    
                    FirestoreService.FieldItemDocuments fieldItem;
                    // The field reference is matched against cached field documents by
                    // DocumentPath. A missing reference, an unknown path or an empty name all show
                    // NoFieldName.
                    if (item != null && item.Props.FieldItemPropsRef != null)
                    {
                        fieldItem = NaviService.FirestoreService.CachedFieldItemDocuments.Where(fieldItem => fieldItem.Props.DocumentPath == item.Props.FieldItemPropsRef).FirstOrDefault();
                        if (fieldItem != null && !string.IsNullOrEmpty(fieldItem.Props.Name))
                        {
                            vh.Field.Text = fieldItem.Props.Name;
                        }
                        else
                        {
                            vh.Field.Text = NoFieldName;
                        }
                    }
                    else
                    {
                        vh.Field.Text = NoFieldName;
                    }

                    // The type label comes from GetRefLineTypeText.
                    vh.Type.Text = GetRefLineTypeText(item.Props.RefLineType);

                    switch(NaviService.NaviSettings.BasicSettings.GeodeticSystem)
                    {
                        case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.utm:
                            // UTM shows the trimmed direction as stored, with four decimals; for
                            // example 12.3456789 is shown as 12.3457.
                            vh.Direction.Text = string.Format("{0:0.0000}", item.Props.TrimmedRefDirection);
                            // jgd2000（平面直角座標系）の場合は、
                            // 指定方位角＋偏角の角度で表示される
                            break;
                        case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.wgs84:
                            // WGS84 converts the trimmed direction using the line's minimum shape
                            // point. A missing point becomes a zero point with an empty zone
                            // string.
                            var utmPoint = new Aid.GeoInfo.UtmPoint(item.Props.ShapeMinUtmPoint?.X ?? 0, item.Props.ShapeMinUtmPoint?.Y ?? 0, item.Props.ShapeMinUtmPoint?.Z ?? 0, new GeoInfo.UtmZone(item.Props.ShapeMinUtmPoint?.UtmZone ?? string.Empty));
                            vh.Direction.Text = string.Format("{0:0.0000}", DirectionUtility.CalDirectionWgs84((float)item.Props.TrimmedRefDirection, utmPoint));
                            // wgs接続（地理座標系）の場合は、
                            // 北を０・時計まわり（360度）という定義
                            break;
                    }
                    // Length text and unit both come from the navigation settings, so they follow
                    // the user's distance unit.
                    vh.Length.Text = NaviService.NaviSettings.GetDistanceValueTextFrom(item.Props.Length);
                    vh.LengthUnit.Text = NaviService.NaviSettings.GetDistanceUnitText(item.Props.Length);
                    
                    // Straight rows show the direction and hide the length; curved and
                    // front-marker rows show the length and hide the direction.
                    if (item.Props.RefLineType == RefLineItemPropsDocument.RefLineTypeEnum.Straight)
                    {
                        vh.Slash1.Visibility = ViewStates.Visible; 
                        vh.Direction.Visibility = ViewStates.Visible; 
                        vh.DirectionUnit.Visibility = ViewStates.Visible;

                        vh.Slash3.Visibility = ViewStates.Gone;
                        vh.Length.Visibility = ViewStates.Gone;
                        vh.LengthTitle.Visibility = ViewStates.Gone;
                        vh.LengthUnit.Visibility = ViewStates.Gone;
                    }
                    // 曲線
                    else if (item.Props.RefLineType == RefLineItemPropsDocument.RefLineTypeEnum.Curved)
                    {
                        vh.Slash1.Visibility = ViewStates.Gone;
                        vh.Direction.Visibility = ViewStates.Gone;
                        vh.DirectionUnit.Visibility = ViewStates.Gone;

                        vh.Slash3.Visibility = ViewStates.Visible;
                        vh.Length.Visibility = ViewStates.Visible;
                        vh.LengthTitle.Visibility = ViewStates.Visible;
                        vh.LengthUnit.Visibility = ViewStates.Visible;
                    }
                    // 先端軌跡
                    else if (item.Props.RefLineType == RefLineItemPropsDocument.RefLineTypeEnum.FrontMarker)
                    {
                        vh.Slash1.Visibility = ViewStates.Gone;
                        vh.Direction.Visibility = ViewStates.Gone;
                        vh.DirectionUnit.Visibility = ViewStates.Gone;

                        vh.Slash3.Visibility = ViewStates.Visible;
                        vh.Length.Visibility = ViewStates.Visible;
                        vh.LengthTitle.Visibility = ViewStates.Visible;
                        vh.LengthUnit.Visibility = ViewStates.Visible;
                    }
                }

                if (isInitialBind)
                {
                    // Tapping a row marks it clicked at once and redraws the list, while the line
                    // itself is rebuilt in the background and Click is raised later.
                    vh.View.Click += (sender, e) =>
                    {
                        if(Click!=null)
                        {
                            // 一覧のソート条件で指定している情報は、末尾ドキュメント
                            // 末尾ドキュメントが欲しいとき（GeoInfo）
                            var refLineItem = NaviService.FirestoreService.CachedRefLineItemDocuments.Where(item => item.Props.Id == vh.BoundString).FirstOrDefault();
                            if (refLineItem != null)
                            {
                                // The document-to-geometry conversion is awaited off the UI
                                // thread; its results reach the UI only through RunOnUiThread.
                                Task.Run(async () =>
                                {
                                    var geoInfoModule = await AgriBusNaviFirestoreUtility.ConvertToGeoInfoModuleFromRefLinteItemDocuments(refLineItem);
                                    // A null module or an empty shape means there is nothing to
                                    // draw, so a toast is shown and Click is not raised.
                                    if((geoInfoModule == null)|| (geoInfoModule.Shape.Count == 0))
                                    {
                                      NaviFormActivity.RunOnUiThread(() => NaviService.ShowToastMsg(NaviFormActivity.GetString(Resource.String.Save_Break)));
                                    }
                                    else
                                    {
                                        // 指定方位角と偏角を持つ点が直線、基準点が一つの点が曲線、始点と終点の２点を持つ持つ線が先端軌跡

                                        // 末尾ドキュメントから、その時に利用していた情報を復元させる必要がある一連のコード
                                        var refLine = new RefLineItem(geoInfoModule, NaviService.GetConnectUsername(), refLineItem.Props.SessionId, refLineItem.PropsDocumentId, (float)refLineItem.Props.GuidanceInterval, false);
                                        // The start and end indexes, type, direction, trims and
                                        // interval are copied from the props onto the rebuilt
                                        // line.
                                        refLine.RefLineStartIndex = refLineItem.Props.RefLineStartIndex;
                                        refLine.RefLineEndIndex = refLineItem.Props.RefLineEndIndex;

                                        // ガイドラインの基準線　Enumの基本はジオメトリックだから、int　→　列挙型　でキャストしている
                                        refLine.RefLineType = (RefLineItem.RefLineTypeEnum)Enum.ToObject(typeof(RefLineItem.RefLineTypeEnum), (int)refLineItem.Props.RefLineType);
                                        refLine.RefDirection = (float)refLineItem.Props.RefDirection;
                                        refLine.RefDirectionTrim = (float)refLineItem.Props.RefDirectionTrim;
                                        refLine.RefPointTrim = refLineItem.Props.RefPointTrim;
                                        refLine.GuidanceInterval = (float)refLineItem.Props.GuidanceInterval;

                                        // CurrentRefLine is updated on the background thread
                                        // before Click runs, so a delete made right after a tap
                                        // compares against this line.
                                        this.CurrentRefLine = refLine;
                                        NaviFormActivity.RunOnUiThread(() => Click?.Invoke(this, new GeoInfoItemEventArgs(refLine, -1))); // cell clickedボタンで末尾ドキュメントのIDが飛ぶ
                                    }
                                });


                                // LayoutPosition is read when the tap happens, so the highlight
                                // lands on the tapped row even if the background task has not
                                // finished.
                                ClickedPosition = vh.LayoutPosition;
                                NotifyDataSetChanged();
                            }

                        }
                        }; // end vh.View.Click


                    // The edit icon opens a name and caption editor for the row's cached document;
                    // like the row tap, it does nothing when no Click handler is attached.
                    vh.EditIcon.Click += (sender, e) =>
                    {
                        if (Click != null)
                        {
                            var refLineItem = NaviService.FirestoreService.CachedRefLineItemDocuments.Where(item => item.Props.Id == vh.BoundString).FirstOrDefault();
                            if (refLineItem != null)
                            {
                                // タイトルのテキストを
                                //「詳細報告の編集画面を出力する」ためで、その元情報がdateView.Textであり、編集画面自体の見出しにもなる
                                var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(NaviFormActivity);
                                View view = ((LayoutInflater)NaviFormActivity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.ref_dialog, null);

                                var edittext1 = view.FindViewById<TextView>(Resource.Id.ref_dialog_name);
                                var edittext2 = view.FindViewById<TextView>(Resource.Id.ref_dialog_caption);
                                edittext1.Hint = NaviFormActivity.GetString(Resource.String.name);
                                edittext2.Hint = NaviFormActivity.GetString(Resource.String.caption);
                                // Both fields start from the stored values, with null or empty
                                // shown as empty text, and the dialog title copies the row's
                                // displayed name or date.
                                edittext1.Text = string.IsNullOrEmpty(refLineItem.Props.Name) ? string.Empty : refLineItem.Props.Name;
                                edittext2.Text = string.IsNullOrEmpty(refLineItem.Props.Caption) ? string.Empty : refLineItem.Props.Caption;

                                builder.SetTitle(vh.Date.Text);
                                builder.SetView(view);

                                // okボタンの記述
                                builder.SetPositiveButton(Android.Resource.String.Ok, (dsender, de) => {
                                    // Writes the edited text to Firestore and the shared cache;
                                    // the adapter's copy holds the same document objects, so the
                                    // refreshed row shows the new name.
                                    SetNameAndCaption(refLineItem, edittext1.Text, edittext2.Text);
                                    NotifyDataSetChanged();

                                });
                                // キャンセルボタンの記述
                                builder.SetNegativeButton(Android.Resource.String.Cancel, (dsender, de) => { });
                                builder.Show();
                            }
                        }
                    }; // end vh.EditIcon.Click

                } // end of isInitialBind
            }

            #endregion


            #region // リストの構成要素を記述する箇所

            /// <summary>
            /// Reports 0 rows on the None and Free plans, so those users see an empty list; other
            /// plans list every entry in the adapter's copy.
            /// </summary>
            public override int ItemCount
            {
                get
                {
                    int count = 0;
                    switch (NaviService.AccountManager.MyPlan)
                    {
                        case PlanEnum.None:
                        case PlanEnum.Free:
                            return 0;
                        case PlanEnum.Standard:
                        default:
                            try
                            {
                                if (this.CashedRefLineItems != null)
                                {
                                    count = this.CashedRefLineItems.Count;
                                }
                                else
                                {
                                    count = 0;
                                }
                            }
                            catch (NullReferenceException e)
                            {
                                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                            }
                            break;
                    }

                    return count;
                }
            }

            #endregion

            #region // このクラスに定義されたprivateなメソッド

            /// <summary>
            /// Returns the index of the first entry whose document id or OldGeoInfoKey equals the
            /// key; positions index the sorted and filtered copy.
            /// </summary>
            public int GetPositionFromRefLineItem(string key)
            {
                foreach (var item in CashedRefLineItems)
                {
                    // The match is made on the document id or on OldGeoInfoKey. If nothing
                    // matches, position 0 is returned.
                    if (item.PropsDocumentId == key || item.Props.OldGeoInfoKey == key)
                    {
                        return CashedRefLineItems.IndexOf(item);
                    }
                }
                return 0;
            }
            /// <summary>
            /// Returns the entry at the position, or null when the list is null or the position is
            /// at or past its end.
            /// </summary>
            private FirestoreService.RefLineItemDocuments GetRefLineItemFrom(int position)
            {
                FirestoreService.RefLineItemDocuments docment = null;

                if (this.CashedRefLineItems != null)
                {
                    if (position < this.CashedRefLineItems.Count)
                    {
                        docment = this.CashedRefLineItems[position];
                    }
                }

                return docment;
            }
            /// <summary>
            /// Adds the id of every row in the filtered copy to the selection, skipping ids that
            /// are already selected, then redraws the rows.
            /// </summary>
            public void SelectAll()
            {
                var keyList = SelectedItemKeyList;

                foreach (var item in CashedRefLineItems)
                {
                    if (!keyList.Contains(item.PropsDocumentId))
                    {
                        keyList.Add(item.PropsDocumentId);
                    }
                }

                NotifyDataSetChanged();
            }
            /// <summary>
            /// Asks for confirmation and deletes every selected line, unless the selection includes
            /// the line applied in NaviService; in that case a toast is shown and nothing is
            /// deleted.
            /// </summary>
            public void DeleteSelectionItems()
            {
                if (0 < NumOfSelectedItems)
                {
                    var builder = new AlertDialog.Builder(NaviFormActivity, Resource.Style.AgriBusDialog);
                    builder.SetTitle(NaviFormActivity.GetString(Resource.String.geoinfo_list_dialog_deleting));
                    builder.SetMessage(string.Format(NaviFormActivity.GetString(Resource.String.geoinfo_list_dialog_are_you_sure_to_delete_x_item), NumOfSelectedItems));

                    // okボタンの記述
                    builder.SetPositiveButton(Android.Resource.String.Ok, (dsender, de) => {
                        var keyList = SelectedItemKeyList;

                        // Stays true only when no selected key equals the applied line's
                        // ModuleKey; a single match stops the whole delete.
                        bool inUse = true;
                        foreach (var key in keyList)
                        {
                            if (key == NaviService.CurrentRefLine?.ModuleKey)
                            {
                                inUse = false;
                                NaviService.ShowToastMsg(NaviFormActivity.GetString(Resource.String.M1006_Apply_refline_fail));
                                break;
                            }
                        }

                        if (inUse)
                        {
                            foreach (var key in keyList)
                            {
                                // Each deleted document is removed from Firestore, from the shared
                                // cache and from the adapter's copy, so all three stay in step.
                                var item = NaviService.FirestoreService.CachedRefLineItemDocuments.Where(documents => documents.PropsDocumentId == key).FirstOrDefault();
                                if (item != null)
                                {
                                    var dRef = item.Props.GetDocumentReference("v1");
                                    NaviService.FirestoreService.DeleteDocument(dRef, true);
                                    NaviService.FirestoreService.CachedRefLineItemDocuments.Remove(item);
                                    CashedRefLineItems.Remove(item);
                                }
                            }
                            // When the line the adapter held as current was deleted, it is cleared
                            // and DeleteCurrentRefLine is raised so the fragment unsets its
                            // preview; otherwise only DeleteRefLine is raised.
                            if (keyList.Contains(CurrentRefLine?.ModuleKey))
                            {
                                CurrentRefLine = null;

                                // 選択行のハイライトが効かなくなるため
                                DeleteCurrentRefLine?.Invoke(this, EventArgs.Empty);
                            }
                            else
                            {
                                DeleteRefLine?.Invoke(this, EventArgs.Empty);
                            }
                            // The selection is cleared after deleting, so the deleted ids cannot
                            // be counted again.
                            SelectedItemKeyList.Clear();
                            NotifyDataSetChanged();
                        }
                        // Screen settings are resumed on OK, whether or not anything was deleted,
                        // and on Cancel.
                        this.NaviFormActivity.ResumeScreenSettings();
                    });

                    // キャンセルボタンの記述
                    builder.SetNegativeButton(Android.Resource.String.Cancel, (dsender, de) => {
                        this.NaviFormActivity.ResumeScreenSettings();
                    });
                    builder.Show();
                }
                else
                {
                    // With nothing selected, only a toast explains that the selection is empty.
                    NaviService.ShowToastMsg(NaviFormActivity.GetString(Resource.String.geoinfo_list_dialog_EmptySelect));
                }
            }

            // ダイアログ表示時に、ダイアログのボタンで切り替えられる並び替えを記述する
            public void SetOrderBy(OrderByEnum order, FilteredRefLineType refLineType, bool isNamed, bool insideField)
            {
                // 全データを、一度表示のソートしていて見やすくする記入
                var sortedItems = new List<FirestoreService.RefLineItemDocuments>(NaviService.FirestoreService.CachedRefLineItemDocuments);

                switch (order)
                {
                    case OrderByEnum.CreatedAt:
                        sortedItems = sortedItems.OrderByDescending(item => item.Props.CreatedAt).ToList();
                        break;
                    case OrderByEnum.UpdatedAt:
                        sortedItems = sortedItems.OrderByDescending(item => item.Props.UpdatedAt).ToList();
                        
                        break;
                    case OrderByEnum.Name:
                        // Named lines sort as DateTime.MaxValue and so come first, in alphabetical
                        // order; unnamed lines follow, newest created first.
                        sortedItems = sortedItems.OrderByDescending(item => string.IsNullOrEmpty(item.Props.Name) ? item.Props.CreatedAt : DateTime.MaxValue).ThenBy(item => item.Props.Name).ToList();
                        
                        break;
                    case OrderByEnum.NearBy:
                        double currentLat = 0, currentLon = 0;
                        LatLonPoint latLonPoint = NaviService.CurrentGnssStatus.LatLonPoint;
                        // A zero latitude or longitude from the current GNSS status is treated as
                        // no fix, and the first location received is used instead.
                        if (latLonPoint.Lat == 0 || latLonPoint.Lon == 0)
                        {
                            // 呼出時はolGnssStatusでの取得を試行したけれど、訳の分からない経度・緯度が返ってくるから、緯度で場所を判定する文字は
                            // 母艦ではない座標になっているLatLonPointを使わず、端末にGNSSを接続して、最後に位置情報を受け取ってから実施する
                            // 最後に位置情報を受け取った時点の緯度・経度にピンをつける
                            currentLat = NaviService.FirstLocation.ToLatLonPoint().Lat;
                            currentLon = NaviService.FirstLocation.ToLatLonPoint().Lon;
                        }
                        else
                        {
                            // 表示用
                            currentLat = latLonPoint.Lat;
                            currentLon = latLonPoint.Lon;
                        }

                        // The sort runs only when both coordinates are positive, otherwise the
                        // cache order is kept. Example: at 35.0,139.0, a line starting at
                        // 35.1,139.2 scores 0.01 plus 0.04, which is 0.05.
                        if(currentLat > 0 && currentLon > 0)
                        {
                            sortedItems = sortedItems.OrderBy(item => Math.Pow((currentLat - (item.Props.ShapeMinUtmPoint?.ToLatLonPoint().Lat ?? 0)), 2) + Math.Pow((currentLon - (item.Props.ShapeMinUtmPoint?.ToLatLonPoint().Lon ?? 0)), 2)).ToList();
                        }
                        break;
                }

                #region // 選択した項目が、種別のラジオボタンで種類ごとに異なる項目のみに絞っている
                switch (refLineType)
                {
                    case FilteredRefLineType.Both:
                        break;
                    case FilteredRefLineType.Straight:
                        // Straight and Curved keep only exact matches, so front-marker lines are
                        // listed only under Both.
                        sortedItems = sortedItems.Where(item => item.Props.RefLineType == RefLineItemPropsDocument.RefLineTypeEnum.Straight).ToList();
                        break;
                    case FilteredRefLineType.Curved:
                        sortedItems = sortedItems.Where(item => item.Props.RefLineType == RefLineItemPropsDocument.RefLineTypeEnum.Curved).ToList();
                        break;
                }
                #endregion

                if (isNamed)
                {
                    sortedItems = sortedItems.Where(item => !string.IsNullOrEmpty(item.Props.Name)).ToList();
                }

                // 選択中の場内に該当するデータのみ抽出する
                if (insideField)
                {
                    var processField = NaviService.CurrentField;
                    if (processField != null)
                    {
                        // Keeps lines whose field reference contains the current field's key;
                        // lines without a reference are dropped. With no current field, this
                        // filter does nothing.
                        sortedItems = sortedItems.Where(item => item.Props.FieldItemPropsRef?.Contains(processField.Key) ?? false).ToList();
                    }
                }
                // The list is replaced as a whole and then redrawn, so positions held before this
                // call, such as ClickedPosition, may now point to another row.
                this.CashedRefLineItems = sortedItems.ToList(); 
                NotifyDataSetChanged();

            }

            // ダイアログの名称の編集を、『ダイアログでのOKボタンが押されたとき』実行するように記述する
            private void SetNameAndCaption(FirestoreService.RefLineItemDocuments refLineItemDocuments, string name, string caption)
            {
                // Writes name, caption and a fresh updated_at to the props document, then copies
                // name and caption into the matching shared cache entries. The cached UpdatedAt is
                // left unchanged.
                if (refLineItemDocuments != null)
                {
                    
                    var dRef = refLineItemDocuments.GetPropsDocumentReference("v1");
                        var values = new Dictionary<string, Java.Lang.Object>()
                        {
                            { "name",  name},
                            { "caption",  caption},
                            { "updated_at", AidAgriBusConnect.FirestoreUtility.GetJavaDate(DateTime.Now) }
                        };
                        NaviService.FirestoreService.UpdateDocument(dRef, values, false);
                    NaviService.FirestoreService.CachedRefLineItemDocuments.ForEach(documents =>
                        {
                            if (documents.Props.Id == refLineItemDocuments.PropsDocumentId)
                            {
                                documents.Props.Name = name;
                                documents.Props.Caption = caption;
                            }
                        });
                }
            }
            #endregion

            #region // 実線モードの感度調整にあたるアダプターで表示させている『リスト』の構成要素に呼ばれる定義
            /// <summary>
            /// Holds the row's views, looked up once per holder; the adapter shows and hides the
            /// direction and length groups for each line type.
            /// </summary>
            public class RefLineDetailViewHolder : RecyclerViewHolder
            {
                public ImageView Icon { get; private set; }
                public ImageView EditIcon { get; private set; }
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

                public RefLineDetailViewHolder(View item) : base(item)
                {
                    // ダイアログに表示される情報のうち、リストで構成される『表示の見た目』に紐づいている内容
                    Icon = item.FindViewById<ImageView>(Resource.Id.refLine_icon);
                    this.EditIcon = item.FindViewById<ImageView>(Resource.Id.refLine_editButton);
                    this.Date = item.FindViewById<TextView>(Resource.Id.refLine_text_date);
                    this.Field = item.FindViewById<TextView>(Resource.Id.refLine_text_field);
                    this.Type = item.FindViewById<TextView>(Resource.Id.refLine_text_type);
                    this.Slash1 = item.FindViewById<TextView>(Resource.Id.refLine_slash1);
                    this.Direction = item.FindViewById<TextView>(Resource.Id.refLine_text_direction);
                    this.DirectionUnit = item.FindViewById<TextView>(Resource.Id.refLine_unit_direction);
                    this.Slash3 = item.FindViewById<TextView>(Resource.Id.refLine_slash3);
                    this.LengthTitle = item.FindViewById<TextView>(Resource.Id.refLine_title_length);
                    this.Length = item.FindViewById<TextView>(Resource.Id.refLine_text_length);
                    this.LengthUnit = item.FindViewById<TextView>(Resource.Id.refLine_unit_length);
                }

                /// <summary>
                /// Applies one colour to every TextView on the row, which is how the applied line's
                /// row turns blue and the others return to the normal text colour.
                /// </summary>
                public void SetViewHolderTextColor(Color color)
                {
                    this.Date.SetTextColor(color);
                    this.Field.SetTextColor(color);
                    this.Type.SetTextColor(color);
                    this.Slash1.SetTextColor(color);
                    this.Direction.SetTextColor(color);
                    this.DirectionUnit.SetTextColor(color);
                    this.Slash3.SetTextColor(color);
                    this.LengthTitle.SetTextColor(color);
                    this.Length.SetTextColor(color);
                    this.LengthUnit.SetTextColor(color);
                }
            }
            #endregion
        }
        #endregion

        #endregion
    }
}
