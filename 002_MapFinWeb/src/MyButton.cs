/*
 * A Button that lays out and draws through mMap's scale factors: its bounds are multiplied before
 * layout, and its content is drawn on a canvas scaled by mScaleFactorX and mScaleFactorY.
 */
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Net;

using Android.Hardware;

using Android.Text;

using Android.App;
using Android.Database;
using Android.Database.Sqlite;

using Android.Graphics.Drawables;
using Android.Content.Res;
using System.Runtime;


namespace MapFinWeb
{
	public class MyButton: Button
	{
		ALTABEX mMap;

		public MyButton (Context context, ALTABEX mMap) : base (context)
		{
			this.mMap = mMap;
		}


		protected override void DispatchDraw (Android.Graphics.Canvas canvas)
		{

			// Only the matrix is saved. Restore puts it back so the scale does not carry into
			// later drawing.
			canvas.Save (SaveFlags.Matrix);

			canvas.Scale (this.mMap.mScaleFactorX, mMap.mScaleFactorY);
			base.DispatchDraw (canvas);
			canvas.Restore ();
		}


		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			// Bounds are multiplied before the base call, e.g. l 10 with mScaleFactorX 1.5 becomes
			// 15.
			base.OnLayout (changed, (int)(l * this.mMap.mScaleFactorX), (int)(t * mMap.mScaleFactorY), (int)(r * this.mMap.mScaleFactorX), (int)(b * this.mMap.mScaleFactorY));
		}

	}
}
