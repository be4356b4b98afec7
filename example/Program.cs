/*
 * Initializes the API and prints its version, discovers sensors on ports 40 and 41, and connects
 * to the first one found. It then sets up region 0 and a 10-profile snapshot, prints part of each
 * profile image delivered, disconnects and cleans up.
 */
using System;
using System.Net;
using ZendaDex.Api;

// Discovers the sensors, connects the first one and acquires one profile snapshot.
ApiManager.Initialize();
Console.WriteLine("API version: " + ApiManager.Version);

Discovery.SetPorts(new ushort[] { 40, 41 });
IPEndPoint lFirst = null;
using (DetectedSensorList lSensors = Discovery.GetDetectedSensorList())
{
    foreach (DetectedSensor lDetected in lSensors)
    {
        Console.WriteLine("Found {0}, serial number {1}, at {2}", lDetected.ModelName, lDetected.SerialNumber, lDetected.IPEndPoint);
        // ??= keeps only the first endpoint. If nothing is found, lFirst stays null and goes to
        // Connect as is.
        lFirst ??= lDetected.IPEndPoint;
    }
}

Sensor lSensor = new Sensor();
lSensor.Connect(lFirst, TimeSpan.FromSeconds(3));
Console.WriteLine("Connected to {0}, serial number {1}", lSensor.ModelName, lSensor.SerialNumber);

lSensor.SetRegion(0, 300, 40, 380, 200);
lSensor.SetNumberOfProfilesToCapture(10);
lSensor.SetImageAcquisitionType(ImageAcquisitionType.Profile);
lSensor.SetAcquisitionMode(AcquisitionMode.Snapshot);
lSensor.OnPilImage += (aSensor, aType, aOriginX, aHeight, aWidth, aProfiles, aIntensities, aThicknesses, aMetaData) =>
    Console.WriteLine("Profile image {0} x {1} from column {2}, values at columns {3} to {4}: {5}", aWidth, aHeight, aOriginX, aOriginX + 16, aOriginX + 23, string.Join(", ", aProfiles[16..24]));
lSensor.StartAcquisition();

lSensor.Disconnect();
ApiManager.CleanUp();
