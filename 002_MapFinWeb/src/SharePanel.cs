/*
 * Shows a fixed-layout panel of labels, edit boxes and buttons over a map object, which it uses
 * for scale factors and as the store for sharing and tracking state. Drawing is shrunk by the
 * inverse of the map's X and Y scale factors, and touch coordinates are multiplied by the same
 * factors, so children keep their unscaled positions. Button handlers copy the username, password
 * and on/off flags into the map object. Registration checks the input, then calls the map's mail
 * object (Init, UserExists, CreateUser) with the device's non-IPv4 address.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace MapFinWeb
{
	public class SharePanel:AbsoluteLayout
	{

		public ALTABEX mMap;
		public Spinner spnWActivity;
		public EditText edUserName;
		public EditText edPassword;
    
		protected override void DispatchDraw (Android.Graphics.Canvas canvas) {
			// Save and Restore keep the scale from carrying over into the parent's later drawing.
			canvas.Save (SaveFlags.Matrix);
		
			// Example: with dScaleFactorX = 2 the canvas is scaled by 0.5, so a child laid out at
			// x = 250 is drawn at 125 px.
			canvas.Scale ((float)(1.0/mMap.dScaleFactorX), (float)(1.0/mMap.dScaleFactorY));
			base.DispatchDraw (canvas);
			canvas.Restore();	
		
		}
		public override bool DispatchTouchEvent (MotionEvent e)
		{
			// The inverse of DispatchDraw, applied in place on the event: a tap at screen x = 125
			// with factor 2 becomes x = 250, where the child was laid out.
			e.SetLocation (e.GetX () * mMap.dScaleFactorX, e.GetY () * mMap.dScaleFactorY);
			return base.DispatchTouchEvent (e);
		}
		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			int iCount = ChildCount;

			AbsoluteLayout.LayoutParams ll;
			// Runs on every layout pass, so text sizes follow the current scale factors, and the
			// sizes set in the constructor last only until the first layout.
			for (int i = 0; i < iCount; i++) {
				View child = GetChildAt (i);
				ll = (AbsoluteLayout.LayoutParams) child.LayoutParameters;

				child.LayoutParameters = ll;

				// A child that cannot be cast to TextView throws here and is passed over by the
				// empty catch.
				try {
					// The two section headings keep their 20 px size. Every other text becomes 12
					// px times the smaller factor, e.g. factors 1.5 and 2 give 18 px.
					if (((TextView)child).Text.CompareTo ("Broadcast Location") != 0 && ((TextView)child).Text.CompareTo ("Track Someone's Activity") != 0)
						((TextView)child).SetTextSize (ComplexUnitType.Px, 12 * Math.Min (mMap.dScaleFactorX, mMap.dScaleFactorY));
				} catch {
				}
			}
			base.OnLayout (changed, l, t, r, b);
		}

		/// <summary>
		/// Walks every network interface and its addresses, skipping loopback ones, and returns the
		/// first match upper-cased. With useIPv4 false it returns the first non-IPv4 address with
		/// any zone after '%' cut off, e.g. "FE80::1%WLAN0" gives "FE80::1". Returns "--" if
		/// nothing matches or anything throws.
		/// </summary>
		public String getIPAddress(Boolean useIPv4) {
			try {
				foreach(Java.Net.NetworkInterface netint in Java.Util.Collections.List(Java.Net.NetworkInterface.NetworkInterfaces))
				{
					foreach(Java.Net.InetAddress inetAddress in Java.Util.Collections.List(netint.InetAddresses))
					{
						if (!inetAddress.IsLoopbackAddress) {
							String sAddr = inetAddress.HostAddress.ToUpper();
                            
							bool isIPv4 = Org.Apache.Http.Conn.Util.InetAddressUtils.IsIPv4Address(sAddr);
							if (useIPv4) {
								if (isIPv4) 
									return sAddr; }
							else {
								if (!isIPv4) {
									int delim = sAddr.IndexOf('%'); 
									return delim<0 ? sAddr : sAddr.Substring(0, delim);
								}
							}
						}
					}
				}
			} catch {
			} // for now eat exceptions
			return "--";
		}
		/// <summary>
		/// Positions are given as (width, height, x, y) in the unscaled space that DispatchDraw and
		/// DispatchTouchEvent map to the screen.
		/// </summary>
		public SharePanel (Context context, ALTABEX mMap) : base (context)
		{
			this.mMap = mMap;

            
			TextView tvLabelBroadcast = new TextView (context);
			LayoutParams layoutParamsLabelBroadcast = new LayoutParams (1280, 40, 40, 20);
			tvLabelBroadcast.Text = "Broadcast Location";
			tvLabelBroadcast.SetTextSize (Android.Util.ComplexUnitType.Px, 20);
			tvLabelBroadcast.SetTextColor (Color.Blue);
			AddView (tvLabelBroadcast, layoutParamsLabelBroadcast);
		
			TextView tvL1 = new TextView (context);
			LayoutParams layoutParamsL1 = new LayoutParams (120, 40, 50, 78);
			tvL1.Text = "Username";
			tvL1.SetTextSize (Android.Util.ComplexUnitType.Px, 16);
			tvL1.SetTextColor (Color.Blue);
			AddView (tvL1, layoutParamsL1);
		
			TextView tvL2 = new TextView (context);
			LayoutParams layoutParamsL2 = new LayoutParams (120, 40, 50, 118);
			tvL2.Text = "Password";
			tvL2.SetTextSize (Android.Util.ComplexUnitType.Px, 16);
			tvL2.SetTextColor (Color.Blue);
			AddView (tvL2, layoutParamsL2);
			edUserName = new EditText (context);
			LayoutParams layoutParamsE1 = new LayoutParams (200, 40, 130, 70);
			edUserName.Text = "";
			edUserName.SetTextColor (Color.Blue);
			AddView (edUserName, layoutParamsE1);
			edPassword = new EditText (context);
			LayoutParams layoutParamsE2 = new LayoutParams (200, 40, 130, 110);
			edPassword.Text = "";
			edPassword.SetTextColor (Color.Blue);
			edPassword.TransformationMethod = PasswordTransformationMethod.Instance;
			AddView (edPassword, layoutParamsE2);
		
			Button bShare = new Button (context);
			LayoutParams layoutParamsBS = new LayoutParams (80, 40, 250, 150);
			bShare.Text = "Share";
			AddView (bShare, layoutParamsBS);
		
			Button bReg = new Button (context);
			LayoutParams layoutParamsBR = new LayoutParams (80, 40, 50, 150);
			bReg.Text = "Register";
			AddView (bReg, layoutParamsBR);
		
			Button bLogin = new Button (context);
			LayoutParams layoutParamsLI = new LayoutParams (80, 40, 150, 150);
			bLogin.Text = "Log In";
			AddView (bLogin, layoutParamsLI);
        
			Button bClosel = new Button (context);
			LayoutParams layoutParamsBCl = new LayoutParams (70, 35, 272, 20);
			bClosel.Text = "Close";
			AddView (bClosel, layoutParamsBCl);
		
			TextView tvLabelTrack = new TextView (context);
			LayoutParams layoutParamsLabelTrack = new LayoutParams (1280, 40, 40, 200);
			tvLabelTrack.Text = "Track Someone's Activity";
			tvLabelTrack.SetTextSize (Android.Util.ComplexUnitType.Px, 20);
			tvLabelTrack.SetTextColor (Color.Blue);
			AddView (tvLabelTrack, layoutParamsLabelTrack);
		
			TextView tvWhom = new TextView (context);
			LayoutParams layoutParamsWH = new LayoutParams (120, 40, 50, 248);
			tvWhom.Text = "Username";
			tvWhom.SetTextSize (Android.Util.ComplexUnitType.Px,16);
			tvWhom.SetTextColor (Color.Blue);
			AddView (tvWhom, layoutParamsWH);
		
			EditText etWActivity = new EditText (context);
			LayoutParams layoutParamsWActivity = new LayoutParams (200, 40, 130, 240);
			etWActivity.Text = "";
			etWActivity.SetTextColor (Color.Blue);
			AddView (etWActivity, layoutParamsWActivity);
		
			Button bConnect = new Button (context);
			LayoutParams layoutParamsBConnect = new LayoutParams (80, 40, 50, 280);
			bConnect.Text = "Track";
			AddView (bConnect, layoutParamsBConnect);
		
			Button bFindMe = new Button (context);
			LayoutParams layoutParamsBFindMe = new LayoutParams (180, 40, 150, 280);
			bFindMe.Text = "Center On Map";
			AddView (bFindMe, layoutParamsBFindMe);

			// The background image comes from the app assets and is scaled to 450 x 370. The
			// stream is closed once the bitmap is decoded.
			System.IO.Stream stream = context.Assets.Open ("PanelS.png");
			Bitmap bitmap = BitmapFactory.DecodeStream (stream);
			stream.Close ();
			Bitmap thumbImage = Bitmap.CreateScaledBitmap (bitmap, 450, 370, true);
			BitmapDrawable drawable = new BitmapDrawable (thumbImage);

			SetBackgroundColor(Color.BlueViolet);
			// Alpha 110 of 255 lets the map show through the panel.
			drawable.SetAlpha(110);
			this.SetBackgroundDrawable (drawable);

			// Close hides the panel, then calls back into the map to restore its 3D view and clear
			// the background of its sp member.
			bClosel.Click += delegate
			{
				Visibility = Android.Views.ViewStates.Invisible;
				mMap.Restore3DViewState();
				mMap.sp.SetBackgroundColor(Android.Graphics.Color.Transparent);
			};	

			bReg.Click += bReg_Click;

			bShare.Click += delegate
			{
			};

			bLogin.Click += delegate
			{
				// The button's own label holds the logged-in state. "Log In" logs in, and any
				// other label logs out and clears mMap.Sharing.
				if (bLogin.Text.CompareTo("Log In") == 0)
				{
					try
					{
						getIPAddress(false);
						mMap.Sharing = true;
					}
					catch
					{
						// On an exception the label stays "Log In" and no name or password is
						// stored.
						Toast.MakeText(mMap.Context, "Error While Logging In!", ToastLength.Long).Show();
                        return;
					}
                    
					bLogin.SetText("Log Out", TextView.BufferType.Normal);
					mMap.Sharing = true;
					// The name and password are copied as they are when the button is pressed.
					// Later edits to the boxes do not reach the map until the next login.
					mMap.SharingName = edUserName.Text;
					mMap.SharingPass = edPassword.Text;
					return;
				}
				else
				{
					bLogin.SetText("Log In", TextView.BufferType.Normal);
					mMap.Sharing = false;
				}
                
			};

			bConnect.Click += delegate
			{
				// Toggles between "Track" and "Stop" in the same way as the login button. The name
				// to track is copied only when tracking starts.
				if (bConnect.Text.CompareTo("Track") == 0)
				{
					bConnect.SetText("Stop", TextView.BufferType.Normal);
					mMap.Tracking = true;
					mMap.TrackingName = etWActivity.Text;
				}
				else
				{
					bConnect.SetText("Track", TextView.BufferType.Normal);
					mMap.Tracking = false;
				}
                
			};

			bFindMe.Click += delegate
			{
			};
		}
		void bReg_Click(object sender, EventArgs e)
		{
            // Rejects an empty username or one that contains any of : < > . , / \ |.
            if (edUserName.Text.Length < 1 || edUserName.Text.Contains(":") || edUserName.Text.Contains("<")
                || edUserName.Text.Contains(">") || edUserName.Text.Contains(".") || edUserName.Text.Contains(",")
                || edUserName.Text.Contains("/") || edUserName.Text.Contains("\\") || edUserName.Text.Contains("|"))
            {
                Toast.MakeText(mMap.Context, "Error in Username!", ToastLength.Long).Show();
                return;
            }
           
            // The password only has to be at least 6 characters long. Its content is not checked.
            if (edPassword.Text.Length < 6)
            {
                Toast.MakeText(mMap.Context, "Password should be atleast 6 characters!", ToastLength.Long).Show();
                return;
            }

			try
			{
			    String sAddress = getIPAddress(false);
			    bool b = false;

			    String UN = edUserName.Text;
			    String PW = edPassword.Text;

						// Init runs before the queries. Because of the short-circuit, CreateUser
						// is called only when UserExists returns false. A false result from either
						// call shows the "already exists" message.
						mMap.mail.Init();
						b = !mMap.mail.UserExists(UN) && mMap.mail.CreateUser(UN, PW, sAddress);
						if (!b)
						Toast.MakeText(mMap.Context, "Sorry - Username already exists!", ToastLength.Long).Show();
						else
						Toast.MakeText(mMap.Context, "You're now registered! Please Press Log In.", ToastLength.Long).Show();
			}
			catch(Exception)
			{
			    // Any exception from the address lookup or the mail calls ends here with a generic
			    // error message.
			    Toast.MakeText(mMap.Context, "Error creating Username!", ToastLength.Long).Show();
			}
		}
	}
}
