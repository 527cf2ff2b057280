/*
 * Shows the first tutorial page: a looping video loaded from the app's raw resources, and terms
 * text whose phrases link to the terms-of-use and privacy-policy pages in the user's language.
 * OnCreateView wires up the video source and the links. OnResume starts playback and registers the
 * fragment as completion listener, and OnCompletion rewinds and restarts, so the video repeats
 * while the page is shown. CustomTransformFilter makes every matched phrase point at one fixed
 * address instead of at its own text.
 */
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Text.Method;
using Android.Text.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Java.Lang;
using Java.Util.Regex;
using System;

namespace Aid.AgriBusNavi
{
    public class TermFragment : AndroidX.Fragment.App.Fragment, MediaPlayer.IOnCompletionListener
    {
        /// <summary>
        /// One terms page and one privacy page per supported language; OnCreateView falls back to
        /// the English pair.
        /// </summary>
        public const string TermJa = @"https://www.navi-vendor.example/term/";
        public const string TermEn = @"https://www.navi-vendor.example/en/term/";
        public const string TermPt = @"https://www.navi-vendor.example/pt-br/term/";
        public const string TermPl = @"https://www.navi-vendor.example/pl/term/";
        public const string TermDe = @"https://www.navi-vendor.example/de/term/";
        public const string TermEs = @"https://www.navi-vendor.example/es/term/";
        public const string TermRu = @"https://www.navi-vendor.example/ru/term/";
        public const string PolicyJa = @"https://www.navi-vendor.example/contact/privacy/";
        public const string PolicyEn = @"https://www.navi-vendor.example/en/contact/privacy/";
        public const string PolicyPt = @"https://www.navi-vendor.example/pt-br/contact/privacy/";
        public const string PolicyPl = @"https://www.navi-vendor.example/pl/contact/privacy/";
        public const string PolicyDe = @"https://www.navi-vendor.example/de/contact/privacy/";
        public const string PolicyEs = @"https://www.navi-vendor.example/es/contact/privacy/";
        public const string PolicyRu = @"https://www.navi-vendor.example/ru/privacy/";

        // ビデオビュー
        public TutorialVideoView TutorialVideoView { get; set; }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_term, container, false);

            TutorialVideoView = (TutorialVideoView)view.FindViewById(Resource.Id.video_tutorial);

            //リソースからビデオをローディング
            string uriPath = "android.resource://" + Activity.PackageName + "/" + Resource.Raw.tutorial_movie.ToString();
            // An android.resource URI built from the package name and the raw resource id lets the
            // VideoView play the bundled file directly.
            Android.Net.Uri uri = Android.Net.Uri.Parse(uriPath);
            TutorialVideoView.SetVideoURI(uri);

            var textView1 = view.FindViewById<TextView>(Resource.Id.termfrag_termtext);
            var textView2 = view.FindViewById<TextView>(Resource.Id.termfrag_termtext2);
            textView1.Typeface = Typeface.Create(textView1.Typeface, TypefaceStyle.Bold);

            // The localized link phrases are compiled as regular expressions, so Linkify marks
            // every occurrence of each phrase in the second text view.
            Pattern pattern1 = Pattern.Compile(GetText(Resource.String.termCredit));
            Pattern pattern2 = Pattern.Compile(GetText(Resource.String.privacyPolicy));

            //ユーザーアプリの言語設定を確認
            var naviApp = (AgriBusNaviApplication)Activity.Application;
            var isJapanese = naviApp.IsJapanese;
            var isPortuguese = naviApp.IsPortuguese;
            var isPolish = naviApp.IsPolski;
            var isGerman = naviApp.IsDeutsch;
            var isSpanish = naviApp.IsEspanol;
            var isRussian = naviApp.IsRussian;
            // Flags are tested in a fixed order, so Japanese wins over any other flag that is set,
            // and English is used when none is set. For example, IsJapanese false, IsPortuguese
            // false and IsPolski true select the Polish pair.
            var termPath = isJapanese ? TermJa : isPortuguese ? TermPt : isPolish ? TermPl : isGerman ? TermDe : isSpanish ? TermEs : isRussian ? TermRu : TermEn;
            var policyPath = isJapanese ? PolicyJa : isPortuguese ? PolicyPt : isPolish ? PolicyPl : isGerman ? PolicyDe : isSpanish ? PolicyEs : isRussian ? PolicyRu : PolicyEn;

            // The transform filter ignores the matched text and returns the chosen address. That
            // address already starts with https:, so Linkify adds no scheme prefix.
            Linkify.AddLinks(textView2, pattern1, "https:", null, new CustomTransformFilter(termPath));
            Linkify.AddLinks(textView2, pattern2, "https:", null, new CustomTransformFilter(policyPath));

            // Without LinkMovementMethod the link spans are drawn, but taps on them do nothing.
            textView2.MovementMethod = LinkMovementMethod.Instance;
            return view;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Playback starts before the listener is set, and the listener is set again on every
            // resume.
            TutorialVideoView.Start();
            TutorialVideoView.SetOnCompletionListener(this);
        }

        public void OnCompletion(MediaPlayer mp)
        {
            // mp is the player that just finished; seeking to 0 and starting again makes the video
            // loop.
            mp.SeekTo(0);
            mp.Start();
        }

        private class CustomTransformFilter(string url) : Java.Lang.Object, Linkify.ITransformFilter
        {
            private readonly string url = url;

            public string TransformUrl(Matcher? match, string? url)
            {
                return this.url;
            }
        }
    }
}
