// Stand-in for the Android host: Android.Views. Views form a real tree that the host measures,
// lays out, draws (recording on the Canvas stand-in) and hands touches to, as Android does:
// a ViewGroup passes a touch down to the topmost visible child under the point that takes it, in
// that child's coordinates, and the rest of the gesture to that child; View.DispatchTouchEvent
// calls the touch listener and then OnTouchEvent; an up on a clickable view clicks it.
// GestureDetector and ScaleGestureDetector read the gestures from the events and their times.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public interface IViewParent
    {
    }

    /// <summary>Android's MeasureSpec: a mode in the top two bits and a size.</summary>
    internal static class MeasureSpecs
    {
        internal const int Unspecified = 0;
        internal const int Exactly = 1 << 30;
        internal const int AtMost = 2 << 30;
        const int ModeMask = 3 << 30;

        internal static int Make(int size, int mode) { return (size & ~ModeMask) | mode; }
        internal static int Mode(int spec) { return spec & ModeMask; }
        internal static int Size(int spec) { return spec & ~ModeMask; }

        /// <summary>The spec a child gets from its parent's spec and its own params dimension.</summary>
        internal static int Child(int parentSpec, int childDimension)
        {
            int mode = Mode(parentSpec), size = Math.Max(0, Size(parentSpec));
            if (childDimension >= 0)
                return Make(childDimension, Exactly);
            if (mode == Unspecified)
                return Make(0, Unspecified);
            if (childDimension == ViewGroup.LayoutParams.MatchParent && mode == Exactly)
                return Make(size, Exactly);
            return Make(size, AtMost);
        }

        internal static int Resolve(int size, int spec)
        {
            switch (Mode(spec))
            {
                case Exactly: return Size(spec);
                case AtMost: return Math.Min(size, Size(spec));
                default: return size;
            }
        }
    }

    public class View : Java.Lang.Object
    {
        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        readonly Context context;
        IViewParent parent;
        ViewGroup.LayoutParams layoutParams;
        ViewStates visibility = ViewStates.Visible;
        Drawable background;
        IOnTouchListener touchListener;
        EventHandler click;
        int left, top, right, bottom;
        int measuredWidth, measuredHeight;
        bool pressed;
        internal bool Clickable;
        internal int ScrollYInternal;

        public View(Context context)
        {
            this.context = context;
        }

        /// <summary>
        /// The attribute set is ignored in this stub, so no layout attribute reaches the view,
        /// unlike Android, where this constructor reads the view's attributes from it.
        /// </summary>
        public View(Context context, IAttributeSet attrs) : this(context) { }

        public Context Context
        {
            get { return context; }
        }

        public IViewParent Parent
        {
            get { return parent; }
        }

        internal void SetParent(IViewParent p) { parent = p; }

        public bool IsInEditMode
        {
            // Always false in this stub, unlike Android, where it is true while the view is shown
            // in a layout editor.
            get { return false; }
        }

        public ViewGroup.LayoutParams LayoutParameters
        {
            get { return layoutParams; }
            set
            {
                layoutParams = value;
                RequestLayout();
            }
        }

        public ViewStates Visibility
        {
            get { return visibility; }
            set
            {
                if (visibility == value)
                    return;
                visibility = value;
                RequestLayout();
                Invalidate();
            }
        }

        public Drawable Background
        {
            get { return background; }
        }

        public void SetBackgroundColor(Color color)
        {
            SetBackgroundDrawable(new ColorDrawable(color));
        }

        public void SetBackgroundDrawable(Drawable d)
        {
            background = d;
            Invalidate();
        }

        public int Left { get { return left; } }
        public int Top { get { return top; } }
        public int Right { get { return right; } }
        public int Bottom { get { return bottom; } }
        public int Width { get { return right - left; } }
        public int Height { get { return bottom - top; } }

        internal int MeasuredWidthInternal { get { return measuredWidth; } }
        internal int MeasuredHeightInternal { get { return measuredHeight; } }

        public void Invalidate()
        {
            // Any invalidate asks the host to redraw everything, unlike Android, which marks only
            // this view's area as dirty.
            Host.Current.RequestDraw();
        }

        public void PostInvalidate()
        {
            Host.Current.RequestDraw();
        }

        internal void RequestLayout()
        {
            Host.Current.RequestLayout();
        }

        public void RefreshDrawableState()
        {
            Invalidate();
        }

        // ---- measure and layout ----

        internal void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(DefaultSize(widthMeasureSpec), DefaultSize(heightMeasureSpec));
        }

        static int DefaultSize(int spec)
        {
            // An unspecified spec gives 0 in this stub, unlike Android's default size, which takes
            // the view's suggested minimum size, including its background's minimum.
            return MeasureSpecs.Mode(spec) == MeasureSpecs.Unspecified ? 0 : MeasureSpecs.Size(spec);
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            this.measuredWidth = measuredWidth;
            this.measuredHeight = measuredHeight;
        }

        internal void Layout(int l, int t, int r, int b)
        {
            bool changed = l != left || t != top || r != right || b != bottom;
            left = l; top = t; right = r; bottom = b;
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        // ---- drawing ----

        /// <summary>Draws the background, then OnDraw, then DispatchDraw (the children).</summary>
        public virtual void Draw(Canvas canvas)
        {
            if (background != null)
            {
                background.SetBounds(0, 0, Width, Height);
                background.Draw(canvas);
            }
            bool scrolled = ScrollYInternal != 0;
            if (scrolled)
            {
                canvas.Save();
                canvas.Translate(0, -ScrollYInternal);
            }
            OnDraw(canvas);
            DispatchDraw(canvas);
            if (scrolled)
                canvas.Restore();
        }

        protected virtual void OnDraw(Canvas canvas) { }

        protected virtual void DispatchDraw(Canvas canvas) { }

        // ---- touch and click ----

        public void SetOnTouchListener(IOnTouchListener l)
        {
            touchListener = l;
        }

        /// <summary>The touch listener first; if it does not take the event, OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (touchListener != null && touchListener.OnTouch(this, e))
                return true;
            return OnTouchEvent(e);
        }

        /// <summary>A clickable view takes the whole gesture and clicks on an up inside it.</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Clickable)
                return false;
            switch (e.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    pressed = true;
                    break;
                case MotionEventActions.Move:
                    if (e.GetX() < -GestureDetector.TouchSlop || e.GetY() < -GestureDetector.TouchSlop
                        || e.GetX() >= Width + GestureDetector.TouchSlop || e.GetY() >= Height + GestureDetector.TouchSlop)
                        pressed = false;
                    break;
                case MotionEventActions.Up:
                    if (pressed)
                    {
                        pressed = false;
                        // The click runs at once, inside the up event, unlike Android, which
                        // normally posts it to run after the event has been handled.
                        PerformClick();
                    }
                    break;
                case MotionEventActions.Cancel:
                    pressed = false;
                    break;
            }
            return true;
        }

        public event EventHandler Click
        {
            add { click += value; Clickable = true; }
            remove { click -= value; }
        }

        public virtual bool PerformClick()
        {
            EventHandler h = click;
            if (h == null)
                return false;
            h(this, EventArgs.Empty);
            return true;
        }

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Always false in this stub, unlike Android, where a clickable view handles the center
            // and enter keys and clicks on them.
            return false;
        }
    }

    public abstract class ViewGroup : View, IViewParent
    {
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        readonly List<View> children = new List<View>();
        View touchTarget;
        bool interceptedGesture;

        protected ViewGroup(Context context) : base(context) { }

        /// <summary>The children in drawing order, copied so that another thread may add or remove meanwhile.</summary>
        internal View[] Children
        {
            get { lock (children) return children.ToArray(); }
        }

        public int ChildCount
        {
            get { lock (children) return children.Count; }
        }

        public View GetChildAt(int index)
        {
            lock (children)
                return index >= 0 && index < children.Count ? children[index] : null;
        }

        public void AddView(View child, LayoutParams @params)
        {
            if (child.Parent != null)
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            lock (children)
                children.Add(child);
            child.SetParent(this);
            child.LayoutParameters = @params;
            Invalidate();
        }

        public void RemoveView(View view)
        {
            bool removed;
            lock (children)
                removed = children.Remove(view);
            if (!removed)
                return;
            view.SetParent(null);
            if (touchTarget == view)
                touchTarget = null;
            RequestLayout();
            Invalidate();
        }

        public void RemoveAllViews()
        {
            View[] old;
            lock (children)
            {
                old = children.ToArray();
                children.Clear();
            }
            foreach (View v in old)
                v.SetParent(null);
            touchTarget = null;
            RequestLayout();
            Invalidate();
        }

        public void InvalidateChild(View child, Rect dirty)
        {
            IViewParent p = this;
            while (p is ViewGroup)
                p = ((ViewGroup)p).InvalidateChildInParent(null, dirty);
        }

        public virtual IViewParent InvalidateChildInParent(int[] location, Rect dirty)
        {
            // The whole host is redrawn and the location and dirty rectangle are ignored, unlike
            // Android, which offsets and merges the dirty area as it passes up the tree.
            Invalidate();
            return Parent;
        }

        // ---- measure and layout ----

        /// <summary>Measures every child that is not gone from its params and this group's spec.</summary>
        internal void MeasureChildren(int widthMeasureSpec, int heightMeasureSpec, bool unspecifiedHeight)
        {
            foreach (View child in Children)
            {
                if (child.Visibility == ViewStates.Gone)
                    continue;
                LayoutParams lp = child.LayoutParameters;
                int w = lp != null ? lp.Width : LayoutParams.MatchParent;
                int h = lp != null ? lp.Height : LayoutParams.MatchParent;
                int hs = unspecifiedHeight ? MeasureSpecs.Make(MeasureSpecs.Size(heightMeasureSpec), MeasureSpecs.Unspecified) : heightMeasureSpec;
                child.Measure(MeasureSpecs.Child(widthMeasureSpec, w), MeasureSpecs.Child(hs, h));
            }
        }

        /// <summary>Measures the children and takes the size of the largest, as a frame does.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Android's ViewGroup keeps View's default measuring and leaves its layout abstract.
            // This stub measures every child and places it at 0,0, as a frame with no padding,
            // margins or gravity would.
            MeasureChildren(widthMeasureSpec, heightMeasureSpec, false);
            int w = 0, h = 0;
            foreach (View child in Children)
            {
                if (child.Visibility == ViewStates.Gone)
                    continue;
                w = Math.Max(w, child.MeasuredWidthInternal);
                h = Math.Max(h, child.MeasuredHeightInternal);
            }
            SetMeasuredDimension(MeasureSpecs.Resolve(w, widthMeasureSpec), MeasureSpecs.Resolve(h, heightMeasureSpec));
        }

        /// <summary>Places every child that is not gone at 0,0 in its measured size.</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            foreach (View child in Children)
                if (child.Visibility != ViewStates.Gone)
                    child.Layout(0, 0, child.MeasuredWidthInternal, child.MeasuredHeightInternal);
        }

        // ---- drawing ----

        /// <summary>Draws each visible child, with the canvas moved to the child and clipped to it.</summary>
        protected override void DispatchDraw(Canvas canvas)
        {
            foreach (View child in Children)
            {
                if (child.Visibility != ViewStates.Visible)
                    continue;
                canvas.Save();
                canvas.Translate(child.Left, child.Top);
                canvas.ClipRect(new Rect(0, 0, child.Width, child.Height));
                child.Draw(canvas);
                canvas.Restore();
            }
        }

        // ---- touch ----

        internal virtual bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            MotionEventActions action = ev.Action & MotionEventActions.Mask;
            if (action == MotionEventActions.Down)
            {
                touchTarget = null;
                interceptedGesture = false;
            }

            if (!interceptedGesture && (action == MotionEventActions.Down || touchTarget != null) && OnInterceptTouchEvent(ev))
            {
                interceptedGesture = true;
                if (touchTarget != null)
                {
                    MotionEvent cancel = ev.CopyWithAction(MotionEventActions.Cancel);
                    DispatchToChild(touchTarget, cancel);
                    touchTarget = null;
                }
            }

            if (!interceptedGesture && action == MotionEventActions.Down)
            {
                View[] kids = Children;
                float x = ev.GetX(), y = ev.GetY() + ScrollYInternal;
                for (int i = kids.Length - 1; i >= 0; i--)
                {
                    View child = kids[i];
                    if (child.Visibility != ViewStates.Visible)
                        continue;
                    if (x < child.Left || x >= child.Right || y < child.Top || y >= child.Bottom)
                        continue;
                    if (DispatchToChild(child, ev))
                    {
                        touchTarget = child;
                        return true;
                    }
                }
            }

            if (touchTarget == null)
                return base.DispatchTouchEvent(ev);

            View target = touchTarget;
            if (action == MotionEventActions.Up || action == MotionEventActions.Cancel)
                touchTarget = null;
            return DispatchToChild(target, ev);
        }

        bool DispatchToChild(View child, MotionEvent ev)
        {
            MotionEvent local = ev.CopyOffset(-child.Left, ScrollYInternal - child.Top);
            return child.DispatchTouchEvent(local);
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        readonly Display display = new Display();

        public Display DefaultDisplay
        {
            get { return display; }
        }
    }

    /// <summary>The device's screen: 1280x800, the size the layouts are drawn for.</summary>
    public sealed class Display : Java.Lang.Object
    {
        internal Display() { }

        public int Width
        {
            get { return Host.DisplayWidth; }
        }

        public int Height
        {
            get { return Host.DisplayHeight; }
        }
    }

    public enum Keycode
    {
    }

    public class KeyEvent : Java.Lang.Object
    {
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        PointerDown = 5,
        PointerUp = 6,
        Mask = 255,
    }

    /// <summary>A touch event: its action (with the pointer index in bits 8-15), its pointers and its times.</summary>
    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly long downTime;
        readonly long eventTime;
        readonly int action;
        readonly int[] ids;
        readonly float[] xs;
        readonly float[] ys;

        internal MotionEvent(long downTime, long eventTime, int action, int[] ids, float[] xs, float[] ys)
        {
            this.downTime = downTime;
            this.eventTime = eventTime;
            this.action = action;
            this.ids = (int[])ids.Clone();
            this.xs = (float[])xs.Clone();
            this.ys = (float[])ys.Clone();
        }

        public MotionEventActions Action
        {
            get { return (MotionEventActions)action; }
        }

        internal int ActionIndexInternal
        {
            get { return (action & 0xff00) >> 8; }
        }

        public long DownTime
        {
            get { return downTime; }
        }

        public long EventTime
        {
            get { return eventTime; }
        }

        public int PointerCount
        {
            get { return ids.Length; }
        }

        public float GetX() { return xs[0]; }

        public float GetY() { return ys[0]; }

        public float GetX(int pointerIndex)
        {
            Check(pointerIndex);
            return xs[pointerIndex];
        }

        public float GetY(int pointerIndex)
        {
            Check(pointerIndex);
            return ys[pointerIndex];
        }

        public int GetPointerId(int pointerIndex)
        {
            Check(pointerIndex);
            return ids[pointerIndex];
        }

        public int FindPointerIndex(int pointerId)
        {
            return Array.IndexOf(ids, pointerId);
        }

        /// <summary>Moves the event so that its first pointer is at x,y; the other pointers move with it.</summary>
        public void SetLocation(float x, float y)
        {
            float dx = x - xs[0], dy = y - ys[0];
            for (int i = 0; i < xs.Length; i++)
            {
                xs[i] += dx;
                ys[i] += dy;
            }
        }

        void Check(int pointerIndex)
        {
            if (pointerIndex < 0 || pointerIndex >= ids.Length)
                throw new Java.Lang.IllegalArgumentException("pointerIndex out of range");
        }

        internal MotionEvent CopyOffset(float dx, float dy)
        {
            MotionEvent e = new MotionEvent(downTime, eventTime, action, ids, xs, ys);
            for (int i = 0; i < xs.Length; i++)
            {
                e.xs[i] += dx;
                e.ys[i] += dy;
            }
            return e;
        }

        internal MotionEvent CopyWithAction(MotionEventActions newAction)
        {
            return new MotionEvent(downTime, eventTime, (int)newAction, ids, xs, ys);
        }
    }

    /// <summary>Taps, double taps, long presses and scrolls, read from the events and their times
    /// with Android's timeouts; the timeouts run on the host's clock.</summary>
    public class GestureDetector : Java.Lang.Object
    {
        /// <summary>
        /// These slops are fixed pixel counts in this stub, unlike Android, whose view
        /// configuration scales touch and double-tap slops by screen density.
        /// </summary>
        internal const int TouchSlop = 8;
        const int TouchSlopSquare = TouchSlop * TouchSlop;
        const int DoubleTapSlopSquare = 100 * 100;
        internal const int TapTimeout = 100;
        internal const int LongPressTimeout = 500;
        internal const int DoubleTapTimeout = 300;
        const int DoubleTapMinTime = 40;

        /// <summary>
        /// The stub's listener has no OnShowPress or OnFling, unlike Android's, so this detector
        /// never reports a show-press or a fling.
        /// </summary>
        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnLongPress(MotionEvent e);
        }

        public interface IOnDoubleTapListener
        {
            bool OnSingleTapConfirmed(MotionEvent e);
            bool OnDoubleTap(MotionEvent e);
            bool OnDoubleTapEvent(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual bool OnDown(MotionEvent e) { return false; }
            public virtual bool OnSingleTapUp(MotionEvent e) { return false; }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) { return false; }
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnSingleTapConfirmed(MotionEvent e) { return false; }
            public virtual bool OnDoubleTap(MotionEvent e) { return false; }
            public virtual bool OnDoubleTapEvent(MotionEvent e) { return false; }
        }

        readonly IOnGestureListener listener;
        readonly IOnDoubleTapListener doubleTapListener;
        MotionEvent currentDown, previousUp;
        object tapTimer, longPressTimer;
        bool stillDown, inLongPress, alwaysInTapRegion, alwaysInBiggerTapRegion, isDoubleTapping, deferConfirmSingleTap;
        float lastFocusX, lastFocusY, downFocusX, downFocusY;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            this.listener = listener;
            this.doubleTapListener = listener as IOnDoubleTapListener;
        }

        public bool OnTouchEvent(MotionEvent ev)
        {
            MotionEventActions action = ev.Action & MotionEventActions.Mask;
            bool pointerUp = action == MotionEventActions.PointerUp;
            int skip = pointerUp ? ev.ActionIndexInternal : -1;
            float sumX = 0, sumY = 0;
            int count = 0;
            for (int i = 0; i < ev.PointerCount; i++)
            {
                if (i == skip)
                    continue;
                sumX += ev.GetX(i);
                sumY += ev.GetY(i);
                count++;
            }
            float focusX = count > 0 ? sumX / count : 0, focusY = count > 0 ? sumY / count : 0;
            bool handled = false;
            Host host = Host.Current;

            switch (action)
            {
                case MotionEventActions.PointerDown:
                    downFocusX = lastFocusX = focusX;
                    downFocusY = lastFocusY = focusY;
                    CancelTaps();
                    break;
                case MotionEventActions.PointerUp:
                    downFocusX = lastFocusX = focusX;
                    downFocusY = lastFocusY = focusY;
                    break;
                case MotionEventActions.Down:
                    if (doubleTapListener != null)
                    {
                        bool hadTap = tapTimer != null;
                        host.Cancel(tapTimer);
                        tapTimer = null;
                        if (currentDown != null && previousUp != null && hadTap && IsConsideredDoubleTap(currentDown, previousUp, ev))
                        {
                            isDoubleTapping = true;
                            handled |= doubleTapListener.OnDoubleTap(currentDown);
                            handled |= doubleTapListener.OnDoubleTapEvent(ev);
                        }
                        else
                        {
                            tapTimer = host.Schedule(ev.EventTime + DoubleTapTimeout, OnTapTimeout);
                        }
                    }
                    downFocusX = lastFocusX = focusX;
                    downFocusY = lastFocusY = focusY;
                    currentDown = ev.CopyOffset(0, 0);
                    alwaysInTapRegion = true;
                    alwaysInBiggerTapRegion = true;
                    stillDown = true;
                    inLongPress = false;
                    deferConfirmSingleTap = false;
                    host.Cancel(longPressTimer);
                    longPressTimer = host.Schedule(currentDown.DownTime + TapTimeout + LongPressTimeout, OnLongPressTimeout);
                    handled |= listener.OnDown(ev);
                    break;
                case MotionEventActions.Move:
                    if (inLongPress || currentDown == null)
                        break;
                    float scrollX = lastFocusX - focusX, scrollY = lastFocusY - focusY;
                    if (isDoubleTapping)
                    {
                        handled |= doubleTapListener.OnDoubleTapEvent(ev);
                    }
                    else if (alwaysInTapRegion)
                    {
                        float dx = focusX - downFocusX, dy = focusY - downFocusY;
                        float distance = dx * dx + dy * dy;
                        if (distance > TouchSlopSquare)
                        {
                            handled = listener.OnScroll(currentDown, ev, scrollX, scrollY);
                            lastFocusX = focusX;
                            lastFocusY = focusY;
                            alwaysInTapRegion = false;
                            host.Cancel(tapTimer);
                            tapTimer = null;
                            host.Cancel(longPressTimer);
                            longPressTimer = null;
                        }
                        // The bigger tap region is left on the same 8-pixel slop as the tap region
                        // here, unlike Android, which uses the larger double-tap touch slop for
                        // it.
                        if (distance > TouchSlopSquare)
                            alwaysInBiggerTapRegion = false;
                    }
                    else if (Math.Abs(scrollX) >= 1 || Math.Abs(scrollY) >= 1)
                    {
                        handled = listener.OnScroll(currentDown, ev, scrollX, scrollY);
                        lastFocusX = focusX;
                        lastFocusY = focusY;
                    }
                    break;
                case MotionEventActions.Up:
                    stillDown = false;
                    MotionEvent currentUp = ev.CopyOffset(0, 0);
                    if (isDoubleTapping)
                    {
                        handled |= doubleTapListener.OnDoubleTapEvent(ev);
                    }
                    else if (inLongPress)
                    {
                        host.Cancel(tapTimer);
                        tapTimer = null;
                        inLongPress = false;
                    }
                    else if (alwaysInTapRegion)
                    {
                        handled = listener.OnSingleTapUp(ev);
                        if (deferConfirmSingleTap && doubleTapListener != null)
                            doubleTapListener.OnSingleTapConfirmed(ev);
                    }
                    previousUp = currentUp;
                    isDoubleTapping = false;
                    deferConfirmSingleTap = false;
                    host.Cancel(longPressTimer);
                    longPressTimer = null;
                    break;
                case MotionEventActions.Cancel:
                    CancelTaps();
                    stillDown = false;
                    inLongPress = false;
                    break;
            }
            return handled;
        }

        void CancelTaps()
        {
            Host.Current.Cancel(tapTimer);
            tapTimer = null;
            Host.Current.Cancel(longPressTimer);
            longPressTimer = null;
            isDoubleTapping = false;
            alwaysInTapRegion = false;
            alwaysInBiggerTapRegion = false;
            deferConfirmSingleTap = false;
            if (inLongPress)
                inLongPress = false;
        }

        void OnTapTimeout()
        {
            tapTimer = null;
            if (doubleTapListener == null)
                return;
            if (!stillDown)
                doubleTapListener.OnSingleTapConfirmed(currentDown);
            else
                deferConfirmSingleTap = true;
        }

        void OnLongPressTimeout()
        {
            longPressTimer = null;
            Host.Current.Cancel(tapTimer);
            tapTimer = null;
            deferConfirmSingleTap = false;
            inLongPress = true;
            listener.OnLongPress(currentDown);
        }

        bool IsConsideredDoubleTap(MotionEvent firstDown, MotionEvent firstUp, MotionEvent secondDown)
        {
            if (!alwaysInBiggerTapRegion)
                return false;
            long deltaTime = secondDown.EventTime - firstUp.EventTime;
            if (deltaTime > DoubleTapTimeout || deltaTime < DoubleTapMinTime)
                return false;
            float dx = firstDown.GetX() - secondDown.GetX(), dy = firstDown.GetY() - secondDown.GetY();
            return dx * dx + dy * dy < DoubleTapSlopSquare;
        }
    }

    /// <summary>A two-finger pinch: it is in progress from the second finger down until a finger
    /// lifts; the scale factor is the span between the fingers over the span at the last OnScale.</summary>
    public class ScaleGestureDetector : Java.Lang.Object
    {
        public interface IOnScaleGestureListener
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }

        public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
        {
            public virtual bool OnScale(ScaleGestureDetector detector) { return false; }
            public virtual bool OnScaleBegin(ScaleGestureDetector detector) { return true; }
            public virtual void OnScaleEnd(ScaleGestureDetector detector) { }
        }

        readonly IOnScaleGestureListener listener;
        bool inProgress;
        float focusX, focusY, prevSpan, currSpan;

        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener)
        {
            this.listener = listener;
        }

        public bool IsInProgress
        {
            get { return inProgress; }
        }

        public float ScaleFactor
        {
            get { return prevSpan > 0 ? currSpan / prevSpan : 1f; }
        }

        public float FocusX
        {
            get { return focusX; }
        }

        public float FocusY
        {
            get { return focusY; }
        }

        public bool OnTouchEvent(MotionEvent ev)
        {
            MotionEventActions action = ev.Action & MotionEventActions.Mask;
            if (!inProgress)
            {
                // A pinch begins at any span in this stub, unlike Android, which requires the
                // fingers to be a minimum span apart before it begins.
                if (action == MotionEventActions.PointerDown && ev.PointerCount >= 2)
                {
                    Read(ev);
                    prevSpan = currSpan;
                    inProgress = listener.OnScaleBegin(this);
                }
                return true;
            }
            switch (action)
            {
                case MotionEventActions.Move:
                    Read(ev);
                    if (listener.OnScale(this))
                        prevSpan = currSpan;
                    break;
                case MotionEventActions.PointerUp:
                case MotionEventActions.Up:
                // Any lifted finger ends the pinch for good in this stub, unlike Android, which
                // ends it and begins a new one when enough fingers are still down.
                case MotionEventActions.Cancel:
                    Read(ev);
                    listener.OnScaleEnd(this);
                    inProgress = false;
                    prevSpan = currSpan = 0;
                    break;
            }
            return true;
        }

        void Read(MotionEvent ev)
        {
            if (ev.PointerCount < 2)
                return;
            // Only the first two pointers count in this stub, unlike Android's detector, which
            // averages the focus and span over every pointer that is down.
            float x0 = ev.GetX(0), y0 = ev.GetY(0), x1 = ev.GetX(1), y1 = ev.GetY(1);
            focusX = (x0 + x1) / 2;
            focusY = (y0 + y1) / 2;
            currSpan = (float)Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0));
        }
    }
}
