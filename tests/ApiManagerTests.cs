/*
 * Checks the process-wide ApiManager: its initialize and clean-up cycle with their error codes,
 * error-message lookup and fallback, calling an export by name, and delivery of status messages to
 * OnMessage, a log file and standard output. The tests expect the API to be initialized on entry,
 * and they call Initialize again after each CleanUp.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace ZendaDex.Api.Tests
{
    public class ApiManagerTests : ApiTest
    {
        private delegate int GetApiVersionDelegate(out IntPtr aOutVersion);

        [DllImport("libc", SetLastError = true)] private static extern int dup(int aFd);
        [DllImport("libc", SetLastError = true)] private static extern int dup2(int aFd, int aFd2);
        [DllImport("libc", SetLastError = true)] private static extern int open(string aPath, int aFlags, int aMode);
        [DllImport("libc", SetLastError = true)] private static extern int close(int aFd);

        [Fact]
        public void InitializeTwiceThrowsAndCleanUpAllowsAnotherStart()
        {
            // The API is already initialized when the test starts, so a second Initialize fails
            // with -1000.
            AssertApiError(-1000, ApiManager.Initialize);
            Assert.Equal("The API is already initialized", ApiManager.GetErrorMessage(-1000));

            ApiManager.CleanUp();
            // A second CleanUp fails with -999; the final Initialize restores the state other
            // tests expect.
            AssertApiError(-999, ApiManager.CleanUp);
            ApiManager.Initialize();
            Assert.False(string.IsNullOrEmpty(ApiManager.Version));
        }

        [Fact]
        public void GetErrorMessageFallsBackForUnknownCodes()
        {
            Assert.Equal("Connection timeout: no sensor answered at this address", ApiManager.GetErrorMessage(-20170));
            Assert.Equal("Error code: -4242 | Unknown error!", ApiManager.GetErrorMessage(-4242));
        }

        [Fact]
        public void GetProcAddressCallsTheNamedExport()
        {
            // The delegate's out IntPtr receives an ANSI string equal to ApiManager.Version; an
            // unknown export name fails with -11.
            GetApiVersionDelegate lGetVersion = ApiManager.GetProcAddress<GetApiVersionDelegate>("SR_API_GetAPIVersion");
            Assert.Equal(0, lGetVersion(out IntPtr lVersion));
            Assert.Equal(ApiManager.Version, Marshal.PtrToStringAnsi(lVersion));

            AssertApiError(-11, () => ApiManager.GetProcAddress<GetApiVersionDelegate>("SR_API_NoSuchFunction"));
        }

        [Fact]
        public void StatusMessagesReachOnMessageAndTheLogFile()
        {
            string lFolder = Directory.CreateTempSubdirectory().FullName;
            List<(MessageType, SubMessageType, string)> lMessages = new List<(MessageType, SubMessageType, string)>();
            ApiManager.OnMessageDelegate lHandler = (aType, aSubType, aData, aMsg) => lMessages.Add((aType, aSubType, aMsg));
            ApiManager.OnMessage += lHandler;
            try
            {
                // File logging is enabled between CleanUp and Initialize so that the
                // initialization message reaches the log file.
                ApiManager.CleanUp();
                ApiManager.EnableFileLogging(true, lFolder);
                ApiManager.Initialize();
                ApiManager.EnableFileLogging(false, lFolder);
            }
            finally
            {
                // Detaches the handler even on failure so it never stays on the static event.
                ApiManager.OnMessage -= lHandler;
            }

            Assert.Contains((MessageType.Info, SubMessageType.Info_ApiInitialized, "API initialized"), lMessages);
            string lLog = File.ReadAllText(Path.Combine(lFolder, "ZendaDex_api.log"));
            Assert.Contains("Info/1 API: API initialized", lLog);
            Directory.Delete(lFolder, true);

            // The folder was deleted above, so logging into a subfolder of it fails with -500101.
            AssertApiError(-500101, () => ApiManager.EnableFileLogging(true, Path.Combine(lFolder, "missing")));
        }

        [Fact]
        public void ConsoleLoggingPrintsStatusMessages()
        {
            string lPath = TempFile();
            // Descriptor 1 itself is redirected to the file, not Console.Out, so output written at
            // descriptor level lands in lPath; the finally block restores it before closing both
            // descriptors.
            int lSavedStdout = dup(1);
            int lFile = open(lPath, 1 /* O_WRONLY */, 0);
            dup2(lFile, 1);
            try
            {
                ApiManager.EnableConsoleLogging(true, null);
                ApiManager.CleanUp();
                ApiManager.Initialize();
                ApiManager.EnableConsoleLogging(false, null);
                ApiManager.CleanUp();
                ApiManager.Initialize();
            }
            finally
            {
                dup2(lSavedStdout, 1);
                close(lFile);
                close(lSavedStdout);
            }

            // Only the first Initialize prints, because console logging is switched off before the
            // second one.
            Assert.Equal("Info/1 API: API initialized (0)\n", File.ReadAllText(lPath));
        }
    }
}
