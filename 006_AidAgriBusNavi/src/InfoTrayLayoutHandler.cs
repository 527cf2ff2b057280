/*
 * Drives a small info tray layout with a title, a value, a unit and previous and next buttons that
 * cycle through five items. The constructor looks up the child views in the given root, wires the
 * buttons and fills the texts once. Each button press moves ItemIndex with wrap-around and
 * rewrites the texts. The title and unit are fixed, and only the value shows the current index.
 */
namespace Aid.AgriBusNavi
{
    using Android.Util;
    using Android.Views;
    using Android.Widget;

    public class InfoTrayLayoutHandler
    {
        private ViewGroup RootView 
        { 
            get; 
            set; 
        }
        
        private TextView TitileView 
        { 
            get; 
            set; 
        }

        private TextView ValueView 
        {
            get; 
            set;
        }

        private TextView UnitView
        {
            get;
            set;
        }

        private View PrevButton 
        { 
            get; 
            set; 
        }

        private View NextButton
        {
            get;
            set;
        }

        private int ItemIndex 
        {  
            get; 
            set;
        }

        public InfoTrayLayoutHandler (ViewGroup root)
        {
            this.RootView = root;
            this.Init();
        }

        private void Init()
        {
            // The root must contain all five IDs, or a lookup yields no view and the Click
            // subscriptions below cannot be made.
            this.TitileView  = this.RootView.FindViewById<TextView>(Resource.Id.InfoTrayItemTitle);
            this.ValueView   = this.RootView.FindViewById<TextView>(Resource.Id.InfoTrayItemValue);
            this.UnitView    = this.RootView.FindViewById<TextView>(Resource.Id.InfoTrayItemUnit);
            this.PrevButton  = this.RootView.FindViewById(Resource.Id.InfoTrayPrevButton);
            this.NextButton  = this.RootView.FindViewById(Resource.Id.InfoTrayNextButton);

            this.PrevButton.Click += (a, b) => this.ChangeItem(-1);
            this.NextButton.Click += (a, b) => this.ChangeItem(1);

            this.Update();
        }

        private void ChangeItem(int offset)
        {
            // Adding itemCount before % keeps the result in 0..4, because C# % keeps the sign of
            // the dividend. From 0 with offset -1: (0 - 1 + 5) % 5 = 4. From 4 with +1: 10 % 5 =
            // 0.
            int itemCount = 5;
            this.ItemIndex = (this.ItemIndex + offset + itemCount) % itemCount;
            this.Update();
        }

        public void SetVisivility(ViewStates visible)
        {
            this.RootView.Visibility = visible;
        }

        /// <summary>
        /// Only ValueView changes between items, showing the index itself.
        /// </summary>
        public void Update()
        {
            this.TitileView.Text = "テスト";
            this.ValueView.Text = $"{this.ItemIndex}";
            this.UnitView.Text = "km/h";
        }
    }
}
