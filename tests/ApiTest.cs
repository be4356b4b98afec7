using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Xunit;

// The stand-in's state is process-wide, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZendaDex.Api.Tests
{
    /// <summary>
    /// Starts the API for each test and cleans it up afterwards, with the discovery ports back at
    /// the default and every Sensor the test made disposed.
    /// </summary>
    public abstract class ApiTest : IDisposable
    {
        private readonly List<Sensor> mSensors = new List<Sensor>();
        private readonly List<string> mFiles = new List<string>();

        protected ApiTest() { ApiManager.Initialize(); }

        public void Dispose()
        {
            try { Discovery.SetPorts(new ushort[] { Sensor.DefaultPort }); ApiManager.CleanUp(); }
            catch (ZendaDexApiException) { }
            foreach (Sensor lSensor in mSensors)
                lSensor.Dispose();
            foreach (string lFile in mFiles)
                File.Delete(lFile);
        }

        protected Sensor NewSensor()
        {
            Sensor lSensor = new Sensor();
            mSensors.Add(lSensor);
            return lSensor;
        }

        protected Sensor Connect(int aPort)
        {
            Sensor lSensor = NewSensor();
            lSensor.Connect(new IPEndPoint(IPAddress.Loopback, aPort), TimeSpan.FromSeconds(1));
            return lSensor;
        }

        protected string TempFile(string aContent = null)
        {
            string lPath = Path.GetTempFileName();
            mFiles.Add(lPath);
            if (null != aContent)
                File.WriteAllText(lPath, aContent);
            return lPath;
        }

        /// <summary>
        /// The exception carries the stand-in's text for the code, which is unique per code.
        /// </summary>
        protected static void AssertApiError(int aErrorCode, Action aAction)
        {
            ZendaDexApiException lException = Assert.Throws<ZendaDexApiException>(aAction);
            Assert.Equal(ApiManager.GetErrorMessage(aErrorCode), lException.Message);
        }
    }
}
