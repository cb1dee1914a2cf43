// Stand-in for the Android host: Android.Hardware sensors. The device has an orientation sensor; the
// host delivers its values with SensorManager.SetTestSensorValues.
using System;
using System.Collections.Generic;

namespace Android.Hardware
{
    public enum SensorType
    {
        Orientation = 3,
    }

    public enum SensorDelay
    {
        Normal = 3,
    }

    public enum SensorStatus
    {
    }

    public sealed class Sensor : Java.Lang.Object
    {
        internal Sensor(SensorType type) { Type = type; }

        public SensorType Type { get; private set; }
    }

    public class SensorEvent : Java.Lang.Object
    {
        internal SensorEvent(float[] values) { Values = values; }

        /// <summary>For the orientation sensor: azimuth, pitch and roll in degrees.</summary>
        public IList<float> Values { get; private set; }
    }

    public interface ISensorEventListener
    {
        void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);

        void OnSensorChanged(SensorEvent e);
    }

    /// <summary>The device's sensor service. Listeners get every value the host delivers, on the host's thread.</summary>
    public class SensorManager : Java.Lang.Object
    {
        readonly Sensor orientation = new Sensor(SensorType.Orientation);
        readonly List<KeyValuePair<ISensorEventListener, Sensor>> registrations = new List<KeyValuePair<ISensorEventListener, Sensor>>();

        public SensorManager() { }

        /// <summary>The device's sensor of that type, or null if it has none.</summary>
        public Sensor GetDefaultSensor(SensorType type)
        {
            return type == SensorType.Orientation ? orientation : null;
        }

        public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rate)
        {
            if (listener == null || sensor == null) return false;
            lock (registrations)
            {
                foreach (var r in registrations)
                    if (r.Key == listener && r.Value == sensor) return true;
                registrations.Add(new KeyValuePair<ISensorEventListener, Sensor>(listener, sensor));
            }
            return true;
        }

        /// <summary>Host side: new values of the sensor of that type, handed to its listeners as a SensorEvent.</summary>
        public void SetTestSensorValues(SensorType type, params float[] values)
        {
            var targets = new List<ISensorEventListener>();
            lock (registrations)
                foreach (var r in registrations)
                    if (r.Value.Type == type) targets.Add(r.Key);
            foreach (var l in targets)
                l.OnSensorChanged(new SensorEvent((float[])values.Clone()));
        }
    }
}
