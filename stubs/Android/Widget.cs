// Stand-in for Android.Widget: widgets keep their text, checked state, progress and value where they
// can be read back, clamp as the platform does, and fire their change events and listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum ToastLength { Short = 0, Long = 1 }

	public enum Orientation { Horizontal = 0, Vertical = 1 }

	/// <summary>A toast only writes its text to the log.</summary>
	public class Toast : Java.Lang.Object
	{
		private readonly string _Text;
		private Toast(string text) { _Text = text; }
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
		public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId));
		public void Show() => Log.Info("Toast", _Text);
		public void Cancel() { }
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected FrameLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class LinearLayout : ViewGroup
	{
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
		}

		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal; }
		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
		protected LinearLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public Orientation Orientation { get; set; }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected RelativeLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
	}

	public class HorizontalScrollView : ScrollView
	{
		public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class TextView : View
	{
		public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

		private string _Text = "";

		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_Text = TextOf(context, attrs, "text") ?? "";
			Hint = TextOf(context, attrs, "hint");
		}
		public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
		public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
		protected TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>The text; a new text reaches the text watchers and the change events, as on the platform.</summary>
		public string Text
		{
			get => _Text;
			set
			{
				string before = _Text;
				string after = value ?? "";
				var beforeArgs = new TextChangedEventArgs(before, 0, before.Length, after.Length);
				BeforeTextChanged?.Invoke(this, beforeArgs);
				_Text = after;
				TextChanged?.Invoke(this, new TextChangedEventArgs(after, 0, before.Length, after.Length));
				var editable = new Editable(after);
				AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
			}
		}

		public void SetText(string text, BufferType type) => Text = text;
		public void SetText(int resid) => Text = Context.GetString(resid);
		public void SetText(Java.Lang.ICharSequence text, BufferType type) => Text = text?.ToString();
		public string Hint { get; set; }
		private Java.Lang.ICharSequence _Error;
		public string Error { get => _Error?.ToString(); set => SetError(value == null ? null : new Java.Lang.String(value), null); }
		public virtual void SetError(Java.Lang.ICharSequence error, Android.Graphics.Drawables.Drawable icon) => _Error = error;
		public float TextSize { get; set; } = 14f;
		/// <summary>
		/// The unit is ignored in this stub, so TextSize reads back the raw number; on the platform
		/// the size is converted to pixels, and TextSize returns pixels.
		/// </summary>
		public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
		public Color CurrentTextColor { get; private set; } = Color.Black;
		public void SetTextColor(Color color) => CurrentTextColor = color;
		/// <summary>
		/// Keeps only the list's default color, while the platform's CurrentTextColor follows the
		/// view's current state.
		/// </summary>
		public void SetTextColor(Android.Content.Res.ColorStateList colors) => CurrentTextColor = colors.DefaultColor;
		public Typeface Typeface { get; set; } = Typeface.Default;
		public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);
		public InputTypes InputType { get; set; }
		public PaintFlags PaintFlags { get; set; }
		public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
		public Android.Content.Res.ColorStateList BackgroundTintList { get; set; }
		/// <summary>
		/// Empty in this stub, as is the overload below; the platform shows the drawables beside
		/// the text.
		/// </summary>
		public virtual void SetCompoundDrawables(Android.Graphics.Drawables.Drawable left, Android.Graphics.Drawables.Drawable top, Android.Graphics.Drawables.Drawable right, Android.Graphics.Drawables.Drawable bottom) { }
		public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected EditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public int SelectionStart { get; private set; }
		public int SelectionEnd { get; private set; }
		/// <summary>
		/// Silently clamps an index past the end of the text; the platform throws
		/// IndexOutOfBoundsException for an index outside the text.
		/// </summary>
		public void SetSelection(int index) { SelectionStart = SelectionEnd = Math.Min(index, Text.Length); }
		public Android.Text.IInputFilter[] Filters { get; private set; } = new Android.Text.IInputFilter[0];
		/// <summary>
		/// Only stored in this stub: Text never passes through the filters, while on the platform
		/// they also apply to text set in code.
		/// </summary>
		public void SetFilters(Android.Text.IInputFilter[] filters) => Filters = filters;
	}

	public class AutoCompleteTextView : EditText
	{
		public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		protected Button(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class CompoundButton : Button
	{
		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; }
		}

		private bool _Checked;

		public CompoundButton(Context context) : base(context) { }
		public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { _Checked = attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "checked") == "true"; }
		public CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
		protected CompoundButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>The checked state; a change reaches the listener and the CheckedChange event.</summary>
		public virtual bool Checked
		{
			get => _Checked;
			set
			{
				if (_Checked == value) return;
				_Checked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
				CheckedStateChanged(value);
			}
		}

		private protected virtual void CheckedStateChanged(bool isChecked) { }
		public event EventHandler<CheckedChangeEventArgs> CheckedChange;
		public virtual void Toggle() => Checked = !Checked;
		private protected override void OnClicked() => Toggle();
		public Android.Content.Res.ColorStateList ButtonTintList { get; set; }
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected CheckBox(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	/// <summary>A radio button is checked by a click, never unchecked by one; its group unchecks the others.</summary>
	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context) { }
		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected RadioButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public override void Toggle() { if (!Checked) Checked = true; }
		private protected override void CheckedStateChanged(bool isChecked) { if (isChecked) (Parent as RadioGroup)?.Checked(this); }
	}

	public class RadioGroup : LinearLayout
	{
		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
			public int CheckedId { get; }
		}

		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public int CheckedRadioButtonId { get; private set; } = -1;
		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public override void AddView(View child, int index)
		{
			base.AddView(child, index);
			if (child is RadioButton button && button.Checked) Checked(button);
		}

		public void Check(int id)
		{
			if (id == -1) { ClearCheck(); return; }
			if (FindViewById(id) is RadioButton button) button.Checked = true;
		}

		public void ClearCheck()
		{
			for (int i = 0; i < ChildCount; i++) if (GetChildAt(i) is RadioButton b) b.Checked = false;
			SetCheckedId(-1);
		}

		internal void Checked(RadioButton checkedButton)
		{
			for (int i = 0; i < ChildCount; i++)
			{
				if (GetChildAt(i) is RadioButton other && other != checkedButton) other.Checked = false;
			}
			SetCheckedId(checkedButton.Id);
		}

		private void SetCheckedId(int id)
		{
			if (CheckedRadioButtonId == id) return;
			CheckedRadioButtonId = id;
			CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		protected ImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Android.Graphics.Drawables.Drawable Drawable { get; private set; }
		public void SetImageResource(int resId) => Drawable = resId == 0 ? null : Resources.GetDrawable(resId, null);
		public void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new Android.Graphics.Drawables.BitmapDrawable(Resources, bm);
		public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
		public ColorFilter ColorFilter { get; private set; }
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected ImageButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class ProgressBar : View
	{
		private int _Progress;
		private int _Min;
		private int _Max = 100;

		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			if (int.TryParse(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "max"), out int max)) _Max = max;
			if (int.TryParse(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "min"), out int min)) _Min = min;
			if (int.TryParse(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "progress"), out int progress)) _Progress = Math.Clamp(progress, _Min, _Max);
		}
		public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
		protected ProgressBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>The progress, kept within Min and Max.</summary>
		public virtual int Progress { get => _Progress; set => SetProgress(value, false); }
		public void SetProgress(int progress, bool animate) => SetProgressInternal(progress, false);

		private protected virtual void SetProgressInternal(int progress, bool fromUser)
		{
			int clamped = Math.Clamp(progress, _Min, _Max);
			if (clamped == _Progress) return;
			_Progress = clamped;
			ProgressRefresh(clamped, fromUser);
		}

		private protected virtual void ProgressRefresh(int progress, bool fromUser) { }
	}

	public class AbsSeekBar : ProgressBar
	{
		public AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected AbsSeekBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class SeekBar : AbsSeekBar
	{
		public class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
			public SeekBar SeekBar { get; }
			public int Progress { get; }
			public bool FromUser { get; }
		}

		public class StopTrackingTouchEventArgs : EventArgs
		{
		}

		public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public SeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		protected SeekBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
		public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

		private protected override void ProgressRefresh(int progress, bool fromUser)
		{
			ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, progress, fromUser));
		}
	}

	public class NumberPicker : LinearLayout
	{
		public class ValueChangeEventArgs : EventArgs
		{
			public ValueChangeEventArgs(int oldVal, int newVal) { OldVal = oldVal; NewVal = newVal; }
			public int OldVal { get; }
			public int NewVal { get; }
		}

		private int _Value;
		private int _MinValue;
		private int _MaxValue;

		public NumberPicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public NumberPicker(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

		/// <summary>The value, kept within MinValue and MaxValue (wrapping when the wheel wraps).</summary>
		public int Value
		{
			get => _Value;
			set => _Value = WrapSelectorWheel && _MaxValue > _MinValue ? (value < _MinValue ? _MaxValue : value > _MaxValue ? _MinValue : value) : Math.Clamp(value, _MinValue, Math.Max(_MinValue, _MaxValue));
		}
		/// <summary>
		/// Takes negative values in this stub, unlike the platform, which throws
		/// IllegalArgumentException for a negative MinValue or MaxValue.
		/// </summary>
		public int MinValue { get => _MinValue; set { _MinValue = value; if (_MaxValue < value) _MaxValue = value; if (_Value < value) _Value = value; } }
		public int MaxValue { get => _MaxValue; set { _MaxValue = value; if (_MinValue > value) _MinValue = value; if (_Value > value) _Value = value; } }
		public bool WrapSelectorWheel { get; set; } = true;
		/// <summary>The texts shown for the values; the platform rejects fewer texts than values in the range.</summary>
		public string[] DisplayedValues
		{
			get => _DisplayedValues;
			set
			{
				if (value != null && value.Length < _MaxValue - _MinValue + 1) throw new Java.Lang.IllegalArgumentException("mDisplayedValues length must be >= (MaxValue - MinValue + 1)");
				_DisplayedValues = value;
			}
		}
		private string[] _DisplayedValues;
		public void SetDisplayedValues(string[] displayedValues) => DisplayedValues = displayedValues;
		public event EventHandler<ValueChangeEventArgs> ValueChanged;

		/// <summary>The user turns the wheel to a value; the listeners hear the change.</summary>
		public void Scroll(int value)
		{
			int old = _Value;
			Value = value;
			if (old != _Value) ValueChanged?.Invoke(this, new ValueChangeEventArgs(old, _Value));
		}
	}

	public interface IAdapter
	{
		int Count { get; }
	}

	public interface IListAdapter : IAdapter { }

	public interface ISpinnerAdapter : IAdapter { }

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public event EventHandler DataSetChanged;
		public void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
		public override Java.Lang.Object GetItem(int position) => Java.Util.HashMap.ToJava(this[position]);
	}

	/// <summary>An adapter over a list; its views are text views with the item's text.</summary>
	public class ArrayAdapter<T> : BaseAdapter<T>
	{
		private readonly List<T> _Items;
		private readonly Context _Context;

		public ArrayAdapter(Context context, int textViewResourceId) : this(context, textViewResourceId, new List<T>()) { }
		public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : this(context, textViewResourceId, objects.ToList()) { }
		/// <summary>
		/// The resource id is ignored in this stub. An array is copied into a new list here, so Add
		/// works, while the platform wraps an array in a fixed-size list whose Add throws
		/// UnsupportedOperationException.
		/// </summary>
		public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) { _Context = context; _Items = objects as List<T> ?? objects.ToList(); }

		public override int Count => _Items.Count;
		public override T this[int position] => _Items[position];
		public override long GetItemId(int position) => position;
		public void Add(T item) { _Items.Add(item); NotifyDataSetChanged(); }
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView as TextView ?? new TextView(_Context);
			view.Text = Convert.ToString(_Items[position]);
			return view;
		}
	}

	public abstract class AdapterView : ViewGroup
	{
		public class ItemSelectedEventArgs : EventArgs
		{
			public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public class ItemClickEventArgs : ItemSelectedEventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
		}

		protected AdapterView(Context context) : base(context) { }
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;
		public event EventHandler<ItemClickEventArgs> ItemClick;
		public int SelectedItemPosition { get; private set; } = -1;
		internal abstract IAdapter RawAdapter { get; }

		/// <summary>Selects an item; a new selection reaches the ItemSelected event.</summary>
		public void SetSelection(int position)
		{
			// In this stub the event is raised during the call and carries the position as the id;
			// the platform delivers it later, after layout, with the adapter's item id.
			if (RawAdapter == null || position == SelectedItemPosition || position < 0 || position >= RawAdapter.Count) return;
			SelectedItemPosition = position;
			ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, position, position));
		}

		internal void AdapterChanged()
		{
			SelectedItemPosition = -1;
			if (this is Spinner && RawAdapter?.Count > 0) SetSelection(0);
		}

		/// <summary>The user clicks an item.</summary>
		public bool PerformItemClick(View view, int position, long id)
		{
			// Returns true even when no handler is attached, unlike the platform, which returns
			// false when no item click listener is set.
			ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
			return true;
		}
	}

	public class AbsSpinner : AdapterView
	{
		private ISpinnerAdapter _Adapter;
		public AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ISpinnerAdapter Adapter { get => _Adapter; set { _Adapter = value; AdapterChanged(); } }
		internal override IAdapter RawAdapter => _Adapter;
	}

	public class Spinner : AbsSpinner
	{
		public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		/// <summary>
		/// Gives the position in this stub, not the adapter's item id as on the platform.
		/// </summary>
		public long SelectedItemId => SelectedItemPosition;
	}

	public class ListView : AdapterView
	{
		private IListAdapter _Adapter;
		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public IListAdapter Adapter { get => _Adapter; set { _Adapter = value; AdapterChanged(); } }
		internal override IAdapter RawAdapter => _Adapter;
	}

	public class ViewFlipper : FrameLayout
	{
		public ViewFlipper(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// Accepts any value in this stub; the platform wraps an index past the last child to 0 and
		/// a negative one to the last child.
		/// </summary>
		public int DisplayedChild { get; set; }
		public View CurrentView => GetChildAt(DisplayedChild);
		public void ShowNext() => DisplayedChild = ChildCount == 0 ? 0 : (DisplayedChild + 1) % ChildCount;
	}

	public class PopupMenu : Java.Lang.Object
	{
		public class MenuItemClickEventArgs : EventArgs
		{
			public IMenuItem Item { get; }
		}

		private readonly Context _Context;
		public PopupMenu(Context context, View anchor) { _Context = context; }
		public IMenu Menu { get; } = new Android.Views.Menu();
		public MenuInflater MenuInflater => new MenuInflater(_Context);
		public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
		/// <summary>
		/// Empty in this stub: the menu is never shown, so MenuItemClick is never raised.
		/// </summary>
		public void Show() { }
	}
}
