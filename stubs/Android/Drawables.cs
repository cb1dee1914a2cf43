// Stand-in for the Android host: Android.Graphics.Drawables (Drawable, BitmapDrawable, ColorDrawable,
// ShapeDrawable) and Android.Graphics.Drawables.Shapes (Shape, PathShape). Drawing one goes through the
// Canvas stand-in, which records it.
using System;
using Android.Graphics.Drawables.Shapes;

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        int alpha = 255;
        int left, top, right, bottom;
        Color filterColor;
        PorterDuff.Mode filterMode;

        /// <summary>0 (transparent) to 255 (opaque), as last set by SetAlpha.</summary>
        public virtual int Alpha
        {
            get { return alpha; }
            set { SetAlpha(value); }
        }

        public virtual void SetAlpha(int alpha) { this.alpha = alpha & 0xff; }

        public void SetBounds(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            filterColor = color;
            filterMode = mode;
        }

        public abstract void Draw(Canvas canvas);

        internal int BoundsLeft { get { return left; } }
        internal int BoundsTop { get { return top; } }
        internal int BoundsWidth { get { return right - left; } }
        internal int BoundsHeight { get { return bottom - top; } }

        /// <summary>A paint's alpha scaled by this drawable's alpha.</summary>
        internal Paint Modulated(Paint paint)
        {
            Paint p = new Paint(paint);
            p.Alpha = paint.Alpha * alpha / 255;
            return p;
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }

        public Bitmap Bitmap { get; }

        /// <summary>Draws the bitmap stretched over the bounds.</summary>
        public override void Draw(Canvas canvas)
        {
            if (Bitmap == null || BoundsWidth <= 0 || BoundsHeight <= 0)
                return;
            canvas.Save();
            canvas.Translate(BoundsLeft, BoundsTop);
            canvas.Scale((float)BoundsWidth / Bitmap.Width, (float)BoundsHeight / Bitmap.Height);
            canvas.DrawBitmap(Bitmap, 0, 0, Modulated(new Paint()));
            canvas.Restore();
        }
    }

    public class ColorDrawable : Drawable
    {
        readonly Color color;

        public ColorDrawable(Color color) { this.color = color; }

        /// <summary>The colour with its alpha scaled by the drawable's alpha.</summary>
        public Color Color
        {
            get { return new Color((color.ToArgb() & 0x00ffffff) | ((((color.ToArgb() >> 24) & 0xff) * Alpha / 255) << 24)); }
        }

        /// <summary>Fills the bounds with the colour.</summary>
        public override void Draw(Canvas canvas)
        {
            if (BoundsWidth <= 0 || BoundsHeight <= 0)
                return;
            Paint paint = new Paint();
            paint.Color = Color;
            canvas.DrawRect(BoundsLeft, BoundsTop, BoundsLeft + BoundsWidth, BoundsTop + BoundsHeight, paint);
        }
    }

    public class ShapeDrawable : Drawable
    {
        readonly Shape shape;

        public ShapeDrawable(Shape s)
        {
            shape = s;
            Paint = new Paint();
            Paint.AntiAlias = true;
        }

        public Paint Paint { get; }

        /// <summary>Resizes the shape to the bounds and draws it there with the paint.</summary>
        public override void Draw(Canvas canvas)
        {
            if (shape == null)
                return;
            shape.Resize(BoundsWidth, BoundsHeight);
            canvas.Save();
            canvas.Translate(BoundsLeft, BoundsTop);
            shape.Draw(canvas, Modulated(Paint));
            canvas.Restore();
        }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public abstract class Shape : Java.Lang.Object
    {
        public float Width { get; private set; }
        public float Height { get; private set; }

        public void Resize(float width, float height)
        {
            Width = Math.Max(0, width);
            Height = Math.Max(0, height);
        }

        public abstract void Draw(Canvas canvas, Paint paint);
    }

    /// <summary>A path laid out in a standard width and height, scaled to the shape's size when drawn.</summary>
    public class PathShape : Shape
    {
        readonly Path path;
        readonly float stdWidth, stdHeight;

        public PathShape(Path path, float stdWidth, float stdHeight)
        {
            this.path = path;
            this.stdWidth = stdWidth;
            this.stdHeight = stdHeight;
        }

        public override void Draw(Canvas canvas, Paint paint)
        {
            canvas.Save();
            canvas.Scale(stdWidth > 0 ? Width / stdWidth : 1, stdHeight > 0 ? Height / stdHeight : 1);
            canvas.DrawPath(path, paint);
            canvas.Restore();
        }
    }
}
