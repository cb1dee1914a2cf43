// Stand-in for the Android host: Android.Graphics.Canvas. It paints no pixels. It keeps its size and its
// save and transform stack, and records each drawing call in Calls with its text and its numbers in
// device coordinates (the current transform applied), so a run can read what was drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Android.Graphics
{
    public class Canvas : Java.Lang.Object
    {
        /// <summary>
        /// One drawing call. Values by Name: DrawText x, y; DrawBitmap, DrawRect and ClipRect the device
        /// bounds left, top, right, bottom; DrawLine x0, y0, x1, y1; DrawCircle cx, cy, radius;
        /// DrawARGB a, r, g, b; DrawPath x, y of each point (Text gives the verbs, M or L, in order).
        /// Paint is a copy of the paint as it was at the call (null where none is given).
        /// </summary>
        public sealed class Call
        {
            public readonly string Name;
            public readonly string Text;
            public readonly float[] Values;
            public readonly Paint Paint;

            internal Call(string name, string text, float[] values, Paint paint)
            {
                Name = name;
                Text = text;
                Values = values;
                Paint = paint == null ? null : new Paint(paint);
            }

            public override string ToString()
            {
                string s = Name;
                if (Text != null)
                    s += " \"" + Text + "\"";
                s += " " + string.Join(" ", Values.Select(v => v.ToString("0.##", CultureInfo.InvariantCulture)));
                if (Paint != null)
                    s += " " + Paint.Color;
                return s;
            }
        }

        /// <summary>Every drawing call made on this canvas, in order.</summary>
        public readonly List<Call> Calls = new List<Call>();

        Matrix matrix = new Matrix();
        readonly Stack<Matrix> saved = new Stack<Matrix>();

        public Canvas(Bitmap bitmap)
        {
            Width = bitmap.Width;
            Height = bitmap.Height;
        }

        public int Width { get; }
        public int Height { get; }

        public int Save()
        {
            saved.Push(matrix.Copy());
            return saved.Count;
        }

        public int Save(SaveFlags saveFlags) { return Save(); }

        public void Restore()
        {
            if (saved.Count == 0)
                throw new InvalidOperationException("Underflow in restore - more restores than saves");
            matrix = saved.Pop();
        }

        void PreConcat(double[] m) { matrix.V = Matrix.Multiply(matrix.V, m); }

        public void Translate(float dx, float dy) { PreConcat(Matrix.Translation(dx, dy)); }

        public void Scale(float sx, float sy) { PreConcat(Matrix.Scaling(sx, sy)); }

        public void Scale(float sx, float sy, float px, float py)
        {
            Translate(px, py);
            Scale(sx, sy);
            Translate(-px, -py);
        }

        public void Rotate(float degrees, float px, float py)
        {
            Translate(px, py);
            PreConcat(Matrix.Rotation(degrees));
            Translate(-px, -py);
        }

        public void Concat(Matrix matrix) { if (matrix != null) PreConcat(matrix.V); }

        public bool ClipRect(Rect rect)
        {
            Record("ClipRect", null, Bounds(rect.Left, rect.Top, rect.Right, rect.Bottom), null);
            return true;
        }

        public void DrawARGB(int a, int r, int g, int b)
        {
            Record("DrawARGB", null, new float[] { a, r, g, b }, null);
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            Record("DrawBitmap", null, Bounds(left, top, left + bitmap.Width, top + bitmap.Height), paint);
        }

        public void DrawText(string text, float x, float y, Paint paint)
        {
            float dx, dy;
            matrix.MapPoint(x, y, out dx, out dy);
            Record("DrawText", text, new float[] { dx, dy }, paint);
        }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
            float x0, y0, x1, y1;
            matrix.MapPoint(startX, startY, out x0, out y0);
            matrix.MapPoint(stopX, stopY, out x1, out y1);
            Record("DrawLine", null, new float[] { x0, y0, x1, y1 }, paint);
        }

        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
            float x, y;
            matrix.MapPoint(cx, cy, out x, out y);
            double[] v = matrix.V;
            float scale = (float)Math.Sqrt(Math.Abs(v[0] * v[4] - v[1] * v[3]));
            Record("DrawCircle", null, new float[] { x, y, radius * scale }, paint);
        }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
            Record("DrawRect", null, Bounds(left, top, right, bottom), paint);
        }

        public void DrawRect(RectF rect, Paint paint) { DrawRect(rect.Left, rect.Top, rect.Right, rect.Bottom, paint); }

        public void DrawPath(Path path, Paint paint)
        {
            List<float> values = new List<float>();
            string verbs = "";
            foreach (KeyValuePair<char, PathPoint> p in path.Points)
            {
                float x, y;
                matrix.MapPoint(p.Value.X, p.Value.Y, out x, out y);
                values.Add(x);
                values.Add(y);
                verbs += p.Key;
            }
            Record("DrawPath", verbs, values.ToArray(), paint);
        }

        /// <summary>The device bounds of a rectangle under the current transform.</summary>
        float[] Bounds(float left, float top, float right, float bottom)
        {
            float[] xs = new float[4], ys = new float[4];
            matrix.MapPoint(left, top, out xs[0], out ys[0]);
            matrix.MapPoint(right, top, out xs[1], out ys[1]);
            matrix.MapPoint(right, bottom, out xs[2], out ys[2]);
            matrix.MapPoint(left, bottom, out xs[3], out ys[3]);
            return new float[] { xs.Min(), ys.Min(), xs.Max(), ys.Max() };
        }

        void Record(string name, string text, float[] values, Paint paint)
        {
            Calls.Add(new Call(name, text, values, paint));
        }
    }
}
