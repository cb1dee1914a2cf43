// Stand-in for the Android host: Android.Widget. The layouts place their children as Android's
// do (AbsoluteLayout at each child's params X, Y in its measured size; a frame or scroll view at
// 0,0); text views keep their text, size, colour and typeface and draw their text; a compound
// button toggles and reports CheckedChange; a spinner keeps its adapter and shows the selected
// item in its child 0, and reports ItemSelected after the layout that follows a new selection;
// Toast.Show is recorded by the host.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class AbsoluteLayout : ViewGroup
    {
        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height, int x, int y) : base(width, height)
            {
                X = x;
                Y = y;
            }

            public int X { get; set; }
            public int Y { get; set; }
        }

        public AbsoluteLayout(Context context) : base(context) { }

        /// <summary>Measures the children from their params; its own size covers them all, within its spec.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            MeasureChildren(widthMeasureSpec, heightMeasureSpec, false);
            int maxWidth = 0, maxHeight = 0;
            foreach (View child in Children)
            {
                if (child.Visibility == ViewStates.Gone)
                    continue;
                LayoutParams lp = child.LayoutParameters as LayoutParams;
                int x = lp != null ? lp.X : 0, y = lp != null ? lp.Y : 0;
                maxWidth = Math.Max(maxWidth, x + child.MeasuredWidthInternal);
                maxHeight = Math.Max(maxHeight, y + child.MeasuredHeightInternal);
            }
            // Padding and the suggested minimum size are not added to the children's extent here,
            // unlike Android's AbsoluteLayout, which adds both before resolving against the spec.
            SetMeasuredDimension(MeasureSpecs.Resolve(maxWidth, widthMeasureSpec), MeasureSpecs.Resolve(maxHeight, heightMeasureSpec));
        }

        /// <summary>Places each child that is not gone at its params' X, Y in its measured size.</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            foreach (View child in Children)
            {
                if (child.Visibility == ViewStates.Gone)
                    continue;
                LayoutParams lp = child.LayoutParameters as LayoutParams;
                int x = lp != null ? lp.X : 0, y = lp != null ? lp.Y : 0;
                // Children go at X, Y with no padding offset, unlike Android's AbsoluteLayout,
                // which adds the layout's left and top padding to each.
                child.Layout(x, y, x + child.MeasuredWidthInternal, y + child.MeasuredHeightInternal);
            }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }

        public FrameLayout(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }

        /// <summary>
        /// Android's LinearLayout stacks its children in a row or column by its orientation, but
        /// this class adds no orientation or layout code to ViewGroup.
        /// </summary>
        public LinearLayout(Context context) : base(context) { }
    }

    /// <summary>A vertical scroll view: its child is as tall as its content, and a drag scrolls it.</summary>
    public class ScrollView : FrameLayout
    {
        float downY, lastY;
        bool dragging;

        public ScrollView(Context context) : base(context) { }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            MeasureChildren(widthMeasureSpec, heightMeasureSpec, true);
            int w = 0, h = 0;
            foreach (View child in Children)
            {
                w = Math.Max(w, child.MeasuredWidthInternal);
                h = Math.Max(h, child.MeasuredHeightInternal);
            }
            SetMeasuredDimension(MeasureSpecs.Resolve(w, widthMeasureSpec), MeasureSpecs.Resolve(h, heightMeasureSpec));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            ScrollBy(0);
        }

        int MaxScroll
        {
            get
            {
                View child = GetChildAt(0);
                return child == null ? 0 : Math.Max(0, child.Height - Height);
            }
        }

        void ScrollBy(float dy)
        {
            int y = (int)Math.Max(0, Math.Min(MaxScroll, ScrollYInternal + dy));
            if (y != ScrollYInternal)
            {
                ScrollYInternal = y;
                Invalidate();
            }
        }

        internal override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            switch (ev.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    downY = lastY = ev.GetY();
                    dragging = false;
                    break;
                case MotionEventActions.Move:
                    if (!dragging && Math.Abs(ev.GetY() - downY) > GestureDetector.TouchSlop)
                    {
                        dragging = true;
                        lastY = ev.GetY();
                    }
                    break;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    dragging = false;
                    break;
            }
            return dragging;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (ChildCount == 0)
                return false;
            // A release only ends the gesture and there is no fling, unlike Android's ScrollView,
            // which keeps scrolling with the release velocity.
            switch (e.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    downY = lastY = e.GetY();
                    break;
                case MotionEventActions.Move:
                    ScrollBy(lastY - e.GetY());
                    lastY = e.GetY();
                    break;
            }
            return true;
        }
    }

    public class TextView : View
    {
        public enum BufferType
        {
            Normal = 0,
        }

        string text = "";
        float textSize = 14f;
        Color textColor = Color.Black;
        Typeface typeface;
        int maxLines = int.MaxValue;
        ITransformationMethod transformationMethod;

        public TextView(Context context) : base(context) { }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get { return text; }
            set { SetText(value, BufferType.Normal); }
        }

        /// <summary>Sets the text and raises TextChanged, as Android's text watchers see it.</summary>
        public void SetText(string text, BufferType type)
        {
            string before = this.text;
            this.text = text ?? "";
            Invalidate();
            EventHandler<TextChangedEventArgs> h = TextChanged;
            if (h != null)
                h(this, new TextChangedEventArgs(this.text, 0, before.Length, this.text.Length));
        }

        /// <summary>The text size in pixels.</summary>
        public float TextSize
        {
            get { return textSize; }
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            // The unit is ignored and the size is kept as pixels, unlike Android, which converts
            // it by the unit, for example scaling sp by the display's scaled density.
            textSize = size;
            Invalidate();
        }

        public void SetTextColor(Color color)
        {
            textColor = color;
            Invalidate();
        }

        public Typeface Typeface
        {
            get { return typeface; }
            set { typeface = value; Invalidate(); }
        }

        public void SetMaxLines(int maxlines)
        {
            maxLines = maxlines;
            Invalidate();
        }

        public ITransformationMethod TransformationMethod
        {
            get { return transformationMethod; }
            set { transformationMethod = value; Invalidate(); }
        }

        /// <summary>The text as shown: a password is shown as dots.</summary>
        internal string ShownText
        {
            get { return transformationMethod is PasswordTransformationMethod ? new string('\u2022', text.Length) : text; }
        }

        internal Paint TextPaint()
        {
            Paint p = new Paint();
            p.TextSize = textSize;
            p.Color = textColor;
            if (typeface != null)
                p.SetTypeface(typeface);
            return p;
        }

        /// <summary>Draws the shown text line by line from the given left edge (centred if asked).</summary>
        internal void DrawTextLines(Canvas canvas, float left, bool centre)
        {
            string shown = ShownText;
            if (shown.Length == 0)
                return;
            // Lines break only at newline characters, unlike Android's TextView, which also wraps
            // any line wider than the view.
            string[] lines = shown.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            int n = Math.Min(lines.Length, maxLines);
            Paint p = TextPaint();
            float lineHeight = textSize * 1.2f;
            float top = centre ? (Height - n * lineHeight) / 2 : 0;
            for (int i = 0; i < n; i++)
            {
                float x = centre ? left + (Width - left - p.MeasureText(lines[i])) / 2 : left;
                canvas.DrawText(lines[i], x, top + textSize + i * lineHeight, p);
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            DrawTextLines(canvas, 0, false);
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Clickable = true;
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }

        protected override void OnDraw(Canvas canvas)
        {
            DrawTextLines(canvas, 0, true);
        }
    }

    public abstract class CompoundButton : Button
    {
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; private set; }
        }

        bool isChecked;

        protected CompoundButton(Context context) : base(context) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>Raises CheckedChange when the state changes.</summary>
        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                Invalidate();
                EventHandler<CheckedChangeEventArgs> h = CheckedChange;
                if (h != null)
                    h(this, new CheckedChangeEventArgs(value));
            }
        }

        /// <summary>A click toggles the state, then reports the click.</summary>
        public override bool PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
            // This is always true here, unlike Android's CompoundButton, which returns what
            // View.PerformClick returns, and that is false when no click listener is set.
            return true;
        }

        /// <summary>The box (filled when checked) and the text beside it.</summary>
        protected override void OnDraw(Canvas canvas)
        {
            float box = Math.Min(TextSize * 1.5f, Math.Max(1, Height));
            Paint p = TextPaint();
            p.SetStyle(isChecked ? Paint.Style.Fill : Paint.Style.Stroke);
            canvas.DrawRect(2, (Height - box) / 2, 2 + box, (Height + box) / 2, p);
            DrawTextLines(canvas, box + 8, false);
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        Bitmap bitmap;

        public ImageView(Context context) : base(context) { }

        public void SetImageBitmap(Bitmap bm)
        {
            bitmap = bm;
            Invalidate();
        }

        /// <summary>Draws the bitmap fitted and centred in the view, as Android's default FIT_CENTER.</summary>
        protected override void OnDraw(Canvas canvas)
        {
            Bitmap bm = bitmap;
            if (bm == null || bm.Width <= 0 || bm.Height <= 0 || Width <= 0 || Height <= 0)
                return;
            float scale = Math.Min((float)Width / bm.Width, (float)Height / bm.Height);
            canvas.Save();
            canvas.Translate((Width - bm.Width * scale) / 2, (Height - bm.Height * scale) / 2);
            canvas.Scale(scale, scale);
            canvas.DrawBitmap(bm, 0, 0, null);
            canvas.Restore();
        }
    }

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    public interface IListAdapter : IAdapter
    {
    }

    /// <summary>Keeps its items in order; each is shown as a text view with the item's text.</summary>
    public class ArrayAdapter : Java.Lang.Object, ISpinnerAdapter, IListAdapter
    {
        readonly Context context;
        internal readonly List<object> Items = new List<object>();

        public ArrayAdapter(Context context, int textViewResourceId)
        {
            // textViewResourceId is ignored and each item gets a plain TextView, unlike Android,
            // which inflates that layout resource for each item.
            this.context = context;
        }

        public void Add(Java.Lang.Object @object)
        {
            AddItem(@object);
        }

        internal void AddItem(object item)
        {
            lock (Items)
                Items.Add(item);
            Host.Current.RequestLayout();
        }

        public int Count
        {
            get { lock (Items) return Items.Count; }
        }

        internal object ItemAt(int position)
        {
            lock (Items)
            {
                if (position < 0 || position >= Items.Count)
                    throw new ArgumentOutOfRangeException("position", "Invalid index " + position + ", size is " + Items.Count);
                return Items[position];
            }
        }

        public Java.Lang.Object GetItem(int position)
        {
            object item = ItemAt(position);
            return item as Java.Lang.Object ?? (Java.Lang.Object)Convert.ToString(item);
        }

        /// <summary>A text view with the item's text, reusing convertView when it is one.</summary>
        public View GetView(int position, View convertView, ViewGroup parent)
        {
            TextView tv = convertView as TextView ?? new TextView(context);
            tv.Text = Convert.ToString(ItemAt(position));
            return tv;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId) { }

        public void Add(T @object)
        {
            AddItem(@object);
        }

        public new T GetItem(int position)
        {
            object item = ItemAt(position);
            if (item is T)
                return (T)item;
            Java.Lang.Object jo = item as Java.Lang.Object;
            return jo != null && jo.Value is T ? (T)jo.Value : default(T);
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; private set; }
            public View View { get; private set; }
            public int Position { get; private set; }
            public long Id { get; private set; }
        }

        protected AdapterView(Context context) : base(context) { }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal abstract IAdapter AdapterInternal { get; }

        internal int NextSelected = -1;

        public int SelectedItemPosition
        {
            get { return NextSelected; }
        }

        public Java.Lang.Object SelectedItem
        {
            get
            {
                IAdapter a = AdapterInternal;
                int i = NextSelected;
                return a != null && i >= 0 && i < a.Count ? a.GetItem(i) : null;
            }
        }

        /// <summary>The view showing the selected item (none before the first layout).</summary>
        public View SelectedView
        {
            get { return NextSelected >= 0 ? GetChildAt(0) : null; }
        }

        internal void FireItemSelected(View view, int position)
        {
            EventHandler<ItemSelectedEventArgs> h = ItemSelected;
            if (h != null)
                h(this, new ItemSelectedEventArgs(this, view, position, position));
        }
    }

    /// <summary>Shows the selected item in its child 0. As on Android, ItemSelected comes after the
    /// layout that follows a new selection (including the first one), not during SetSelection.</summary>
    public class Spinner : AdapterView
    {
        ISpinnerAdapter adapter;
        int reportedSelection = -1;

        /// <summary>A spinner takes the touches on it (on Android a tap opens its drop-down list).</summary>
        public Spinner(Context context) : base(context)
        {
            Clickable = true;
        }

        public ISpinnerAdapter Adapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                RemoveAllViews();
                NextSelected = adapter != null && adapter.Count > 0 ? 0 : -1;
                reportedSelection = -1;
                RequestLayout();
                Invalidate();
            }
        }

        internal override IAdapter AdapterInternal
        {
            get { return adapter; }
        }

        public void SetSelection(int position)
        {
            NextSelected = position;
            RequestLayout();
            Invalidate();
        }

        /// <summary>Brings child 0 to the selected item, as Android does in layout.</summary>
        void ShowSelection()
        {
            int count = adapter != null ? adapter.Count : 0;
            if (count == 0)
            {
                NextSelected = -1;
                if (ChildCount > 0)
                    RemoveAllViews();
                return;
            }
            if (NextSelected < 0)
                NextSelected = 0;
            if (NextSelected >= count)
                NextSelected = count - 1;
            View old = GetChildAt(0);
            View shown = adapter.GetView(NextSelected, old, this);
            if (shown != old)
            {
                if (old != null)
                    RemoveAllViews();
                AddView(shown, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            ShowSelection();
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            ShowSelection();
            foreach (View child in Children)
                child.Layout(0, 0, r - l, b - t);
            if (NextSelected != reportedSelection)
            {
                reportedSelection = NextSelected;
                Host.Current.PostAfterLayout(() => FireItemSelected(GetChildAt(0), SelectedItemPosition));
            }
        }
    }

    public class ListView : AdapterView
    {
        IListAdapter adapter;

        public ListView(Context context) : base(context) { }

        public IListAdapter Adapter
        {
            get { return adapter; }
            // The adapter is only stored and the view redrawn, so this class makes no rows from
            // it, unlike Android's ListView, which adds a child view for each visible item.
            set { adapter = value; Invalidate(); }
        }

        internal override IAdapter AdapterInternal
        {
            get { return adapter; }
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>A toast shows nothing here: Show records "toast" with its text.</summary>
    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text) { this.text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            // The context and duration are not kept, unlike Android, which shows the toast for a
            // shorter or longer time by the duration.
            return new Toast(text);
        }

        public void Show()
        {
            Host.Record("toast", text);
        }
    }
}
