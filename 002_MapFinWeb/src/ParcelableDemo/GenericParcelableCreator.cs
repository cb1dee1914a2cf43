/*
 * Android CREATOR object that rebuilds T from a Parcel through the supplied function and allocates
 * arrays of T.
 */
namespace ParcelableDemo
{
	using System;
	using Android.OS;

	public sealed class GenericParcelableCreator<T> : Java.Lang.Object, IParcelableCreator
		where T : Java.Lang.Object, new()
	{
		readonly Func<Parcel, T> _createFunc;

		public GenericParcelableCreator (Func<Parcel, T> createFromParcelFunc)
		{
			_createFunc = createFromParcelFunc;
		}

		public Java.Lang.Object CreateFromParcel (Parcel source)
		{
			return _createFunc (source);
		}

		public Java.Lang.Object[] NewArray (int size)
		{
			// Returns empty slots of T for Android to fill.
			return new T[size];
		}
	}
}
