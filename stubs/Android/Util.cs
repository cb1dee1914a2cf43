// Stand-in for the Android host: Android.Util (the unit of a text size, the attribute set a view
// can be built with).
namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
    }

    public interface IAttributeSet
    {
    }
}
