/*
 * Vertical zoom slider drawn over the map: it paints a level marker at a height given by Zoom and
 * turns taps into zoom changes on the MapView. Touch coordinates are divided by the map's scale
 * factors while the canvas is multiplied by them. This way the drawing and the tap tests both work
 * in the same unscaled track between 50 and 250. Callers keep the marker in step with outside zoom
 * changes through SetLev.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Hardware;
using Android.OS;
using System.IO;
using Android.Locations;
using Android.Graphics;
using Android.Graphics.Drawables;
using Lucuma;
using Lucuma.Libs;
using System.Net.Mail;
using System.Net.Security;





namespace MapFinWeb
{
    public class ZView : ImageView, View.IOnTouchListener
    {
        private MapView mv;
        private ALTABEX mMap;
        Android.Graphics.Bitmap zLev;
        public int Zoom;

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // Dividing by the scale factors before dispatch lets OnTouch compare y against the
            // unscaled 50 and 250 limits.
            e.SetLocation(e.GetX() / mMap.mScaleFactorX, e.GetY() / mMap.mScaleFactorY);
            return base.DispatchTouchEvent(e);
        }
        public ZView(Context context, MapView mv, ALTABEX mMap)
            : base(context)
        {
            this.mv = mv;
            this.mMap = mMap;
            SetOnTouchListener(this);

            System.IO.Stream sr = base.Context.Assets.Open("ZLevel.png");
            zLev = BitmapFactory.DecodeStream(sr);
            sr.Close();
            Zoom = 0;
        }
        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
            base.OnDraw(canvas);
            canvas.Scale(mMap.mScaleFactorX, mMap.mScaleFactorY);
            try
            {
                // The marker's top is at 50 + (19 - Zoom) * 10, so Zoom 0 puts it at 240 and Zoom
                // 19 at 50.
                canvas.DrawBitmap(zLev, 0, 50 + (20 - (1 + Zoom)) * (200 / 20), new Paint());
            }
            catch { }
        }
        public void SetLev(int z)
        {
            Zoom = z;
            this.Invalidate();
            this.RefreshDrawableState();
        }
        public bool OnTouch(View v, MotionEvent e)
        {
            //确定触点的坐标
            MotionEventActions action = e.Action;

            try
            {
                if (action == MotionEventActions.Down)
                {
                    int y = (int)(e.GetY() );
                    if (y < 50)
                    {
                        mv.zoomIn();
                        Zoom = mv.getZoom();
                        mv.refresh();
                        // The toast shows Zoom + 1, so level 0 appears as 1.
                        Android.Widget.Toast.MakeText(mv.mMap.Context, "Zoom Level: " + (Zoom + 1).ToString(), ToastLength.Short).Show();
                    }
                    else if (y > 250)
                    {
                        mv.zoomOut();
                        Zoom = mv.getZoom();
                        mv.refresh();
                        Android.Widget.Toast.MakeText(mv.mMap.Context, "Zoom Level: " + (Zoom + 1).ToString(), ToastLength.Short).Show();
                    }
                    else
                    {
                        // Taps inside the track map linearly to levels 20 down to 0: y 50 gives
                        // 20, y 150 gives 20 - ceil(10) = 10, and y 250 gives 0.
                        mv.setZoom(20 - (int)Math.Ceiling((y - 50) * 20d / 200));
                        Zoom = mv.getZoom();
                        mv.refresh();
                         Android.Widget.Toast.MakeText(mv.mMap.Context, "Zoom Level: " + (Zoom + 1).ToString(), ToastLength.Short).Show();
                    }
                }
            }
            catch { }

            // Any exception from the zoom calls is swallowed, and false is returned either way.
            return false;
        }

    }
}
