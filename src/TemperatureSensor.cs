/*
 * Presents a Sensor's temperature sensors as lightweight index-based views. TemperatureSensor
 * holds only the owning Sensor and an index, and forwards every read and the logging switch to
 * Sensor methods, so values are fetched on each access. The collection asks the Sensor for the
 * count on every Length and indexer call and builds a new view per index. TemperatureMeasurement
 * pairs such a view with a temperature that was already read.
 */
using System;
using System.Collections;

namespace ZendaDex.Api
{
    public class TemperatureSensor
    {
        private Sensor mSensor;
        private UInt32 mTemperatureSensorIndex;

        public string Name => GetName();
        public string Description => GetDescription();
        public float Temperature => GetTemperature();
        /// <summary>
        /// Write-only: logging can be switched on or off, but its state cannot be read back.
        /// </summary>
        public bool DataLogging { set { SetDataLogging(value); } }

        internal TemperatureSensor(Sensor aSensor, UInt32 aTemperatureSensorIndex)
        {
            mSensor = aSensor;
            mTemperatureSensorIndex = aTemperatureSensorIndex;
        }

        private string GetName() { return mSensor.GetTemperatureSensorName(mTemperatureSensorIndex); }
        private string GetDescription() { return mSensor.GetTemperatureSensorDescription(mTemperatureSensorIndex); }
        private float GetTemperature() { return mSensor.GetTemperatureSensorValue(mTemperatureSensorIndex); }

        private void SetDataLogging(bool aEnable) { mSensor.SetTemperatureSensorDataLogging(mTemperatureSensorIndex, aEnable); }

    }

    public class TemperatureSensorCollection : IEnumerable
    {
        private Sensor mSensor;

        /// <summary>
        /// Queries the count from the Sensor on every read; nothing is cached.
        /// </summary>
        public int Length => GetNumberOfTemperatureSensors();
        public TemperatureSensor this[int aIndex] => GetTemperatureSensor(aIndex);

        internal TemperatureSensorCollection(Sensor aSensor) { mSensor = aSensor; }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public TemperatureSensorEnum GetEnumerator() => new TemperatureSensorEnum(this);

        #endregion

        private int GetNumberOfTemperatureSensors() { return (int)mSensor.GetNumberOfTemperatureSensors(); }

        private TemperatureSensor GetTemperatureSensor(int aIndex)
        {
            UInt32 lNumberOfTemperatureSensors = mSensor.GetNumberOfTemperatureSensors();
            // Checks the index against the current count; for example, with 3 sensors only indices
            // 0 to 2 pass.
            if (0 > aIndex || (UInt32)aIndex >= lNumberOfTemperatureSensors)
                throw new IndexOutOfRangeException();

            // Each read creates a new view object, so two reads of one index are not the same
            // instance.
            return new TemperatureSensor(mSensor, (UInt32)aIndex);
        }

        public class TemperatureSensorEnum : IEnumerator
        {
            public TemperatureSensorCollection mCollection;
            private int mPosition = -1;

            #region IEnumerator Members

            public TemperatureSensorEnum(TemperatureSensorCollection aCollection) { mCollection = aCollection; }

            /// <summary>
            /// Move index to next element
            /// </summary>
            /// <returns>True => Successful, False => End reached</returns>
            public bool MoveNext()
            {
                mPosition++;
                // Length is queried again at every step, so a change in the count affects a
                // running enumeration.
                return mCollection.Length > mPosition;
            }

            /// <summary>
            /// Re-initialze index to start position
            /// </summary>
            public void Reset() => mPosition = -1;

            object IEnumerator.Current => mCollection[mPosition];

            public TemperatureSensor Current
            {
                get
                {
                    // Any position outside the current count, including -1 before the first
                    // MoveNext, is reported as InvalidOperationException.
                    try { return mCollection[mPosition]; }
                    catch (IndexOutOfRangeException) { throw new InvalidOperationException(); }
                }
            }

            #endregion
        }
    }

    public class TemperatureMeasurement
    {
        private TemperatureSensor mTemperatureSensor;
        /// <summary>
        /// Fixed at construction, whereas TemperatureSensor.Temperature reads live each time.
        /// </summary>
        private float mTemperature;

        public TemperatureSensor TemperatureSensor => mTemperatureSensor;
        public float Temperature => mTemperature;

        internal TemperatureMeasurement(Sensor aSensor, UInt32 aTemperatureSensorIndex, float aTemperature)
        {
            mTemperatureSensor = new TemperatureSensor(aSensor, aTemperatureSensorIndex);
            mTemperature = aTemperature;
        }
    }
}
