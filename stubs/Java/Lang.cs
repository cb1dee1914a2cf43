// Stand-in for the Android host: Java.Lang.Object, the base of the Java-bound types, and
// Android.Runtime's JavaCast. It boxes a plain .NET value where the app converts one.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        readonly object value;

        public Object() { }

        Object(object value) { this.value = value; }

        public static implicit operator Object(int v) { return new Object(v); }
        public static implicit operator Object(double v) { return new Object(v); }
        public static implicit operator Object(string v) { return v == null ? null : new Object(v); }
        public static explicit operator int(Object o) { return (int)o.value; }

        /// <summary>The boxed .NET value, or null for a Java-bound object.</summary>
        public object Value { get { return value; } }

        public override string ToString() { return value != null ? value.ToString() : base.ToString(); }

        public void Dispose() { }
    }
}

namespace Android.Runtime
{
    public static class Extensions
    {
        public static T JavaCast<T>(this Java.Lang.Object o) where T : class { return (T)(object)o; }
    }
}
