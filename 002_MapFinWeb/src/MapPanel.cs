/*
 * Builds a panel that switches the shared map between online tile sources and offline SQLite tile
 * files, deletes offline files, and downloads a chosen region into a new offline file. Widgets sit
 * at fixed coordinates, and the panel is drawn and touched through the host's scale factors. The
 * constructor creates every widget and wires the button handlers. Picking a category rebuilds the
 * source spinner, and picking a source swaps the tile database, mode and provider on both map
 * views of mMap. Creating a map spans several calls: Create raises mMap.twoCActive, Done proceeds
 * only once mMap.twoCState reaches 2 (this panel only ever resets it to 0), and Cancel clears the
 * state or aborts a running download.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
 
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Database.Sqlite;
using Android.Database;
using Java.Net;
using Java.IO;

using MailLib;
using MapFinWeb;

using GMap.NET;
using GMap.NET.MapProviders;

namespace MapFinWeb
{
	/// <summary>
	/// The Map Menu
	/// Allows to choose Online and Offline maps, delete Offline maps
    /// and create Offline maps by downloading a selected region
	/// </summary>
    public class MapPanel : AbsoluteLayout
    {
        /// <summary>
        /// Shared host object: this panel reads its scale factors, map list and flags, and writes
        /// its tile databases, providers, map type and region-selection state.
        /// </summary>
        public ALTABEX mMap;

        public List<string> Name1;
        public List<string> Name2;
        public List<double> Long;
        public List<double> Lat;
        public List<double> Dist;
        public List<string> Phone;
        public List<string> Web;
        public List<string> zName1;
        public List<string> zName2;
        public List<double> zLong;
        public List<double> zLat;
        public List<double> zDist;
        public List<string> zPhone;
        public List<string> zWeb;
		
        /// <summary>
        /// Source spinner, filled with online providers or offline file names. It is replaced by a
        /// new instance whenever the category changes or a map is deleted, so code must read the
        /// field again rather than keep an old reference.
        /// </summary>
        public Spinner spCATW;
        /// <summary>
        /// Category spinner: position 0 means Online and position 1 means Offline. The delete,
        /// source and category handlers all branch on this position.
        /// </summary>
        public Spinner spCAT;
        public ArrayAdapter<String> spnWW;
        public AbsoluteLayout.LayoutParams spWCATB;
        /// <summary>
        /// Status line for instructions, load messages and the download tile count.
        /// </summary>
        public TextView tIns;
        /// <summary>
        /// Name for the next offline map; Done turns it into the file name, and choosing an online
        /// source presets it.
        /// </summary>
        public EditText oName;

		/// <summary>
		/// Draws the children with the canvas scaled by the inverse screen scale factor
		/// </summary>
        protected override void DispatchDraw(global::Android.Graphics.Canvas canvas)
        {
            // The matrix is saved so the inverse scale applies only to the children and is undone
            // by Restore after they are drawn.
            canvas.Save(SaveFlags.Matrix);
            canvas.Scale(
                    1 / mMap.dScaleFactorX,
                    1 / mMap.dScaleFactorY);
            base.DispatchDraw(canvas);
            canvas.Restore();
        }

		/// <summary>
		/// Scales the touch location by the screen scale factor
		/// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // Touch coordinates get the inverse of the draw scale, so a tap lands on the child
            // drawn under the finger. With dScaleFactorX = 2, a child at x = 200 is drawn at
            // screen x = 100, and a tap at 100 is turned back into 200.
            e.SetLocation(
                    e.GetX() * mMap.dScaleFactorX,
                    e.GetY() * mMap.dScaleFactorY);
            return base.DispatchTouchEvent(e);
        }


		/// <summary>
		/// The Scalable LAyout method, IMPORTANT for so many devices!
		/// </summary>
        protected override void OnLayout(
                bool changed, int l, int t, int r, int b)
        {
            // Rescales text on every child each layout pass. Children that are not TextViews, such
            // as the spinners, throw at the cast and are skipped by the empty catch. An exception
            // skips the remaining steps for that child only.
            int childCount = this.ChildCount;
            for (int i = 0; i < childCount; i++)
            {
                View childView = this.GetChildAt(i);
                AbsoluteLayout.LayoutParams childParams = (AbsoluteLayout.LayoutParams)
                        childView.LayoutParameters;
                childView.LayoutParameters = childParams;
                try{
                    // The two blue headings keep their 20 px size. Other text becomes 12 times the
                    // smaller scale factor, so factors 1.5 and 2 give 18 px.
                    if (!((TextView)childView).Text.Equals("Maps Collection") &&
						!((TextView)childView).Text.Equals("Create Offline Map"))
                {
                    ((TextView)childView).SetTextSize(ComplexUnitType.Px, 12 * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));
                }
                if (childView.GetType().Equals(typeof(Android.Widget.Button)))
                {
                    ((TextView)((Android.Widget.AdapterView)((Android.Widget.Spinner)childView)).SelectedView).SetTextSize(ComplexUnitType.Px, 12*Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));   
                }
                } catch {
				}
            }

            // Positions come from the children's AbsoluteLayout params, so the base layout runs
            // after the text sizes are set.
            base.OnLayout(changed, l, t, r, b);

        }
		


		/// <summary>
		/// Builds the map selection and offline map creation panel
		/// </summary>
        public MapPanel(Context context, ALTABEX mMap) : base(context)
        {


            // The layout positions below are fixed numbers
            // scaled later by the factors in mMap.
            this.mMap = mMap;
 
            

                // Create a textview- this will be the title of the menu
                TextView tvTitle = new TextView(context);
                //  the Layout will be added at well, this allows later programatic location setting
                AbsoluteLayout.LayoutParams   titleParams = new AbsoluteLayout.LayoutParams(
                        1280, 40, 40, 28);

                // Set the default Title text
                tvTitle.Text = "Maps Collection";
                // Heading sizes are raw pixels; OnLayout deliberately leaves both headings out of
                // its rescaling.
                tvTitle.SetTextSize(Android.Util.ComplexUnitType.Px,20);

                tvTitle.SetTextColor(Android.Graphics.Color.Blue);
                // Add the Title to the View
                this.AddView(tvTitle, titleParams);
                // Create the Spinner


                 spCAT = new Spinner(context);
                // Set the Spinner elements
                ArrayAdapter<String> spCATads = new ArrayAdapter<String>(
                        context, Android.Resource.Layout.SimpleSpinnerItem);
				// Adapter order fixes the meaning of spCAT positions: 0 is Online and 1 is
				// Offline.
				spCATads.Add("Online");
				spCATads.Add("Offline");
				
                // Assign them to the Spinner
                spCAT.Adapter = spCATads;
                // Add the Spinner to the View
                 AbsoluteLayout.LayoutParams  spCATB = new AbsoluteLayout.LayoutParams(
                            340, 45+(int)(5*(mMap.dScaleFactorX/3)), 40, 60);
                // Spinner height grows with the X factor: 45 + (int)(5 * dScaleFactorX / 3), so a
                // factor of 3 gives 50.
                this.AddView(spCAT, spCATB);
                 // The handler is attached after the initial selection of Online.
                 spCAT.SetSelection(0);
                 spCAT.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spCAT_ItemSelected);

                 // No ItemSelected handler is attached to this first source spinner here;
                 // SetSelHand attaches one.
                 spCATW = new Spinner(context);
                 ArrayAdapter<String> spCATadsW = new ArrayAdapter<String>(
                        context, Android.Resource.Layout.SimpleSpinnerItem);
                
                 // Entries keep MapList order, so a source's position equals the provider index
                 // that the source handler stores in mapProvider and WebTileInd.
                 for (int i = 0; i < mMap.MapList.Count; i++)
                 {
                     spCATadsW.Add(mMap.MapList[i].ToString());
                 }

                 


                // Assign them to the Spinner
                 spCATW.Adapter = spCATadsW;
                // Add the Spinner to the View
                 AbsoluteLayout.LayoutParams  spCATWB = new AbsoluteLayout.LayoutParams(
                            340, 45+(int)(5*(mMap.dScaleFactorX/3)), 40, 100);
                 this.AddView(spCATW, spCATWB);


                 // Create a textview- this will be the title of the menu
                 TextView tvCreateTitle = new TextView(context);
                 //  the Layout will be added at well, this allows later programatic location setting
                 AbsoluteLayout.LayoutParams createTitleParams = new AbsoluteLayout.LayoutParams(
                         1280, 40, 40, 150);

                 // Set the default Title text
                 tvCreateTitle.Text = "Create Offline Map";
                 tvCreateTitle.SetTextSize(Android.Util.ComplexUnitType.Px, 20);

                 tvCreateTitle.SetTextColor(Android.Graphics.Color.Blue);
                 // Add the Title to the View
                 this.AddView(tvCreateTitle, createTitleParams);

                 Button bCreate = new Button(context);
                 AbsoluteLayout.LayoutParams bCreateParams = new AbsoluteLayout.LayoutParams(
                         80, 40, 40, 220);
                 bCreate.Text = "Create";

                AddView(bCreate, bCreateParams);


                // Button to delete the selected offline map
                 Button bDelete = new Button(context);
                 AbsoluteLayout.LayoutParams bDeleteParams = new AbsoluteLayout.LayoutParams(
                         80, 40, 301, 220);
                 bDelete.Text = "Delete";

                AddView(bDelete, bDeleteParams);


				
                 // Default name for a new offline map; Done replaces its spaces with underscores
                 // before using it as a file name.
                 oName = new EditText(context);
                 AbsoluteLayout.LayoutParams oParams = new AbsoluteLayout.LayoutParams(
                         178, 40, 122, 220);
                 oName.Text = "Offline Map 1";
                AddView(oName, oParams);

                 // Status line starts empty; Create, Cancel, Done and the source handler write to
                 // it.
                 tIns = new TextView(context);
                 AbsoluteLayout.LayoutParams tParams = new AbsoluteLayout.LayoutParams(
                           180, 40, 40, 270);
                tIns.SetTextSize(Android.Util.ComplexUnitType.Px, 14);
				tIns.Text = "";
                 tIns.SetTextColor(Android.Graphics.Color.Black);
                AddView(tIns, tParams);
                
                
                Spinner spMinW = new Spinner(context);
                ArrayAdapter<String> spMinWads = new ArrayAdapter<String>(
                        context, Android.Resource.Layout.SimpleSpinnerItem);
                // Twenty entries, where position p stands for zoom p + 1; Done converts positions
                // back to zoom levels the same way.
                for (int i = 1; i <= 20; i++)
                {
                    spMinWads.Add("Min. Zoom " + i.ToString());
                }

                // Assign them to the Spinner
                spMinW.Adapter = spMinWads;
                // Add the Spinner to the View
                AbsoluteLayout.LayoutParams spMinWB = new AbsoluteLayout.LayoutParams(
                           165, 45 + (int)(5 * (mMap.dScaleFactorX / 3)), 40, 170);
                this.AddView(spMinW, spMinWB);
                // This handler only rescales the shown item's text; Done reads the selection
                // directly.
                spMinW.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spMinW_ItemSelected);

                Spinner spMaxW = new Spinner(context);
                ArrayAdapter<String> spMaxWads = new ArrayAdapter<String>(
                       context, Android.Resource.Layout.SimpleSpinnerItem);
                for (int i = 1; i <= 20; i++)
                {
                    spMaxWads.Add("Max. Zoom " + i.ToString());
                }

                // Assign them to the Spinner
                spMaxW.Adapter = spMaxWads;
                // Add the Spinner to the View
                AbsoluteLayout.LayoutParams spMaxWB = new AbsoluteLayout.LayoutParams(
                          170, 45 + (int)(5 * (mMap.dScaleFactorX / 3)), 210, 170);
                this.AddView(spMaxW, spMaxWB);
                spMaxW.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spMaxW_ItemSelected);

                // Position 7 is "Min. Zoom 8" and position 10 is "Max. Zoom 11", so the default
                // download covers zooms 8 to 11.
                spMinW.SetSelection(7);
                spMaxW.SetSelection(10);
				
                // Finish region selection and start the download
                Button bDone = new Button(context);
                AbsoluteLayout.LayoutParams bDoneParams = new AbsoluteLayout.LayoutParams(
                        80, 35, 220, 260);
                bDone.Text = "Done";

                AddView(bDone, bDoneParams);


                // Cancel region selection or running download
                Button bCancel = new Button(context);
                AbsoluteLayout.LayoutParams bCancelParams = new AbsoluteLayout.LayoutParams(
                        80, 35, 301, 260);
                bCancel.Text = "Cancel";

                AddView(bCancel, bCancelParams);


                // Close Panel Button
                 Button bClose = new Button(context);
                 AbsoluteLayout.LayoutParams bCloseParams = new AbsoluteLayout.LayoutParams(
                         70, 35, 312, 20);
                 bClose.Text = "Close";

                AddView(bClose, bCloseParams);
                // The PanelS.png asset stream is closed once decoded, and the bitmap is stretched
                // to 450 by 370 pixels for the background.
                System.IO.Stream iW = base.Context.Assets.Open("PanelS.png");
                global::Android.Graphics.Bitmap bitWP = global::Android.Graphics.BitmapFactory.DecodeStream(iW);
                iW.Close();
                Bitmap bmbP = Bitmap.CreateScaledBitmap(bitWP, 450, 370, true);
                BitmapDrawable nBW = new BitmapDrawable(bmbP);



				 // Set the Background
				 this.SetBackgroundColor(Android.Graphics.Color.BlueViolet);
                 // The colour is replaced at once by the bitmap drawable, which carries the alpha.
                 nBW.SetAlpha(110);
                 // An alpha of 110 out of 255 leaves the map visible through the panel.
                 this.SetBackgroundDrawable(nBW);				
				

                // Close only hides the panel, so its widgets and state survive for the next time
                // it is shown. It then restores the host's 3D view state and clears the background
                // of mMap.mp.
                bClose.Click += (sender, e) =>
                {
                    this.Visibility = ViewStates.Invisible;
                    mMap.Restore3DViewState();
                    mMap.mp.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
                    
                };


                bDelete.Click += (sender, e) =>
                {
                    // Deletion applies only in the Offline category, where the source spinner
                    // lists file names.
                    if (spCAT.SelectedItemPosition == 1)
                    {
                        if (spCATW.SelectedItem != null)
                        {

                            // The file name is the selected entry plus ".sqlitedb" in the
                            // TripEveryDay/Maps folder on external storage.
                            Java.IO.File file = new Java.IO.File(
                                Android.OS.Environment.ExternalStorageDirectory + "/TripEveryDay/Maps/", spCATW.SelectedItem.ToString() + ".sqlitedb");
                            file.Delete();
                            // The toast reads the selected name before the spinner is replaced
                            // below, so it shows the deleted map's name.
                            Toast.MakeText(mMap.Context, "Offline Map: " + spCATW.SelectedItem.ToString() + " Deleted", ToastLength.Long).Show();
                            // The source spinner is rebuilt from the folder contents so the
                            // deleted file disappears from the list.
                            this.RemoveView(spCATW);
                            spCATW = new Android.Widget.Spinner(mMap.Context);
                            ArrayAdapter<String> spCATadsW = new ArrayAdapter<String>(
                                   base.Context, Android.Resource.Layout.SimpleSpinnerItem);
                            Java.IO.File file1 = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory +
                                       "/TripEveryDay/Maps/");

                            Java.IO.File[] fnames = file1.ListFiles();
                            for (int i = 0; i < fnames.Length; i++)
                            {
                                // Only files ending in ".sqlitedb" are listed, and "world" is left
                                // out because the online mode rebuilds that file. The comparison
                                // is exact and case-sensitive, so "World.sqlitedb" would still be
                                // listed.
                                if (fnames[i].Name.ToString().EndsWith(".sqlitedb") && (fnames[i].Name.Replace(".sqlitedb", "")).CompareTo("world") != 0)
                                {
                                    spCATadsW.Add(fnames[i].Name.Replace(".sqlitedb", ""));
                                }
                            }

                            // Assign them to the Spinner
                            spCATW.Adapter = spCATadsW;
                            // Add the Spinner to the View

                            AbsoluteLayout.LayoutParams spCATW1 = new Android.Widget.AbsoluteLayout.LayoutParams(
                                       340, 45 + (int)(5 * (mMap.dScaleFactorX / 3)), 40, 100);
                            // Params made here are multiplied by the scale factors. With both
                            // factors at 2, X goes from 40 to 80, Y from 100 to 200, and the width
                            // from 340 to 680.
                            spCATW1.X = (int)(spCATW1.X * mMap.dScaleFactorX);
                            spCATW1.Y = (int)(spCATW1.Y * mMap.dScaleFactorY);
                            spCATW1.Width = (int)(spCATW1.Width * mMap.dScaleFactorX);
                            spCATW1.Height = (int)(spCATW1.Height * mMap.dScaleFactorY);
                            this.AddView(spCATW, spCATW1);
                            // A new spinner instance needs its own handler; the old subscription
                            // stays with the removed instance.
                            spCATW.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spCATW_ItemSelected);

                        }
                    }
                    else
                    {
                        // The Online category lists providers rather than files, so there is
                        // nothing to delete.
                        Toast.MakeText(mMap.Context, "Only Offline Map can be Deleted", ToastLength.Long).Show();
						
						
					}
                };

                // Starts region selection: the flag is raised and the step count reset to 0, and
                // Done refuses until twoCState reaches 2.
                bCreate.Click += (sender, e) =>
                {
                    tIns.Text="LongPress on map to select Top-Left corner.";
                    mMap.twoCActive = true;
                    mMap.twoCState = 0;
                };

                // Cancel always drops the region selection, and it also aborts a download only
                // when one is flagged as active and a download provider exists.
                bCancel.Click += (sender, e) =>
                {
                    tIns.Text = "";
                    mMap.twoCActive = false;
                    mMap.twoCState = 0;

                    if (mMap.MapDownloadActive && mMap.tileProvDown != null)
                    {
                        // Cancellation goes through the download provider's web provider, which
                        // belongs to the provider that Done created.
                        mMap.tileProvDown.webProvider.cancelDownloads();
                        tIns.Text = "Map Download aborted.";
                        mMap.MapDownloadActive = false;
                    }
                    
                };


                bDone.Click += (sender, e) =>
                {                    

                    // The guards run in order: selection must have started, then both corners must
                    // be set, then the Pro check applies.
                    if (!mMap.twoCActive)
                    {
                        Toast.MakeText(mMap.Context, "First Create New Map and select Region before pressing 'Done'", ToastLength.Long).Show();
                        return;
                    }

                    if (mMap.twoCState < 2)
                    {
                        Toast.MakeText(mMap.Context, "First properly select Map Download Region before pressing 'Done'", ToastLength.Long).Show();
                        return;
                    }

                    // Selection state is reset before the Pro check, so a non-Pro user who is
                    // refused must select the region again.
                    tIns.Text = "";
                    mMap.twoCActive = false;
                    mMap.twoCState = 0;

					if(!mMap.ProVersion)
					{
						Toast.MakeText(mMap.Context, "Offline Maps Creation is possible in Pro version Only!", ToastLength.Long).Show();
                        return;
					}

                        // The cleaned name is written back to the field, so "Offline Map 1"
                        // becomes and stays "Offline_Map_1".
                        mMap.mpanel.oName.Text = mMap.mpanel.oName.Text.Replace(" ", "_");

                        string path = Android.OS.Environment.ExternalStorageDirectory +
                           "/TripEveryDay/Maps/" + mMap.mpanel.oName.Text + ".sqlitedb";

                        // Seeds the new file from the World.sqlitedb asset through a single
                        // 15360-byte buffer before SQLite opens it.
                        System.IO.Stream str = mMap.Context.Assets.Open("World.sqlitedb");
                        Java.IO.FileOutputStream outStream = new
                                Java.IO.FileOutputStream(Android.OS.Environment.ExternalStorageDirectory +
                                "/TripEveryDay/Maps/" + mMap.mpanel.oName.Text + ".sqlitedb");
                        byte[] buffer = new byte[15360];
                        str.Read(buffer, 0, 15360);
                        outStream.Write(buffer, 0, 15360);
                        outStream.Close();
                        str.Close();

                        // CreateIfNecessary opens the seeded file, or creates it if it is missing.
                        mMap.tilesDBDown = SQLiteDatabase.OpenDatabase(path, null,
                            DatabaseOpenFlags.CreateIfNecessary);
                        // The download provider uses the currently selected online source index
                        // from mMap.mapProvider and is linked back to the host by SetALTABEX.
                        mMap.tileProvDown = new TilesProvider(mMap.tilesDBDown,
                                mMap.mapProvider, 5);
                        mMap.tileProvDown.SetALTABEX(mMap);

                        // Both counters are reset so progress for this download starts from zero.
                        mMap.TotalTiles = 0;
                        mMap.tileProvDown.InsertedTiles = 0;

                        // Counts tiles per zoom as an inclusive rectangle of tile indices. Corners
                        // (130, 80) and (132, 81) give 3 × 2 = 6 tiles for that zoom.
                        for (int zoom = spMinW.SelectedItemPosition + 1; zoom <= spMaxW.SelectedItemPosition + 1; zoom++)
                        {
                            Point ulp = mMap.mapView.tileManager.calcTileIndices(mMap.TopLeft.x, mMap.TopLeft.y, zoom);
                            Point lrp = mMap.mapView.tileManager.calcTileIndices(mMap.BottomRight.x, mMap.BottomRight.y, zoom);
                            mMap.TotalTiles = mMap.TotalTiles + (lrp.X - ulp.X + 1) * (lrp.Y - ulp.Y + 1);
                        }
                        // The total is doubled because the tile ranges are fetched in two
                        // identical passes below.
                        mMap.TotalTiles = mMap.TotalTiles * 2;
                        mMap.mpanel.tIns.Text = "Tiles to Download: " + mMap.TotalTiles.ToString();
						// The panel and status line are invalidated so the new count is redrawn.
						mMap.mpanel.Invalidate();
						mMap.mpanel.tIns.Invalidate();
						mMap.mpanel.tIns.RefreshDrawableState();
                        // Marks the download as running so Cancel can abort it.
                        mMap.MapDownloadActive = true;

                        for (int zoom = spMinW.SelectedItemPosition + 1; zoom <= spMaxW.SelectedItemPosition + 1; zoom++)
                        {
                            Point ulp = mMap.mapView.tileManager.calcTileIndices(mMap.TopLeft.x, mMap.TopLeft.y, zoom);
                            Point lrp = mMap.mapView.tileManager.calcTileIndices(mMap.BottomRight.x, mMap.BottomRight.y,  zoom);
                            // TotalTilesZ holds the tile count of the zoom that is about to be
                            // fetched.
                            mMap.TotalTilesZ = (lrp.X - ulp.X + 1) * (lrp.Y - ulp.Y + 1);
                            // The Rect is built as left = upper-left X, top = upper-left Y, right
                            // = lower-right X and bottom = lower-right Y, all tile indices.
                            mMap.tileProvDown.fetchTiles(new Android.Graphics.Rect(ulp.X, ulp.Y, lrp.X, lrp.Y), 
                                zoom);
                        }

                        // Second pass over the same zoom range and rectangles; it matches the
                        // doubling of TotalTiles above.
                        for (int zoom = spMinW.SelectedItemPosition + 1; zoom <= spMaxW.SelectedItemPosition + 1; zoom++)
                        {
                            Point ulp = mMap.mapView.tileManager.calcTileIndices(mMap.TopLeft.x, mMap.TopLeft.y, zoom);
                            Point lrp = mMap.mapView.tileManager.calcTileIndices(mMap.BottomRight.x, mMap.BottomRight.y,  zoom);
                            mMap.TotalTilesZ = (lrp.X - ulp.X + 1) * (lrp.Y - ulp.Y + 1);
                            mMap.tileProvDown.fetchTiles(new Android.Graphics.Rect(ulp.X, ulp.Y, lrp.X, lrp.Y),
                                zoom);
                        }

                        // The flag is cleared once both fetch loops have returned.
                        mMap.MapDownloadActive = false;

                };

            



        }

        /// <summary>
        /// Rescales the selected item's text, which is child 0 of the spinner given as e.Parent, to
        /// 12 times the smaller scale factor. If that child is missing or not a TextView, the
        /// exception is swallowed.
        /// </summary>
        private void spMaxW_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (true)
            {
                try
                {

                    ((TextView)(((ViewGroup)e.Parent).GetChildAt(0))).SetTextSize(ComplexUnitType.Px, 12 * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));

                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same text rescaling as the max-zoom handler; the chosen value is read only by Done.
        /// </summary>
        private void spMinW_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (true)
            {
                try
                {

                    ((TextView)(((ViewGroup)e.Parent).GetChildAt(0))).SetTextSize(ComplexUnitType.Px, 12 * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));

                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Matches the category spinner to mMap.mapType, where 0 means an offline map is shown
        /// (Offline) and any other value means Online, then attaches the selection handlers to both
        /// spinners.
        /// </summary>
        public void SetSelHand()
        {

            // mapType is 0 after an offline map is loaded and 1 after an online source is loaded
            // by the source handler.
            if (mMap.mapType == 0)
            {
                spCAT.SetSelection(1);
            }
            else
            {
                spCAT.SetSelection(0);
            }

            // Any earlier subscriptions stay in place; this adds further ones.
            spCAT.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spCAT_ItemSelected);
            spCATW.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spCATW_ItemSelected);

        }

        /// <summary>
        /// Loads the chosen source into both mapView and mapViewD. In the Online category it may
        /// rebuild world.sqlitedb and switch the provider; in the Offline category it opens the
        /// chosen file. Either way it updates the status line and mapType.
        /// </summary>
        private void spCATW_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (true)
            {
                // Set the default text size to a scaled size
                try
                {

                    ((TextView)(((ViewGroup)e.Parent).GetChildAt(0))).SetTextSize(ComplexUnitType.Px, 12 * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));

                }
                catch
                {
                }

                // Check the selection
                // Load the corresponding map

                if (spCAT.SelectedItemPosition == 0)
                {
					
                    // Online reload happens when the source index changes or an offline map is
                    // shown, so choosing the same online source again leaves the tile cache as it is.
                    if(mMap.mapProvider != spCATW.SelectedItemPosition || mMap.mapType == 0)
					{
					// The current source index is stored before the reload, so picking the same
					// source again later skips it.
					mMap.mapProvider = spCATW.SelectedItemPosition;
					// Suggests an offline name based on the online source, for example "Offline "
					// followed by the source name.
					mMap.mpanel.oName.Text = "Offline " + spCATW.SelectedItem;

                    // Cached tiles and downloads are cleared before world.sqlitedb is rebuilt and
                    // the provider index changes, so tiles from the old source are neither reused
                    // nor stored.
                    mMap.mapView.tileProvider.Clear();
                    mMap.mapViewD.tileProvider.Clear();
                    // The previous database is closed before world.sqlitedb is overwritten and
                    // reopened.
                    if (mMap.tilesDB != null) mMap.tilesDB.Close();
					
					
					  // Online mode always starts from a fresh copy of the World.sqlitedb asset,
					  // copied through one 15360-byte buffer.
					  System.IO.Stream str1 = mMap.Context.Assets.Open("World.sqlitedb");
                    Java.IO.FileOutputStream outStream1 = new
                            Java.IO.FileOutputStream(Android.OS.Environment.ExternalStorageDirectory +
                            "/TripEveryDay/Maps/" + "world.sqlitedb");
                    byte[] buffer1 = new byte[15360];
                    str1.Read(buffer1, 0, 15360);
                    outStream1.Write(buffer1, 0, 15360);
                    outStream1.Close();

                    str1.Close();
                    string   path = Android.OS.Environment.ExternalStorageDirectory +
                       "/TripEveryDay/Maps/" + "world.sqlitedb";
                    // OpenReadwrite does not create the file, so it relies on the copy just
                    // written.
                    mMap.tilesDB = SQLiteDatabase.OpenDatabase(path, null,
                       DatabaseOpenFlags.OpenReadwrite);


                    // Both map views share one database handle, so each view must point at it
                    // after the old one is closed.
                    mMap.mapView.getTilesProvider().tilesDB = mMap.tilesDB;
                    mMap.mapViewD.getTilesProvider().tilesDB = mMap.tilesDB;


                    // Online mode is switched on for both tile providers.
                    mMap.mapView.getTilesProvider().OfflineMode = false;
                    mMap.mapViewD.getTilesProvider().OfflineMode = false;

                    // Provider and web tile index must be set on both views; leaving one out would
                    // let that view keep requesting the old source.
                    mMap.mapView.tileProvider.mapProvider = spCATW.SelectedItemPosition;
                    mMap.mapView.tileProvider.webProvider.WebTileInd = spCATW.SelectedItemPosition;

                    mMap.mapViewD.tileProvider.mapProvider = spCATW.SelectedItemPosition;
                    mMap.mapViewD.tileProvider.webProvider.WebTileInd = spCATW.SelectedItemPosition;

                    // Both views are refreshed so they redraw with the new source.
                    mMap.mapView.refresh();
                    mMap.mapViewD.refresh();
					}
                    // These two steps run even when the reload was skipped, so the status line and
                    // mapType always reflect the online choice.
                    tIns.Text = "Online Map: " + spCATW.SelectedItem.ToString() + " Loaded";
                    mMap.mapType = 1;

                  
                }
                else
                {
                    // The offline path is the chosen name plus ".sqlitedb"; OpenReadwrite below
                    // needs that file to exist.
                    String path =
                    Android.OS.Environment.ExternalStorageDirectory +
                    "/TripEveryDay/Maps/" + spCATW.SelectedItem.ToString() + ".sqlitedb";
                    // The old database is closed before both views are pointed at the newly opened
                    // one.
                    if (mMap.tilesDB != null) mMap.tilesDB.Close();
                    mMap.tilesDB = SQLiteDatabase.OpenDatabase(path, null,
                     DatabaseOpenFlags.OpenReadwrite);

                    mMap.mapView.getTilesProvider().tilesDB = mMap.tilesDB;
                    mMap.mapViewD.getTilesProvider().tilesDB = mMap.tilesDB;


                    // Offline mode is set on both tile providers, which now read the opened file.
                    mMap.mapView.getTilesProvider().OfflineMode = true;
                    mMap.mapViewD.getTilesProvider().OfflineMode = true;

                    // Records the name of the offline map now shown.
                    mMap.OfflineMapName = spCATW.SelectedItem.ToString();

                    // Cached tiles from the previous source are dropped after the switch, so the
                    // refresh below draws only from the new file.
                    mMap.mapView.tileProvider.Clear();
                    mMap.mapViewD.tileProvider.Clear();

                    mMap.mapView.refresh();
                    mMap.mapViewD.refresh();

                    tIns.Text = "Offline Map: " + spCATW.SelectedItem.ToString() + " Loaded";
                    // 0 marks an offline map; SetSelHand and the online branch above rely on this
                    // value.
                    mMap.mapType = 0;
                    

                }
            }
        }

        /// <summary>
        /// On a category change it rescales the category text, then replaces the source spinner
        /// with one listing online providers or offline files.
        /// </summary>
        private void spCAT_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (true)
            {
                // Set the default text size to a scaled size
                try
                {

                    ((TextView)(((ViewGroup)e.Parent).GetChildAt(0))).SetTextSize(ComplexUnitType.Px, 12 * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));

                }
                catch
                {
                }
            }

            // remove the secondary Spinner
            this.RemoveView(spCATW);
            // A new spinner is created instead of refilling the old one, so every listener and
            // selection on the old instance goes away with it.
            spCATW = new Android.Widget.Spinner(mMap.Context);
            ArrayAdapter<String> spCATadsW = new ArrayAdapter<String>(
                   base.Context, Android.Resource.Layout.SimpleSpinnerItem);

            // Position 0 (Online) lists MapList in provider-index order; any other position lists
            // the offline files.
            if (spCAT.SelectedItemPosition == 0)
            {
                for (int i = 0; i < mMap.MapList.Count; i++)
                {
                    spCATadsW.Add(mMap.MapList[i].ToString());
                }
                // Assign them to the Spinner
                spCATW.Adapter = spCATadsW;
                // Add the Spinner to the View
                AbsoluteLayout.LayoutParams spCATW1 = new AbsoluteLayout.LayoutParams(
                           340, 45 + (int)(5 * (mMap.dScaleFactorX / 3)), 40, 100);
                // The same scaling as in the delete handler: each param is multiplied by its axis
                // factor.
                spCATW1.X = (int)(spCATW1.X * mMap.dScaleFactorX);
                spCATW1.Y = (int)(spCATW1.Y * mMap.dScaleFactorY);
                spCATW1.Width = (int)(spCATW1.Width * mMap.dScaleFactorX);
                spCATW1.Height = (int)(spCATW1.Height * mMap.dScaleFactorY);
                this.AddView(spCATW, spCATW1);
                // The handler is attached before SetSelection, so the selection below goes through
                // spCATW_ItemSelected.
                spCATW.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spCATW_ItemSelected);
                // Reselects the current provider. With an online map shown and the same index, the
                // source handler skips the reload. After an offline map, mapType 0 makes it reload
                // the online source.
                spCATW.SetSelection(mMap.mapProvider);
            }
            else
            {
                Java.IO.File file = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory +
                           "/TripEveryDay/Maps/");

                // Lists the saved offline files in the Maps folder, leaving out "world".
                Java.IO.File[] fnames = file.ListFiles();
                for (int i = 0; i < fnames.Length; i++)
                {
                    if (fnames[i].Name.ToString().EndsWith(".sqlitedb") &&
                        (fnames[i].Name.Replace(".sqlitedb", "")).CompareTo("world") != 0)
                    {
                        spCATadsW.Add(fnames[i].Name.Replace(".sqlitedb", ""));
                    }
                }

                // Assign them to the Spinner
                spCATW.Adapter = spCATadsW;
                // Add the Spinner to the View

                AbsoluteLayout.LayoutParams spCATW1 = new Android.Widget.AbsoluteLayout.LayoutParams(
                           340, 45 + (int)(5 * (mMap.dScaleFactorX / 3)), 40, 100);
                // Here the spinner is added first, and the same params object is scaled
                // afterwards.
                this.AddView(spCATW, spCATW1);
                spCATW1.X = (int)(spCATW1.X * mMap.dScaleFactorX);
                spCATW1.Y = (int)(spCATW1.Y * mMap.dScaleFactorY);
                spCATW1.Width = (int)(spCATW1.Width * mMap.dScaleFactorX);
                spCATW1.Height = (int)(spCATW1.Height * mMap.dScaleFactorY);

                // No selection is set in this branch, and no spinner entry is preselected here.
                spCATW.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spCATW_ItemSelected);

            }
        }

    }
	
	
}
