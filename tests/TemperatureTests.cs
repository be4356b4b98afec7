/*
 * Checks the device's temperature sensors. The tests cover the direct reading, the collection of
 * three named sensors and its bounds, and periodic data logging. Logging calls back on another
 * thread, with one entry for each sensor whose DataLogging flag is on. The tests also confirm that
 * both StopTemperatureDataLogging and Disconnect end the callbacks, and that a zero interval is
 * refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

namespace ZendaDex.Api.Tests
{
    public class TemperatureTests : ApiTest
    {
        [Fact]
        public void TemperatureSensorsOfTheDevice()
        {
            Sensor lSensor = Connect(40);
            // For sensor 40 the direct reading equals the Mainboard entry in the collection.
            Assert.Equal(41.5f, lSensor.GetTemperature());
            Assert.Equal(39.0f, Connect(41).GetTemperature());

            TemperatureSensorCollection lSensors = lSensor.TemperatureSensors;
            Assert.Equal(3, lSensors.Length);
            List<(string, string, float)> lAll = new List<(string, string, float)>();
            foreach (TemperatureSensor lTemperatureSensor in lSensors)
                lAll.Add((lTemperatureSensor.Name, lTemperatureSensor.Description, lTemperatureSensor.Temperature));
            Assert.Equal(new[] { ("Mainboard", "Main board temperature", 41.5f), ("Laser", "Laser diode temperature", 38.25f), ("Imager", "Image sensor temperature", 44.0f) }, lAll);
            // The valid indices are 0 to 2, and indexing outside them on either side throws.
            Assert.Throws<IndexOutOfRangeException>(() => lSensors[3]);
            Assert.Throws<IndexOutOfRangeException>(() => lSensors[-1]);
        }

        [Fact]
        public void DataLoggingCallsBackEveryInterval()
        {
            Sensor lSensor = Connect(40);
            object lUserData = new object();
            List<(string, float)[]> lTicks = new List<(string, float)[]>();
            List<object> lUserDataSeen = new List<object>();
            CountdownEvent lTwoTicks = new CountdownEvent(2);
            // Turning off index 1 (Laser) removes it from every tick, which leaves only Mainboard
            // and Imager.
            lSensor.TemperatureSensors[1].DataLogging = false;

            lSensor.StartTemperatureDataLogging(TimeSpan.FromMilliseconds(20), (aSensor, aMeasurements, aUser) =>
            {
                // The callback runs off the test thread, so the lists it shares with the test are
                // guarded by this lock.
                lock (lTicks)
                {
                    Assert.Same(lSensor, aSensor);
                    lTicks.Add(aMeasurements.Select(aMeasurement => (aMeasurement.TemperatureSensor.Name, aMeasurement.Temperature)).ToArray());
                    lUserDataSeen.Add(aUser);
                }
                // Ticks keep coming after the count reaches zero, and Signal would throw once the
                // event is set.
                if (!lTwoTicks.IsSet)
                    lTwoTicks.Signal();
            }, lUserData);

            Assert.True(lTwoTicks.Wait(TimeSpan.FromSeconds(5)));
            lSensor.StopTemperatureDataLogging();
            // The count is taken after the stop, then the test waits 100 ms, which is five 20 ms
            // intervals; an unchanged count shows no tick arrived after stopping.
            int lCount;
            lock (lTicks)
                lCount = lTicks.Count;
            Thread.Sleep(100);

            lock (lTicks)
            {
                Assert.Equal(lCount, lTicks.Count);
                Assert.All(lTicks, aTick => Assert.Equal(new[] { ("Mainboard", 41.5f), ("Imager", 44.0f) }, aTick));
                Assert.All(lUserDataSeen, aUser => Assert.Same(lUserData, aUser));
            }
        }

        [Fact]
        public void DisconnectStopsLoggingAndZeroIntervalIsRefused()
        {
            Sensor lSensor = Connect(40);
            // TimeSpan.Zero is refused before any logging starts.
            AssertApiError(-1026, () => lSensor.StartTemperatureDataLogging(TimeSpan.Zero, (aSensor, aMeasurements, aUser) => { }, null));

            int lTicks = 0;
            ManualResetEventSlim lFirstTick = new ManualResetEventSlim();
            lSensor.TemperatureSensors[0].DataLogging = true;
            lSensor.StartTemperatureDataLogging(TimeSpan.FromMilliseconds(10), (aSensor, aMeasurements, aUser) =>
            {
                // The count is changed on the callback thread, so Interlocked and Volatile are
                // used instead of plain reads and writes.
                Interlocked.Increment(ref lTicks);
                lFirstTick.Set();
            }, null);
            Assert.True(lFirstTick.Wait(TimeSpan.FromSeconds(5)));
            lSensor.Disconnect();
            int lAfterDisconnect = Volatile.Read(ref lTicks);
            // 60 ms covers six 10 ms intervals; an unchanged count shows that Disconnect alone
            // stopped the logging, with no call to StopTemperatureDataLogging.
            Thread.Sleep(60);
            Assert.Equal(lAfterDisconnect, Volatile.Read(ref lTicks));
        }
    }
}
