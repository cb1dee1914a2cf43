// Stand-in for the Android host: Android.Text (the TextChanged event's arguments, a paint for
// text, and StaticLayout, which wraps a text to a width and draws it line by line on the canvas)
// and Android.Text.Method (the password transformation a text view shows its text through).
using System;
using System.Collections.Generic;
using Android.Graphics;

namespace Android.Text
{
    public class TextPaint : Paint
    {
        public TextPaint(Paint p) : base(p) { }
    }

    public abstract class Layout : Java.Lang.Object
    {
        public sealed class Alignment : Java.Lang.Object
        {
            readonly string name;
            Alignment(string name) { this.name = name; }
            public static Alignment AlignNormal { get; } = new Alignment("ALIGN_NORMAL");
            public static Alignment AlignOpposite { get; } = new Alignment("ALIGN_OPPOSITE");
            public static Alignment AlignCenter { get; } = new Alignment("ALIGN_CENTER");
            public override string ToString() { return name; }
        }

        internal Layout() { }

        public abstract void Draw(Canvas canvas);
    }

    /// <summary>The text broken into lines that fit the width (at spaces, and at each line break),
    /// each drawn at its place under the alignment.</summary>
    public class StaticLayout : Layout
    {
        readonly List<string> lines = new List<string>();
        readonly TextPaint paint;
        readonly int width;
        readonly Alignment align;
        readonly float lineHeight;

        public StaticLayout(string source, TextPaint paint, int width, Layout.Alignment align, float spacingmult, float spacingadd, bool includepad)
        {
            this.paint = paint;
            this.width = width;
            this.align = align;
            lineHeight = (paint.Descent() - paint.Ascent()) * spacingmult + spacingadd;
            foreach (string para in (source ?? "").Replace("\r", "").Split('\n'))
            {
                string line = "";
                foreach (string word in para.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && paint.MeasureText(candidate) > width)
                    {
                        lines.Add(line);
                        line = word;
                    }
                    else
                    {
                        line = candidate;
                    }
                }
                lines.Add(line);
            }
        }

        public override void Draw(Canvas canvas)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].Length == 0)
                    continue;
                float w = paint.MeasureText(lines[i]);
                float x = align == Alignment.AlignCenter ? (width - w) / 2 : align == Alignment.AlignOpposite ? width - w : 0;
                canvas.DrawText(lines[i], x, i * lineHeight - paint.Ascent(), paint);
            }
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; private set; }
        public int Start { get; private set; }
        public int BeforeCount { get; private set; }
        public int AfterCount { get; private set; }
    }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod
    {
    }

    /// <summary>A text view with this method shows its text as dots.</summary>
    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        static readonly PasswordTransformationMethod instance = new PasswordTransformationMethod();

        PasswordTransformationMethod() { }

        public static PasswordTransformationMethod Instance
        {
            get { return instance; }
        }
    }
}
