/*
 * Checks the connection life cycle of Sensor: OnConnected and OnDisconnected fire before Connect
 * and Disconnect return, each Sensor raises only its own events, failing connects report API error
 * codes, and Dispose disconnects. Sensors come from NewSensor or Connect, so ApiTest disposes them
 * after each test.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Xunit;

namespace ZendaDex.Api.Tests
{
    public class ConnectionTests : ApiTest
    {
        [Fact]
        public void ConnectAndDisconnectRaiseTheirEvents()
        {
            IPEndPoint lEndPoint;
            // With the default ports the list has one entry; its endpoint is copied out before the
            // list is disposed.
            using (DetectedSensorList lList = Discovery.GetDetectedSensorList())
                lEndPoint = lList[0].IPEndPoint;

            List<string> lEvents = new List<string>();
            Sensor lSensor = NewSensor();
            // Handlers are attached before Connect, otherwise the connected event would be missed.
            lSensor.OnConnected += aSensor => lEvents.Add("connected");
            lSensor.OnDisconnected += aSensor => lEvents.Add("disconnected");

            lSensor.Connect(lEndPoint, TimeSpan.FromSeconds(1));
            Assert.True(lSensor.IsConnectionEstablished);
            Assert.Equal(new[] { "connected" }, lEvents);

            lSensor.Disconnect();
            Assert.False(lSensor.IsConnectionEstablished);
            Assert.Equal(new[] { "connected", "disconnected" }, lEvents);
            // A disconnected Sensor throws ObjectDisposedException, whereas one that never
            // connected throws an API error, as ConnectionErrors shows.
            Assert.Throws<ObjectDisposedException>(() => lSensor.GetLaserPower());
        }

        [Fact]
        public void TwoSensorsGetTheirOwnEvents()
        {
            List<(Sensor, string)> lEvents = new List<(Sensor, string)>();
            Sensor lFirst = NewSensor(), lSecond = NewSensor();
            foreach (Sensor lSensor in new[] { lFirst, lSecond })
            {
                // Each handler pair captures its own owner, so the label shows which subscription
                // ran while aSensor shows which sensor raised it; the expected list needs both to
                // match.
                Sensor lOwner = lSensor;
                lSensor.OnConnected += aSensor => lEvents.Add((aSensor, "connected by " + (lOwner == lFirst ? "first" : "second")));
                lSensor.OnDisconnected += aSensor => lEvents.Add((aSensor, "disconnected by " + (lOwner == lFirst ? "first" : "second")));
            }

            lFirst.Connect(new IPEndPoint(IPAddress.Loopback, 40), TimeSpan.FromSeconds(1));
            lSecond.Connect(new IPEndPoint(IPAddress.Loopback, 41), TimeSpan.FromSeconds(1));
            lSecond.Disconnect();
            Assert.True(lFirst.IsConnectionEstablished);
            lFirst.Disconnect();

            // Events arrive in call order, and disconnecting the second sensor raised nothing on
            // the first.
            Assert.Equal(new[] { (lFirst, "connected by first"), (lSecond, "connected by second"), (lSecond, "disconnected by second"), (lFirst, "disconnected by first") }, lEvents);
        }

        [Fact]
        public void ConnectionErrors()
        {
            IPEndPoint lSensor40 = new IPEndPoint(IPAddress.Loopback, 40);

            // No sensor listens on port 49.
            AssertApiError(-20170, () => NewSensor().Connect(new IPEndPoint(IPAddress.Loopback, 49), TimeSpan.FromSeconds(1)));
            Assert.Throws<ArgumentNullException>(() => NewSensor().Connect(null, TimeSpan.FromSeconds(1)));
            AssertApiError(-1006, () => NewSensor().GetLaserPower());

            Sensor lSensor = Connect(40);
            AssertApiError(-20174, () => lSensor.Connect(lSensor40, TimeSpan.FromSeconds(1)));
            // A second Sensor object on an endpoint already in use fails with this fixed message
            // rather than one looked up by code.
            ZendaDexApiException lException = Assert.Throws<ZendaDexApiException>(() => NewSensor().Connect(lSensor40, TimeSpan.FromSeconds(1)));
            Assert.Equal("The sensor is already connected", lException.Message);
            // Neither failed attempt disturbed the existing connection.
            Assert.True(lSensor.IsConnectionEstablished);
        }

        [Fact]
        public void DisposingAConnectedSensorDisconnectsIt()
        {
            List<string> lEvents = new List<string>();
            Sensor lSensor = Connect(40);
            lSensor.OnDisconnected += aSensor => lEvents.Add("disconnected");
            // The extra reference keeps the native block allocated, so a native side that still
            // holds it after the dispose fails this test instead of crashing the run.
            bool lAddedRef = false;
            lSensor.Handle.DangerousAddRef(ref lAddedRef);

            // Dispose raises OnDisconnected and frees the endpoint, so port 40 accepts a new
            // connection.
            lSensor.Dispose();
            Assert.Equal(new[] { "disconnected" }, lEvents);
            Assert.True(Connect(40).IsConnectionEstablished);
        }

        [Fact]
        public void ASensorThatNeverConnectedDisposesWithoutThrowing()
        {
            // Created directly rather than through NewSensor, so ApiTest does not dispose it a
            // second time.
            new Sensor().Dispose();
        }
    }
}
