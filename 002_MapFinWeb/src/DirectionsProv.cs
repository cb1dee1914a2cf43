using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Linq;

using GMap.NET;
using GMap.NET.MapProviders;

using GoogleMapsApi;
using GoogleMapsApi.Entities.Directions.Response;
using GoogleMapsApi.Entities.Directions.Request;
using GoogleMapsApi.Engine;

namespace MapFinWeb
{
    public class DirectionsProv
    {
        public DirectionsProv() { }
		
		private ALTABEX mMap;
		public DirectionsProv(ALTABEX mMap) {
			this.mMap = mMap;
		}

        public void GetDirectionsGM (out DirectionsResponse drs, double originLat, double originLong, 
		                             double destinationLat, double destinationLong, List<PointLatLng> wp, bool alt) {
			DirectionsRequest request = new DirectionsRequest();
			// The invariant culture keeps the decimal mark a dot whatever the device's locale.
			request.Origin = originLat.ToString(CultureInfo.InvariantCulture) + "," + originLong.ToString(CultureInfo.InvariantCulture);
			request.Destination = destinationLat.ToString(CultureInfo.InvariantCulture) + "," + destinationLong.ToString(CultureInfo.InvariantCulture);
			// Waypoints are set only when the list is non-empty; a null list throws here.
			if (wp.Count() > 0) {
				request.Waypoints = new string[wp.Count()];
				for(int i=0; i<wp.Count(); i++) {
					request.Waypoints[i] = wp[i].Lat.ToString(CultureInfo.InvariantCulture) + "," + wp[i].Lng.ToString(CultureInfo.InvariantCulture);
				}
			}
			request.Alternatives = alt;
			request.TravelMode = TravelMode.Driving;
			// The departure time is the moment of the request.
			request.DepartureTime = System.DateTime.Now;

			var directionsEngine = new DirectionsEngine();
			drs = directionsEngine.GetDirections(request);
		}
		
      	/*
        * Consume the Google Directions API (XML output)
        */
        public List<DirectionSteps> GetDirections(double originLat, double originLong, double destinationLat, double destinationLong) {
            // N13 gives 13 decimal places, with the invariant culture's dot; the comma between
            // coordinates is literal.
            string url = string.Format(CultureInfo.InvariantCulture, "http://maps.google.com/maps/api/directions/xml?origin={0,2:N13},{1,2:N13}&destination={2,2:N13},{3,2:N13}&sensor=false", originLat, originLong, destinationLat, destinationLong);
            try {
                using WebClient wc = new WebClient();
                string result = wc.DownloadString(url);
                // A network or parse error returns null, while a response with a non-OK status
                // returns an empty list.
                return ParseDirectionResults(result);
            }
            catch (Exception ex) {
                return null;
            }
        }

        /*
	    * Parse XML's returned from the Directions API
	    */
        private static List<DirectionSteps> ParseDirectionResults(string result) {
            //Create a collection to add and eventually return the direction collections
            List<DirectionSteps> oSteps = new List<DirectionSteps>();
            //Load the result XML into the XML Document collection object
            XmlDocument doc = new XmlDocument(); doc.XmlResolver = null; doc.InnerXml = result; 
            XmlNode root = doc;
			
			if (root.HasChildNodes) {
				//Load the main response node that returns the status code and the potential multiple steps
				XmlNode nRoot = root.SelectSingleNode("DirectionsResponse");
				if (nRoot != null) {
					//Get the status node and return if NOK
					XmlNode nStatus = nRoot.SelectSingleNode("status");
					if (nStatus != null && nStatus.InnerText.Equals("OK")) {
						//Start at the top node
						XmlNodeList nLegs = nRoot.SelectNodes("route/leg");
						//Loop through the leg nodes to get the turn by turn directions and add to the collection
						foreach (XmlNode nLeg in nLegs) {
							// Step numbering starts at 1 and restarts for each leg.
							int index = 1;
							XmlNodeList nlSteps = nLeg.SelectNodes("step");

							//Create an object collection for each leg within the XML that was returned
							List<DirectionStep> directionSteps = new List<DirectionStep>();

							foreach (XmlNode nBody in nlSteps) {
                                DirectionStep directionStep = new DirectionStep();
								directionStep.Index = index++;
								// A step missing any of these nodes throws a null reference, which
								// the caller turns into a null result.
								directionStep.Distance = nBody.SelectSingleNode("distance/text").InnerText;
								directionStep.Duration = nBody.SelectSingleNode("duration/text").InnerText;
								// The tag-stripping pattern removes markup from the instruction
								// text but keeps HTML entities as they are.
								directionStep.Description = Regex.Replace(nBody.SelectSingleNode("html_instructions").InnerText, "<[^<]+?>", "");
                                directionSteps.Add(directionStep);
							}

                            DirectionSteps steps = new DirectionSteps();
							steps.OriginAddress = nLeg.SelectSingleNode("start_address").InnerText;
							steps.DestinationAddress = nLeg.SelectSingleNode("end_address").InnerText;
							steps.TotalDistance = nLeg.SelectSingleNode("distance/text").InnerText;
							steps.TotalDuration = nLeg.SelectSingleNode("duration/text").InnerText;
							steps.Steps = directionSteps;
							oSteps.Add(steps);
						}
					}
				}
			}
            return oSteps;
        }

		public bool GetDir (out GDirections gd, PointLatLng startP, PointLatLng endP) {
			gd = new GDirections ();
			GMap.NET.DirectionsStatusCode s = GMap.NET.DirectionsStatusCode.OK;
			gd.StartLocation = startP;
			gd.EndLocation = endP;
			// The out argument replaces the object built above, so the start and end set on it do
			// not survive the call.
			s = GMap.NET.MapProviders.GMapProviders.GoogleMap.GetDirections (out gd,
                 startP, endP, false, false, false, true, true);
            // Only an OK status counts as success; gd holds whatever the provider returned in
            // either case.
            if (s != GMap.NET.DirectionsStatusCode.OK) return false;
            return true;
		}

        /*
	     * A class that represents the collection for the returned data
	     */
        public class DirectionStep {
            /*
            * Index number for the return Steps
            */
            public int Index { get; set; }
            /*
            * The instruction that is to be provided for moving to the next location/leg
            */
            public string Description { get; set; }
            /*
            * The distance to move to get to the next location
            */
            public string Distance { get; set; }
            /*
            * The time to move to get to the next location
            */
            public string Duration { get; set; }
        }

        public class DirectionSteps {
            /*
            * The total time to traverse all steps
            */
            public string TotalDuration { get; set; }
            /*
            * The total length to traverse all steps
            */
            public string TotalDistance { get; set; }
            /*
            * The starting address description where the Directions request began
            */
            public string OriginAddress { get; set; }
            /*
            * The destination (ending) address for the return Directions
            */
            public string DestinationAddress { get; set; }
            /*
            * The list of individual directions to traverse the requested distance
            */
            public List<DirectionStep> Steps { get; set; }
        }
			
    }
}
