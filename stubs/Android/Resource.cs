// Stand-in for the Android host: Android.Resource, the ids of the platform's own resources.
namespace Android
{
    public sealed partial class Resource
    {
        public sealed class Layout
        {
            /// <summary>The platform's layout of a spinner item: one text view.</summary>
            public const int SimpleSpinnerItem = 17367048;
        }

        public sealed class Drawable
        {
            /// <summary>The platform's map icon.</summary>
            public const int IcDialogMap = 17301546;
        }
    }
}
