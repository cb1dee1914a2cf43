using System;
using System.Globalization;
using Android.App;
using GMap.NET;

// The host's part and no more: launches MainActivity, or the activity named by its class name in the
// first argument (e.g. Bino), on a 1280x800 display through the Android host stand-in, prints what the
// app shows and says, and reads the user's actions, one a line:
//   tap X Y | double X Y | long X Y | drag X1 Y1 X2 Y2 | pinch X Y FROM TO | type X Y TEXT
//   choose X Y ITEM | gps LONGITUDE LATITUDE SPEED_KMH | gps off | gps on | orient AZIMUTH
//   views | screen | wait MS | quit
// With "--tile-server PORT" it runs only the tile server stand-in.
class Program
{
    static int printed;

    static void Main(string[] args)
    {
        if (args.Length > 1 && args[0] == "--tile-server")
        {
            TileServer.Run(new[] { args[1] });
            return;
        }
        if (string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("GMAP_TILE_SERVER")))
            System.Environment.SetEnvironmentVariable("GMAP_TILE_SERVER", new TileServer().Start(0));

        Type activity = typeof(MapFinWeb.MainActivity);
        if (args.Length > 0)
        {
            activity = Array.Find(activity.Assembly.GetTypes(), t => t.Name == args[0] && typeof(Activity).IsAssignableFrom(t));
            if (activity == null)
            {
                Console.WriteLine("unknown activity: " + args[0]);
                return;
            }
        }
        Host host = Host.Launch(activity);
        PrintRecords(host);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
                continue;
            try
            {
                switch (w[0])
                {
                    case "tap": host.Tap(F(w[1]), F(w[2])); break;
                    case "double": host.DoubleTap(F(w[1]), F(w[2])); break;
                    case "long": host.LongPress(F(w[1]), F(w[2])); break;
                    case "drag": host.Drag(F(w[1]), F(w[2]), F(w[3]), F(w[4])); break;
                    case "pinch": host.Pinch(F(w[1]), F(w[2]), F(w[3]), F(w[4])); break;
                    case "type": host.Type(F(w[1]), F(w[2]), string.Join(" ", w, 3, w.Length - 3)); break;
                    case "choose": host.Choose(F(w[1]), F(w[2]), string.Join(" ", w, 3, w.Length - 3)); break;
                    case "gps":
                        if (w[1] == "off" || w[1] == "on")
                            host.GpsEnabled(w[1] == "on");
                        else
                            host.Gps(double.Parse(w[2], CultureInfo.InvariantCulture), double.Parse(w[1], CultureInfo.InvariantCulture), F(w[3]) / 3.6f);
                        break;
                    case "views":
                        foreach (Host.ShownView v in host.Shown())
                            Console.WriteLine("view " + v);
                        break;
                    case "orient": host.Orientation(F(w[1])); break;
                    case "screen":
                        foreach (Android.Graphics.Canvas.Call c in host.LastFrame.Calls)
                            Console.WriteLine("draw " + c);
                        break;
                    case "wait": host.Wait(int.Parse(w[1])); break;
                    case "quit": return;
                    default: Console.WriteLine("unknown action: " + w[0]); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
            {
                Console.WriteLine("bad line: " + line);
            }
            host.Frame();
            PrintRecords(host);
        }
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static void PrintRecords(Host host)
    {
        lock (host.Records)
            for (; printed < host.Records.Count; printed++)
                Console.WriteLine(host.Records[printed].Key + ": " + host.Records[printed].Value);
    }
}
