/*
 * Binds a list of field documents to RecyclerView rows and turns taps into events that carry the
 * field's Id. OnCreateViewHolder inflates a row, and FieldViewHolder caches the row's child views.
 * OnBindViewHolder fills in the name and area, enables the edit button only for fields whose
 * SessionId is among the service's session ids, and shows the create-path button only when auto
 * drive is enabled. The adapter keeps the list reference it is given, so Add and Remove change the
 * caller's list too. None of these methods notify the RecyclerView of changes.
 */
using AgriBusNavi;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Preferences;
using Android.Provider;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Google.Android.Material.Dialog;
using static Android.Widget.AdapterView;
using static Android.Widget.AutoCompleteTextView;
using static System.Net.WebRequestMethods;
using Path = System.IO.Path;
using AndroidX.Core.View;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Aid.AgriBusNavi
{
    public class FieldRecyclerAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        /// <summary>
        /// The converted area value goes first and the unit text second, joined by one space.
        /// </summary>
        public const string FieldAreaFormatBase = "{0} {1}";
        public class FieldViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
        {
            /// <summary>
            /// Id of the field this holder currently shows. It stays null until the first bind,
            /// which is how OnBindViewHolder knows to attach the click handlers only once.
            /// </summary>
            public string Key;
            public View View;
            public TextView Name;
            public TextView AreaSize;
            public RelativeLayout EditButton;
            public RelativeLayout CreatePathButton;
            public ImageView PencilImage;

            /// <summary>
            /// Looks up the row's child views once, so binding does not search the layout again.
            /// The null-forgiving operators assume custom_row_field contains every one of these
            /// ids.
            /// </summary>
            public FieldViewHolder ( View view ) : base(view)
            {
                View = view;
                Name = view.FindViewById<TextView> ( Resource.Id.tvFieldName )!;
                AreaSize = view.FindViewById<TextView> ( Resource.Id.tvFieldAreaSize )!;
                EditButton = view.FindViewById<RelativeLayout>(Resource.Id.rlEdit )!;
                CreatePathButton = view.FindViewById<RelativeLayout> ( Resource.Id.rlCreatePathEdit )!;
                PencilImage = view.FindViewById<ImageView> ( Resource.Id.ivPencil )!;
            }
        }

        private Context? ParentContext { get; set; } = null;

        private AgriBusNaviService NaviService { get; set; } = null!;
        StorageManager StorageManager { get; set; } = null!;

        /// <summary>
        /// The same list object the caller passed in or later handed to Set. Its positions are the
        /// adapter positions.
        /// </summary>
        private List<FirestoreService.FieldItemDocuments> FieldItemDocumentList { get; set; } // 検索結果

        /// <summary>
        /// Each event's argument is the Id of the tapped row's field, read at the moment of the
        /// tap.
        /// </summary>
        public event EventHandler<string> ItemClick = null!;
        public event EventHandler<string> EditButtonClick = null!;
        public event EventHandler<string> CreatePathButtonClick = null!;

        public FieldRecyclerAdapter ( Context context, AgriBusNaviService naviService, List<FirestoreService.FieldItemDocuments> fieldItemDocumnetList )
        {
            ParentContext = context;
            NaviService = naviService;
            StorageManager = NaviService.StorageManager;
            FieldItemDocumentList = fieldItemDocumnetList;

        }

        /// <summary>
        /// 検索結果を更新する
        /// </summary>
        /// <param name="fieldItemDocuments"></param>
        public void Set ( List<FirestoreService.FieldItemDocuments> fieldItemDocuments )
        {
            FieldItemDocumentList = fieldItemDocuments;
        }

        /// <summary>
        /// 圃場アイテム追加
        /// </summary>
        /// <param name="fieldItem"></param>
        public void Add ( FirestoreService.FieldItemDocuments fieldItem )
        {
            // Contains uses the element type's equality, so an item equal to one already present
            // is skipped rather than shown twice.
            if ( !FieldItemDocumentList.Contains ( fieldItem ) )
            {
                FieldItemDocumentList.Add ( fieldItem );
            }
        }

        /// <summary>
        /// 圃場アイテム削除
        /// </summary>
        /// <param name="fieldItem"></param>
        public void Remove ( FirestoreService.FieldItemDocuments fieldItem )
        {
            // An item that is not in the list leaves the list unchanged.
            FieldItemDocumentList.Remove ( fieldItem );
        }

        /// <summary>
        /// 表示アイテム数
        /// </summary>
        public override int ItemCount
        {
            get { return FieldItemDocumentList.Count; }
        }

        /// <summary>
        /// アイテムのクリック
        /// </summary>
        /// <param name="key"></param>
        private void OnClick ( string key )
        {
            ItemClick?.Invoke ( this, key );

        }

        /// <summary>
        /// 編集ボタンのクリック
        /// </summary>
        /// <param name="key"></param>
        private void OnEditButtonClick ( string key )
        {
            EditButtonClick?.Invoke ( this, key );
        }

        private void OnCreatePathButtonClick ( string key )
        {
            CreatePathButtonClick?.Invoke ( this, key );
        }


        /// <summary>
        /// レイアウトの読み込んで、アイテムのレイアウトを生成する。
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="viewType"></param>
        /// <returns></returns>
        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder ( ViewGroup parent, int viewType )
        {
            // attachToRoot is false because RecyclerView adds the row to the parent itself. The
            // parent is still passed so the row's layout parameters are resolved against it.
            View itemView = LayoutInflater.From ( parent.Context )!.Inflate ( Resource.Layout.custom_row_field, parent, false )!;

            return new FieldViewHolder ( itemView );
        }

        /// <summary>
        /// holderに検索結果を入れて、レイアウトにbindする。
        /// </summary>
        /// <param name="holder"></param>
        /// <param name="position"></param>
        public override void OnBindViewHolder ( AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position )
        {
            FieldViewHolder vh = (FieldViewHolder)holder;
            // Recycled holders keep their Key from an earlier bind, so this is true only for a
            // freshly created holder.
            bool isFirstBind = vh.Key == null;


            var fieldItem = FieldItemDocumentList[  position ].Props;
            vh.Key = fieldItem.Id;
            vh.Name.Text = fieldItem.Name;
            // Editing is allowed only for a field whose SessionId appears in
            // FirestoreService.SessionIds. Otherwise the button is disabled and the grey pencil is
            // shown.
            var isSessionID = NaviService.FirestoreService.SessionIds.Contains(fieldItem.SessionId);
            vh.EditButton.Enabled = isSessionID;
            vh.PencilImage.SetImageResource ( isSessionID ? Resource.Drawable.icon_tray_pencil__64 : Resource.Drawable.icon_tray_pencil_grey__64 );
            // Both texts drop the sign of Area. For example, an Area of -1234.4 gives the meter
            // text "1234", so the row ends in "(1234 m²)".
            var unityArea = string.Format ( FieldAreaFormatBase, NaviService.NaviSettings.GetAreaValueTextFrom(Math.Abs(fieldItem.Area)), NaviService.NaviSettings.AreaUnitText );
            var meterArea = string.Format ( "{0:0}", Math.Abs(fieldItem.Area) );
            vh.AreaSize.Text = unityArea + " (" + meterArea + " m²)";
            // BasicSettings is assumed to be non-null here.
            if(NaviService.NaviSettings.BasicSettings!.AutoDriveEnabled)
            {
                vh.CreatePathButton.Visibility = ViewStates.Visible;
            }
            else
            {
                vh.CreatePathButton.Visibility = ViewStates.Gone;
            }

            // Handlers are added only once per holder because holders are rebound many times. Each
            // lambda reads vh.Key when tapped, so it reports the field bound most recently rather
            // than the first one.
            if ( isFirstBind)
            {
                vh.View.Click += ( sender, e ) =>
                {
                    OnClick ( vh.Key );
                };
                vh.EditButton.Click += ( sender, e ) =>
                {
                    OnEditButtonClick ( vh.Key );
                };
                vh.CreatePathButton.Click += ( sender, e ) =>
                {
                    OnCreatePathButtonClick ( vh.Key );
                };
            }
        }
    }
}
