/*
 * Runs the two-page onboarding flow. A ViewPager2 shows TermFragment and then GetStartedFragment,
 * a Next button advances from the first page, and the back key steps back one page. While alive,
 * the activity registers itself on the AgriBusNaviApplication. It sets Result.Ok and finishes in
 * three cases: when the last page is reached on Android below 6.0 or with every permission already
 * granted, when GetStartedFragment's button finds them granted, or when the permission request
 * with code 1 returns. Leaving from the first page with the back key reports Result.FirstUser
 * instead. TutorialVideoView is the VideoView subclass that TermFragment's layout uses.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager2.Adapter;
using AndroidX.ViewPager2.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Android.Graphics;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// SingleTask keeps at most one instance of this activity. KeyboardHidden is the only
    /// configuration change handled without recreating it.
    /// </summary>
    [Activity(Label = "AgriBus-NAVI", Icon = "@mipmap/icon", Theme = "@style/Aid.Theme.Splash", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden, ClearTaskOnLaunch = true, LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
    public class TutorialActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>
        /// Follows the adapter's page order: Welcome is position 0 and GetStarted is position 1.
        /// </summary>
        public enum TutorialPages
        {
            Welcome,
            GetStarted,
        }

        private AgriBusNaviApplication NaviApplication { get; set; }

        private AgriBusNaviService NaviService { get; set; }

        // チュートリアル用ビューページャ
        private ViewPager2 TutorialViewPager { get; set; }

        // チュートリアル用ボタン(左)
        private Button NextButton { get; set; }


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.tutorial_page);

            NaviApplication = (AgriBusNaviApplication)Application;
            NaviService = NaviApplication.NaviService;
            // Lets code that holds only the application reach this activity; OnDestroy clears it
            // again.
            NaviApplication.TutorialActivity = this;

            TutorialViewPager = FindViewById<ViewPager2>(Resource.Id.tutorial_page);
            TutorialViewPager.Adapter = new CardsPagerAdapter(this);

            // The callback forwards every page change to OnPageSelected, which is also where
            // reaching the last page can end the tutorial.
            TutorialViewPager.RegisterOnPageChangeCallback(new OnPageChangeCallback(this));

            NextButton = FindViewById<Button>(Resource.Id.btn_tutorial_page_next);

            // Nextボタン(左)を押したときの処理
            NextButton.Click += (sender, e) =>
            {
                GoToNextPage();
            };
        }

        /// <summary>
        /// Position 0 shows the Next button and position 1 hides it, because the last page has its
        /// own permission button.
        /// </summary>
        public void OnPageSelected(int position)
        {
            switch (position)
            {
                case 0:
                    NextButton.Visibility = ViewStates.Visible;
                    break;
                case 1:
                    NextButton.Visibility = ViewStates.Invisible;
                    break;
            }

            // With two pages the last index is 1. Below API 23 runtime permissions do not apply,
            // so the permission page is skipped there, just as it is when every permission is
            // already granted.
            if (position == TutorialViewPager.Adapter.ItemCount - 1) // 最後のページへ移動した時
            {
                if ((int)Build.VERSION.SdkInt < 23) // Android 22以下は許可画面を表示しない
                {
                    GoToHomeActivity();
                }

                if (NaviApplication.IsGrantedAllPermission) // 許可画面を表示してすでに許可済みだった場合
                {
                    GoToHomeActivity();
                }
            }
        }

        public void GoToNextPage()
        {
            // ViewPager2 clamps the index to the last page, so calling this on page 1 leaves the
            // pager where it is. The true argument animates the scroll.
            TutorialViewPager.SetCurrentItem(TutorialViewPager.CurrentItem + 1, true);
        }

        public void GoToHomeActivity()
        {
            // Result.Ok tells the activity that receives this result that the tutorial is
            // complete; OnBackPressed sets Result.FirstUser, which keeps the two exits apart.
            SetResult(Result.Ok);
            Finish();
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
            // Cleared before base.OnDestroy, so the application stops returning a destroyed
            // activity.
            NaviApplication.TutorialActivity = null;

            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            int currentPosition = TutorialViewPager.CurrentItem;
            // On page 1, back returns to page 0 instead of leaving. Only on page 0 is the activity
            // closed, with Result.FirstUser set before the default back handling finishes it.
            if (currentPosition != 0)
            {
                TutorialViewPager.SetCurrentItem(currentPosition - 1, true);
            }
            else
            {
                SetResult(Result.FirstUser);

                base.OnBackPressed();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // grantResults are not checked, so request code 1 ends the tutorial whether or not the
            // user allowed the permissions. Other request codes are ignored.
            if (requestCode == 1) // 位置情報の許可を与えた場合
            {
                GoToHomeActivity();
            }
        }

        // TOOLS用サインイン画面へ遷移する
        public void StartSignInActivity()
        {
            Intent intent = new Intent(this, typeof(SignInActivity)); //遷移先の指定
            // The caller extra tells SignInActivity which screen launched it.
            intent.PutExtra("caller", "TutorialActivity");
            StartActivity(intent);

        }

        /// <summary>
        /// Both fragments are created once, in the constructor. CreateFragment returns those same
        /// instances by position, so ItemCount is 2.
        /// </summary>
        private class CardsPagerAdapter : FragmentStateAdapter
        {
            private List<AndroidX.Fragment.App.Fragment> mCardsFragments { get; set; }

            public CardsPagerAdapter(FragmentActivity activity) : base(activity)
            {
                mCardsFragments = [];
                mCardsFragments.Add(new TermFragment());
                mCardsFragments.Add(new GetStartedFragment());
            }

            public override int ItemCount => mCardsFragments.Count;

            public override AndroidX.Fragment.App.Fragment CreateFragment(int position)
            {
                return mCardsFragments[position];
            }
        }

        /// <summary>
        /// Adapts ViewPager2's callback class to this activity and holds the activity reference
        /// while the callback stays registered.
        /// </summary>
        private class OnPageChangeCallback(TutorialActivity activity) : ViewPager2.OnPageChangeCallback
        {
            private readonly TutorialActivity TutorialActivity = activity;

            public override void OnPageSelected(int position)
            {
                TutorialActivity.OnPageSelected(position);
            }
        }
    }

    public class TutorialVideoView : VideoView
    {
        public TutorialVideoView(Context context) : base(context)
        {
            Initialize();
        }

        public TutorialVideoView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public TutorialVideoView(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            //初期化の処理
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            //レイアウト展開後に呼ばれる
        }

        // VideoViewのサイズとビデオ画面のサイズの縦横の値の比。
        private float ratio = 0f;

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            // ratio is the spec height divided by the spec width. It is set only when both sizes
            // are nonzero and the space is wider than tall; otherwise it is 0 and the base
            // measurement is kept.
            if (View.MeasureSpec.GetSize(heightMeasureSpec) != 0 && View.MeasureSpec.GetSize(widthMeasureSpec) != 0 && View.MeasureSpec.GetSize(heightMeasureSpec) < View.MeasureSpec.GetSize(widthMeasureSpec))
            {
                // VideoViewの縦横比を求める。
                ratio = (float)View.MeasureSpec.GetSize(heightMeasureSpec) / (float)View.MeasureSpec.GetSize(widthMeasureSpec);
            } else
            {
                ratio = 0;
            }

            // Resizing happens only when the base VideoView measured something other than the spec
            // sizes.
            if (MeasuredHeight != View.MeasureSpec.GetSize(heightMeasureSpec) || MeasuredWidth != View.MeasureSpec.GetSize(widthMeasureSpec))
            {
                if (ratio != 0)
                {
                    // 動画のアスペクト比より幅が広い場合は横幅を狭める。
                    if (ratio > 0.5627198f)
                    {
                        // When ratio is above the constant, the height stays at the larger of the
                        // spec and measured heights, and the width becomes that height divided by
                        // 0.5627198, truncated.
                        var originHeight = System.Math.Max(View.MeasureSpec.GetSize(heightMeasureSpec), MeasuredHeight);
                        var changeWidth = (int)(originHeight / 0.5627198f);
                        SetMeasuredDimension(changeWidth, originHeight);
                    } else // 高さが足りない場合は横幅を拡充。
                    {
                        // Example: a 1000 x 500 spec gives ratio 0.5. With MeasuredWidth at most
                        // 1000, originWidth is 1000 and changeHeight is (int)(1000 * 0.5627198) =
                        // 562, so the view measures 1000 x 562.
                        var originWidth = System.Math.Max(View.MeasureSpec.GetSize(widthMeasureSpec), MeasuredWidth);
                        var changeHeight = (int)(originWidth * 0.5627198f);
                        SetMeasuredDimension(originWidth, changeHeight);
                    }
                }
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
        }
    }
}
