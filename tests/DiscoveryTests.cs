/*
 * Checks that discovery lists one entry per sensor on the configured ports, in port order, each
 * with its own network identity, and that changing the ports raises add and remove events. ApiTest
 * resets the ports after every test, so each test begins with port 40 only.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xunit;

namespace ZendaDex.Api.Tests
{
    public class DiscoveryTests : ApiTest
    {
        [Fact]
        public void ListsTheSensorsOnTheConfiguredPorts()
        {
            Assert.Equal(new ushort[] { 40 }, Discovery.GetPorts());
            using (DetectedSensorList lList = Discovery.GetDetectedSensorList())
            {
                Assert.Equal(1, lList.Length);
                Assert.Equal(40, lList[0].Port);
            }

            Discovery.SetPorts(new ushort[] { 40, 41 });
            Assert.Equal(new ushort[] { 40, 41 }, Discovery.GetPorts());
            List<DetectedSensor> lSensors = new List<DetectedSensor>();
            using (DetectedSensorList lList = Discovery.GetDetectedSensorList())
            {
                // The entries are copied out and read after the list is disposed, so they have to
                // stay valid without it.
                foreach (DetectedSensor lSensor in lList)
                    lSensors.Add(lSensor);
            }

            Assert.Equal(new[] { 40, 41 }, lSensors.Select(aSensor => aSensor.Port));
            foreach (DetectedSensor lSensor in lSensors)
            {
                Assert.Equal(IPAddress.Loopback, lSensor.IPAddress);
                Assert.Equal(new IPEndPoint(IPAddress.Loopback, lSensor.Port), lSensor.IPEndPoint);
                // Six upper-case hex pairs separated by colons.
                Assert.Matches("^([0-9A-F]{2}:){5}[0-9A-F]{2}$", lSensor.MACAddress);
            }
            // each sensor has its own identity
            Assert.NotEqual(lSensors[0].ModelName, lSensors[1].ModelName);
            Assert.NotEqual(lSensors[0].SerialNumber, lSensors[1].SerialNumber);
            Assert.NotEqual(lSensors[0].MACAddress, lSensors[1].MACAddress);
            Assert.NotEqual(lSensors[0].SubnetMask, lSensors[1].SubnetMask);
            Assert.NotEqual(lSensors[0].Gateway, lSensors[1].Gateway);
            Assert.Equal(IPAddress.Parse("255.255.255.0"), lSensors[0].SubnetMask);
            Assert.Equal(IPAddress.Parse("127.0.0.253"), lSensors[1].Gateway);
        }

        [Fact]
        public void ReportsSensorsThatAppearAndDisappear()
        {
            List<(DiscoveryEventType, int)> lEvents = new List<(DiscoveryEventType, int)>();
            // Kept in a variable so the same delegate can be removed; discovery state is
            // process-wide, so a leftover handler would keep firing in later tests.
            Discovery.OnDiscoveryEventDelegate lHandler = (aType, aSensor) => lEvents.Add((aType, aSensor.Port));
            Discovery.OnDiscoveryEvent += lHandler;
            try
            {
                Discovery.SetPorts(new ushort[] { 40, 41 });
                Discovery.SetPorts(new ushort[] { 40 });
            }
            finally
            {
                Discovery.OnDiscoveryEvent -= lHandler;
            }

            // Port 40 stays configured through both calls, so only sensor 41 produces events: one
            // when added, one when dropped.
            Assert.Equal(new[] { (DiscoveryEventType.AddSensor, 41), (DiscoveryEventType.RemoveSensor, 41) }, lEvents);
        }
    }
}
