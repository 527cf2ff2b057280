/*
 * Drives the app's custom Android controls and checks what they show and report. Tests that need a
 * window start a bare HostActivity and make every view call inside OnMain, which runs the action
 * on the main looper and waits for it. An empty OnMain pass lets the work a click posted run
 * before the next checks. Controls that need no window are built on a plain Application and driven
 * directly.
 */
using Aid.AgriBusNavi;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Xunit;

namespace AgriBusNavi.Tests
{
    // The app's views and controls on the Android host stand-in, inflated from the app's own layouts.
    public class AndroidViewsTests
    {
        /// <summary>
        /// An empty activity that only gives the dialogs a fragment manager and the controls a
        /// context and window.
        /// </summary>
        private class HostActivity : AppCompatActivity
        {
        }

        /// <summary>
        /// Views may only be touched on the main looper; RunAndWait blocks the test thread until
        /// the action has run there, so anything it assigns can be read afterwards.
        /// </summary>
        private static void OnMain(System.Action action) => Looper.MainLooper.RunAndWait(action);

        private static HostActivity StartHost()
        {
            var application = new Application();
            application.StartActivity(new Intent(application, typeof(HostActivity)));
            HostActivity host = null;
            // Top is read inside OnMain, on the looper that runs the started activity's lifecycle,
            // rather than straight after StartActivity.
            OnMain(() => host = (HostActivity)ActivityThread.Top);
            return host;
        }

        [Fact]
        public void NumericalEditTextPicksItsValueInTheNumberPickerDialog()
        {
            var host = StartHost();
            NumericalEditText edit = null;
            OnMain(() =>
            {
                // With one digit after the point the dialog needs only the first fraction picker,
                // and the range of -180 to 180 takes a sign picker.
                edit = new NumericalEditText(host) { MinValue = -180f, MaxValue = 180f, NumberOfDigitsAfterPoint = 1, Unit = "deg" };
                edit.Value = -12.5f;
                host.SetContentView(edit);
                edit.PerformClick();
            });
            NumberPickerDialog dialog = null;
            // The click shows the dialog under the tag nameof(NumberPickerDialog), so the fragment
            // is looked up by that tag on a later pass.
            OnMain(() => dialog = (NumberPickerDialog)host.SupportFragmentManager.FindFragmentByTag(nameof(NumberPickerDialog)));
            OnMain(() =>
            {
                Assert.True(dialog.IsShowing);
                var sign = dialog.Dialog.FindViewById<NumberPicker>(Resource.Id.numberPicker_Sign);
                var integer = dialog.Dialog.FindViewById<NumberPicker>(Resource.Id.numberPicker_Int);
                var unit = dialog.Dialog.FindViewById<TextView>(Resource.Id.textView_Unit);
                // The -12.5 set above is split across the pickers: sign index 0 for "-", integer
                // 12, first fraction digit 5, and the second fraction picker hidden because there
                // is only one digit after the point.
                Assert.Equal(new[] { "-", "+" }, sign.DisplayedValues);
                Assert.Equal(0, sign.Value);
                Assert.Equal(12, integer.Value);
                Assert.Equal(5, dialog.Dialog.FindViewById<NumberPicker>(Resource.Id.numberPicker_Float_1).Value);
                Assert.Equal(ViewStates.Gone, dialog.Dialog.FindViewById<NumberPicker>(Resource.Id.numberPicker_Float_2).Visibility);
                Assert.Equal("deg", unit.Text);
                Assert.Equal(ViewStates.Visible, unit.Visibility);

                // Sign index 1 is "+"; after the positive button the asserts expect +30.5, with
                // the tenth of 5 carried over unchanged.
                sign.Scroll(1);
                integer.Scroll(30);
                ((AndroidX.AppCompat.App.AlertDialog)dialog.Dialog).GetButton((int)DialogButtonType.Positive).PerformClick();
            });
            // An empty pass lets the value write-back and the dismissal that the click posted run
            // before they are checked.
            OnMain(() => { });
            OnMain(() =>
            {
                Assert.Equal(30.5f, edit.Value);
                Assert.False(dialog.IsAdded);
            });
        }

        [Fact]
        public void ProgressDialogShowsItsMessageOnlyWhenItHasOneAndCloses()
        {
            var host = StartHost();
            var withMessage = new CustomProgressDialogFragment();
            var withoutMessage = new CustomProgressDialogFragment();
            OnMain(() =>
            {
                // Only the first dialog gets a message, so the second one shows how the layout
                // looks with none.
                withMessage.SetMessage("Saving");
                withMessage.Show(host.SupportFragmentManager, "with");
                withoutMessage.Show(host.SupportFragmentManager, "without");
            });
            OnMain(() =>
            {
                var message = withMessage.View.FindViewById<TextView>(Resource.Id.TextView_Message);
                Assert.Equal("Saving", message.Text);
                Assert.Equal(ViewStates.Visible, message.Visibility);
                // With no message the text view is Gone rather than empty, so it takes no space.
                Assert.Equal(ViewStates.Gone, withoutMessage.View.FindViewById<TextView>(Resource.Id.TextView_Message).Visibility);

                withMessage.View.FindViewById<Button>(Resource.Id.Button_ProgressClose).PerformClick();
            });
            // The close click dismisses through the looper, so one empty pass comes before the
            // check.
            OnMain(() => { });
            OnMain(() =>
            {
                Assert.False(withMessage.IsAdded);
                // Closing one progress dialog leaves the other one showing.
                Assert.True(withoutMessage.IsShowing);
            });
        }

        [Fact]
        public void CompassHeadingWrapsIntoOneTurn()
        {
            var compass = new CompassView(new Application());
            // Headings are brought into 0 to 360: -90 + 360 gives 270, and 725 - 2 × 360 gives 5.
            compass.Heading = -90f;
            Assert.Equal(270f, compass.Heading);
            compass.Heading = 725f;
            Assert.Equal(5f, compass.Heading);
        }

        [Fact]
        public void SlideButtonFollowsTheTouchAndSnapsToTheNearerSide()
        {
            var button = new SlideButton(new Application());
            // A width of 400 puts the middle at x = 200, which decides the side a release snaps
            // to.
            button.Layout(0, 0, 400, 100);

            // A touch at x = 300, to the right of the middle, already reports Right.
            button.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 300f, 50f, 0));
            Assert.Equal(SlideButton.ButtonState.Right, button.State);
            // A drag to 900, beyond the 400 width, still ends on Right when released.
            button.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Move, 900f, 50f, 0));
            button.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, 900f, 50f, 0));
            Assert.Equal(SlideButton.ButtonState.Right, button.State);

            // Released at 120, left of the middle at 200, the button snaps Left.
            button.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Move, 120f, 50f, 0));
            button.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, 120f, 50f, 0));
            Assert.Equal(SlideButton.ButtonState.Left, button.State);
        }

        [Fact]
        public void RawProgressBarShowsAndHidesWithItsProgressReset()
        {
            var bar = new RawProgressBar(new Application()) { ProgressPercentage = 40f };
            bar.Show();
            Assert.Equal(ViewStates.Visible, bar.Visibility);
            Assert.Equal(40f, bar.ProgressPercentage);
            bar.Hide();
            // Hide makes the bar Invisible rather than Gone and sets the progress back to 0, so
            // the next Show starts empty.
            Assert.Equal(ViewStates.Invisible, bar.Visibility);
            Assert.Equal(0f, bar.ProgressPercentage);
        }

        [Fact]
        public void ImageButtonHandlerShowsItsFaceAndClicksWhileBound()
        {
            var host = StartHost();
            Android.Graphics.Bitmap Face() => Android.Graphics.Bitmap.CreateBitmap(4, 4, Android.Graphics.Bitmap.Config.Argb8888);
            Android.Graphics.Bitmap normal = Face(), blank = Face();
            // Of the five bitmaps, the first is the face shown while bound and the fourth the one
            // left after Unbind; the asserts check them by reference.
            var handler = new ImageButtonHandler(host, normal, Face(), Face(), blank, Face());
            int clicks = 0;
            handler.Click += (sender, e) => clicks++;
            var button = new ImageView(host);

            handler.BindTo(button);
            Assert.Same(normal, ((Android.Graphics.Drawables.BitmapDrawable)button.Drawable).Bitmap);
            button.PerformClick();
            Assert.Equal(1, clicks);

            // After Unbind the view shows the blank face and its clicks no longer reach the
            // handler, so the count stays at 1.
            handler.Unbind();
            Assert.Same(blank, ((Android.Graphics.Drawables.BitmapDrawable)button.Drawable).Bitmap);
            button.PerformClick();
            Assert.Equal(1, clicks);
        }
    }
}
