// Stand-in for the Android host: the parts of Java.Lang (besides Object, in Lang.cs) that the app calls.
using System;

namespace Java.Lang
{
    public interface IRunnable
    {
        void Run();
    }

    public class IllegalArgumentException : System.Exception
    {
        public IllegalArgumentException() { }

        public IllegalArgumentException(string message) : base(message) { }
    }

    public sealed class Math
    {
        Math() { }

        public static float Min(float a, float b)
        {
            // Java's min: NaN if either is NaN, and -0.0 is less than 0.0.
            if (float.IsNaN(a) || float.IsNaN(b)) return float.NaN;
            if (a == 0f && b == 0f) return float.IsNegative(a) ? a : b;
            return a <= b ? a : b;
        }
    }
}

namespace Java.Interop
{
    /// <summary>Exposes the method's result as the static Java field Name (e.g. a parcelable's CREATOR).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ExportFieldAttribute : Attribute
    {
        public ExportFieldAttribute(string name) { Name = name; }

        public string Name { get; private set; }
    }
}
