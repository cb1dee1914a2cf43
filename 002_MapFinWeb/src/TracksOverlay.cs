/*
 * Draws tracks over the map as pixel polylines. Each Track is paired with an AbsTrack that caches
 * its points, converted by the TilesManager into pixel coordinates, and the drawing code adds the
 * x, y offset when it paints. drawOverlay paints several layers in order: stored tracks, the
 * active track with a bitmap texture, the current step, the sub-step and the user's own track.
 * Each layer assigns a new Paint to the shared trackPaint field just before drawing. The pixel
 * caches depend on zoom, so onMapZoomChanged rebuilds them. AbsMySteps must run after Steps,
 * SubStep or myTrack are set before those layers can appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using System.IO;
using Java.IO;
using Console = System.Console;
using Path = Android.Graphics.Path;

namespace MapFinWeb
{
    public class TracksOverlay : MapOverlay
    {
        public ALTABEX mMap;
        /// <summary>
        /// tracks and absTracks are parallel lists: addTrack appends to both and clear empties
        /// both, so index j in one matches index j in the other.
        /// </summary>
        protected Track activeTrack;
        protected AbsTrack activeAbsTrack;
        protected List<Track> tracks = new List<Track>();
        protected List<AbsTrack> absTracks = new List<AbsTrack>();
        protected Paint trackPaint = new Paint();

        /// <summary>
        /// Steps holds step tracks, and AbsSteps holds their pixel forms, built by AbsMySteps.
        /// activeStep is the index drawOverlay shows.
        /// </summary>
        public List<Track> Steps;
        public List<AbsTrack> AbsSteps;
        public int activeStep;

        /// <summary>
        /// SubStep and myTrack reach the screen only through AbsSubStep and AbsMyTrack, which
        /// AbsMySteps creates from them.
        /// </summary>
        public Track SubStep;
        public AbsTrack AbsSubStep;
        public int ActiveSubStep;

        public Track myTrack;
        public AbsTrack AbsMyTrack;

        /// <summary>
        /// Only colors[1], blue, is read, in drawOverlay's active-track block.
        /// </summary>
        private Color[] colors = {  Color.Black, Color.Blue, Color.DarkGray,
                                    Color.Green, Color.Cyan };
        private Context context;
        private int color = (int)Color.Red;
        /// <summary>
        /// Texture tiled along the active track. It is decoded once from the asset Path.png in the
        /// constructor and reused on every frame.
        /// </summary>
        private Bitmap bMap;

        /// <summary>
        /// Pixel cache for one track. points only grows by appending. update converts only the
        /// track points past those already cached: for example, with 10 cached and 12 track points,
        /// it converts indices 10 and 11. recreate clears the cache first, so all points are
        /// converted again at the current zoom.
        /// </summary>
        public class AbsTrack
        {
            protected Track track;
            protected TilesManager tileManager;

            public List<Point> points = new List<Point>();


            public AbsTrack(Track track, TilesManager tileManager)
            {
                this.track = track;
                this.tileManager = tileManager;
                recreate();
            }

            public void recreate()
            {
                points.Clear();
                update();
            }

            public void update()
            {
                // A null track leaves points empty, so the drawing methods draw nothing for it.
                if (track != null)
                {
                    List<TrackPoint> trackPoints = track.getTrackPoints();
                    for (int i = points.Count; i < trackPoints.Count; i++)
                    {
                        TrackPoint trackPoint = trackPoints[i];
                        Point point = tileManager.lonLatToPixelXY(trackPoint.getLongitude(), trackPoint.getLatitude());
                        points.Add(point);
                    }
                }
            }
        }

        public TracksOverlay(Context context, TilesManager tilesManager, ALTABEX mMap)
        {
            // Every AbsTrack made later converts coordinates with this tilesManager.
            this.tilesManager = tilesManager;
            this.context = context;
            this.mMap = mMap;

            // This paint's width of 7 is also what onClick measures against before the first frame
            // is drawn.
            trackPaint = new Paint();
            trackPaint.Color = Color.Blue;
            trackPaint.AntiAlias = false;
            trackPaint.StrokeWidth = 7;
            trackPaint.Alpha = 150;

            Stream pngImage = context.Assets.Open("Path.png");
            bMap = BitmapFactory.DecodeStream(pngImage);
            pngImage.Close();
        }

        /// <summary>
        /// Sets dx, dy only on the last two points, each as one sixth of the coordinate difference
        /// to its neighbours, then builds a path through all points. Example with (0,0), (12,6),
        /// (24,0): the middle point gets dx (24-0)/6 = 4 and dy 0; the last gets dx (24-12)/6 = 2
        /// and dy (0-6)/6 = -1. A single point is drawn as a circle of radius 2.
        /// </summary>
        private void drawCanvas(Canvas canvas, Bitmap bMap, int x, int y, List<PointZ> pts, Paint paint)
        {
            Path path = new Path();

            if (pts.Count() > 1)
            {
                int n = 6;
                for (int i = (pts.Count() -2); i < pts.Count(); i++)
                {
                    if (i >= 0)
                    {
                        PointZ ptI = pts.ElementAt(i);
                        if (i == 0)
                        {
                            PointZ ptIp1 = pts.ElementAt(i + 1);
                            ptI.dx = (ptIp1.x - ptI.x) / n;
                            ptI.dy = (ptIp1.y - ptI.y) / n;
                        }
                        else if (i == pts.Count() - 1)
                        {
                            PointZ ptIm1 = pts.ElementAt(i - 1);
                            ptI.dx = (ptI.x - ptIm1.x) / n;
                            ptI.dy = (ptI.y - ptIm1.y) / n;
                        }
                        else
                        {
                            PointZ ptIp1 = pts.ElementAt(i + 1);
                            PointZ ptIm1 = pts.ElementAt(i - 1);
                            ptI.dx = (ptIp1.x - ptIm1.x) / n;
                            ptI.dy = (ptIp1.y - ptIm1.y) / n;
                        }
                    }
                }

                bool b = true;
                for (int i = 0; i < pts.Count(); i++)
                {
                    PointZ ptI = pts.ElementAt(i);
                    if (b)
                    {
                        b = false;
                        path.MoveTo(ptI.x, ptI.y);
                    }
                    else
                    {
                        path.LineTo(ptI.x, ptI.y);
                    }
                }
            }
            else if (pts.Count() == 1)
            {
                PointZ pt0 = pts.ElementAt(0);
                canvas.DrawCircle(pt0.x, pt0.y, 2, paint);
            }

            PathShape p = new PathShape(path, canvas.Width, canvas.Height);

            BitmapShader bmpShader = new BitmapShader(bMap, Shader.TileMode.Repeat, Shader.TileMode.Repeat);

            Matrix matrix = new Matrix();
            matrix.Reset();
            matrix.SetScale(1f, 1f);
            // The shader is shifted by the same x, y offset as the drawing, so the texture lines
            // up with it.
            matrix.PreTranslate(x, y);
            bmpShader.SetLocalMatrix(matrix);
            ShapeDrawable shapeDrawable = new ShapeDrawable(p);
            shapeDrawable.SetColorFilter(Color.Blue,PorterDuff.Mode.Lighten);
            shapeDrawable.Paint.SetShader(bmpShader);
            shapeDrawable.SetBounds(0, 0, canvas.Width, canvas.Height);
            shapeDrawable.Draw(canvas);
        }

        private void drawBitmap(Canvas c, Bitmap bmp, List<PointZ> pts, Paint paint)
        {
        }

        /// <summary>
        /// Layers are painted in the order of the blocks below, so later ones cover earlier ones
        /// and the user's own track ends up on top. Each block replaces trackPaint, so after a
        /// frame it is left red with width 7.
        /// </summary>
        protected override void drawOverlay(Android.Graphics.Canvas canvas, int x, int y)
        {
            int i = 0;
            // The loop starts at index 550, so stored tracks at lower indices are not drawn here.
            for (int j = 550; j < absTracks.Count; j++)
            {
                AbsTrack absTrack = absTracks[j];
                drawTrack(absTrack, canvas, x, y);				
				i++;
                i %= colors.Length;
            }

            if (activeAbsTrack != null)
            {
                trackPaint = new Paint();
                trackPaint.Color = colors[1];
                trackPaint.StrokeWidth = 3;
                trackPaint.AntiAlias = true;

                drawTexturedTrack(activeAbsTrack, canvas, x, y);

            }

            // AbsSteps is counted here, so AbsMySteps must have run after Steps was set.
            if (Steps != null && Steps.Count() > 0 && activeStep < AbsSteps.Count())
            {
                trackPaint = new Paint();
                trackPaint.Color = Color.Cyan;
                trackPaint.StrokeWidth = 5;
                trackPaint.Alpha = 100;
                trackPaint.AntiAlias = true;
                drawTrack(AbsSteps[activeStep], canvas, x, y);
            }

            if (AbsSubStep != null)
            {
                trackPaint = new Paint();
                trackPaint.Color = Color.Yellow;
                trackPaint.StrokeWidth = 4;
                trackPaint.Alpha = 160;
                trackPaint.AntiAlias = true;
                drawTrack(AbsSubStep, canvas, x, y);
            }

            trackPaint = new Paint();
            trackPaint.Color = Color.Red;
            trackPaint.StrokeWidth = 7;
            trackPaint.Alpha = 80;
            trackPaint.AntiAlias = true;

            if (AbsMyTrack != null)
            {
                drawTrack(AbsMyTrack, canvas, x, y);
            }
        }

		private void drawTrack(AbsTrack _track, Canvas canvas, int x, int y){
			if (_track == null){				
				return;
			}

			int size = _track.points.Count;
			for (int pos = 0; pos < size; pos++)
            {
				if (pos+1 == size){
					return;
				}
                Point a = _track.points[pos];
                Point b = _track.points[pos + 1];
                canvas.DrawLine(a.X + x, a.Y + y, b.X + x, b.Y + y, trackPaint);
            }
		}

        /// <summary>
        /// Strokes one path through all points, offset by x, y, 8 px wide with the tiled Path.png
        /// shader. trackPaint is not used. The shader matrix has no translation here, so the
        /// texture is placed relative to the canvas, not the track.
        /// </summary>
        private void drawTexturedTrack(AbsTrack _track, Canvas canvas, int x, int y)
        {
            if (_track == null) return;
            if (_track.points == null) return;
            if (_track.points.Count < 1) return;
            
            Path path = new Path();
            {
                path.MoveTo(_track.points[0].X + x, _track.points[0].Y + y);
                // With one point this range is empty, and the path holds only its MoveTo.
                foreach (Point item in _track.points.GetRange(1, _track.points.Count - 1))
                {
                    path.LineTo(item.X + x, item.Y + y);
                }

                {
                    PathShape ps = new PathShape(path, canvas.Width, canvas.Height);
                    {
                        BitmapShader bmpShader = new BitmapShader(bMap, Shader.TileMode.Repeat, Shader.TileMode.Repeat);
                        {
                            Matrix matrix = new Matrix();
                            matrix.Reset();
                            matrix.SetScale(1f, 1f);
                            bmpShader.SetLocalMatrix(matrix);
                            {
                                ShapeDrawable shapeDrawable = new ShapeDrawable(ps);
                                shapeDrawable.Paint.SetShader(bmpShader);
                                shapeDrawable.Paint.StrokeWidth = 8;
                                shapeDrawable.Paint.SetStyle(Paint.Style.Stroke);

                                shapeDrawable.SetBounds(0, 0, canvas.Width, canvas.Height);
                                shapeDrawable.Draw(canvas);
                            }
                        }
                    }
                }
            }
        }

        #region Public Methods
        /// <summary>
        ///  Adds a track and creates an AbsTrack.
        /// </summary>
        public void addTrack(Track track)
        {
            if (track == null)
            {
                return;
            }
            // A track is refused when a stored track or the active track has the same ID, or when
            // the same instance is already stored. Otherwise it is appended to both parallel
            // lists.
            for (int i = 0; i < this.tracks.Count; i++)
            {
                Track inTrack = tracks[i];
                if (inTrack.getID() == track.getID())
                {
                    return;
                }
            }
            if (activeTrack != null && activeTrack.getID() == track.getID())
            {
                return;
            }
            if (tracks.Contains(track))
            {
                return;
            }

            tracks.Add(track);
            // Its pixels are computed now, at the current zoom.
            absTracks.Add(new AbsTrack(track, this.tilesManager));
        }

        /// <summary>
        /// Rebuilds the pixel forms of the steps, own track, active track and sub-step at the
        /// current zoom. A null Steps is replaced with empty lists so the check in drawOverlay can
        /// count AbsSteps. When myTrack or SubStep is null, AbsMyTrack or AbsSubStep keeps its
        /// previous value.
        /// </summary>
        public void AbsMySteps()
        {
			if (Steps != null)
            {
				AbsSteps = new List<AbsTrack>();
				for (int i = 0; i < Steps.Count(); i++)
                {
					AbsSteps.Add(new AbsTrack(Steps[i], tilesManager));
				}
			}
            else
            {
				Steps = new List<Track>();
				AbsSteps = new List<AbsTrack>();
			}

            if (myTrack != null)
                AbsMyTrack = new AbsTrack(myTrack, tilesManager);

            if (activeAbsTrack != null) activeAbsTrack.recreate();

            if (SubStep != null)
                AbsSubStep = new AbsTrack(SubStep, tilesManager);
		}

        public override bool onLongPress(double longitude, double latitude)
        {
            return false;
        }

        public override void onClick(double longitude, double latitude)
        {
            // The tap and the cached points are both in TilesManager pixel space without the draw
            // offset, so no x, y adjustment is needed.
            Point pixel = tilesManager.lonLatToPixelXY(longitude, latitude);
            // The hit box is 1.5 times the current stroke width on each axis. After a full frame
            // the width is 7, so it reaches 10.5 px each way from a track's first point. The scan
            // stops at the first hit.
            float size = trackPaint.StrokeWidth * 1.5f;

            for (int i = 0; i < this.absTracks.Count; i++)
            {
                AbsTrack trackItem = absTracks[i];
                if (trackItem.points.Count < 1) continue;
                Point checkPoint = trackItem.points[0];

                if (Math.Abs(pixel.X - checkPoint.X) < size &&
                        Math.Abs(pixel.Y - checkPoint.Y) < size)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Joins stored track IDs in insertion order with commas and none after the last: for
        /// example, IDs 3 and 7 give "3,7", and no tracks give "". The active track is not included
        /// unless it was also added.
        /// </summary>
        public String getTracksIDs()
        {
            String tracksIDs = "";
            for (int i = 0; i < tracks.Count; i++)
            {
                Track route = tracks[i];
                tracksIDs += route.getID();
                if (i < tracks.Count - 1) tracksIDs += ",";
            }
            return tracksIDs;
        }

        /// <summary>
        /// Stored tracks are rebuilt in place, then AbsMySteps rebuilds the step, sub-step, own and
        /// active tracks.
        /// </summary>
        public void onMapZoomChanged(int zoom)
        {
            for (int i = 0; i < absTracks.Count; i++)
            {
                AbsTrack absTrack = absTracks[i];
                absTrack.recreate();
            }
			AbsMySteps ();
        }

        /// <summary>
        /// Empties both parallel lists together. The active track, steps, sub-step and own track
        /// are kept.
        /// </summary>
        public void clear()
        {
            tracks.Clear();
            absTracks.Clear();
        }

        /// <summary>
        /// The active track is not added to tracks, but addTrack then refuses any track with the
        /// same ID. A null track gives an AbsTrack with no points, which drawTexturedTrack skips.
        /// </summary>
        public void setActiveTrack(Track track)
        {
            activeTrack = track;
			activeAbsTrack = new AbsTrack(track, tilesManager);
        }
        #endregion

        #region PointZ
        /// <summary>
        /// Mutable point with the dx, dy values that drawCanvas sets. It derives from
        /// Java.Lang.Object so it can implement the Java Serializable interface.
        /// </summary>
        public class PointZ : Java.Lang.Object, Java.IO.ISerializable
        {
            public float x, y, dx, dy;
        };
        #endregion
    }
}
