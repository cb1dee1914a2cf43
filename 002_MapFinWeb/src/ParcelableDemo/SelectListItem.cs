/*
 * Parcelable pair of an int Id and a string Name, so items can be written to and rebuilt from an
 * Android Parcel.
 */
namespace ParcelableDemo
{
	using Android.OS;

	public sealed class SelectListItem : Java.Lang.Object, IParcelable
	{
		/// <summary>
		/// ExportField publishes the returned creator as the static CREATOR field that Android
		/// looks up when unparceling.
		/// </summary>
		[Java.Interop.ExportField("CREATOR")]
		public static GenericParcelableCreator<SelectListItem> GetCreator ()
		{
			return _creator;
		}

		static readonly GenericParcelableCreator<SelectListItem> _creator
			= new GenericParcelableCreator<SelectListItem> ((parcel) => new SelectListItem (parcel));

		// private constructor needed to create SelectListItem from parcel
		SelectListItem (Parcel parcel)
		{
			// Read order must match WriteToParcel: Id first, then Name.
			Id = parcel.ReadInt ();
			Name = parcel.ReadString ();
		}

		public SelectListItem ()
		{
		}

		public SelectListItem (int id, string name)
		{
			Id = id;
			Name = name;
		}

		public int Id {
			get;
			set;
		}

		public string Name {
			get;
			set;
		}

		public int DescribeContents ()
		{
			return 0;
		}

		public void WriteToParcel (Parcel dest, [Android.Runtime.GeneratedEnum] ParcelableWriteFlags flags)
		{
			dest.WriteInt (Id);
			dest.WriteString (Name);
		}
	}
}
