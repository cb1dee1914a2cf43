// Stand-in for the Android host: Android.Runtime's marker of an int parameter bound as an enum
// (JavaCast, the rest of Android.Runtime the app calls, is in stubs/Java/Lang.cs).
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
