/*
 * Holds the native library file name, and the Cdecl calling convention and Ansi character set that
 * the callback delegate attributes use, plus a sensor count of 16 and fixed string buffer sizes.
 */
using System.Runtime.InteropServices;


namespace ZendaDex.Api
{
    internal static class Constants
    {
        internal const int mMaxNumberOfSensors = 16;

        internal const string mApiDllName = "ZendaDex_api-x64.dll";
        internal const CallingConvention mApiCallingConvention = CallingConvention.Cdecl;
        internal const CharSet mApiCharSet = CharSet.Ansi;

        internal const int mModelNameSize = 32;
        internal const int mPartNumberSize = 16;
        internal const int mSerialNumberSize = 24;
        internal const int mMacAddressSize = 24;
        internal const int mIpAddressSize = 16;
        internal const int mSubnetMaskSize = 16;
        internal const int mGatewaySize = 16;

        internal const int mFirmwareVersionSize = 4096;
    }
}
