/*
 * Builds the exception message from the native error text that ApiManager.GetErrorMessage looks up
 * for the code.
 */
using System;

namespace ZendaDex.Api
{
    [Serializable]
    public class ZendaDexApiException : Exception
    {
        public ZendaDexApiException(int aErrorCode) : base(ZendaDex.Api.ApiManager.GetErrorMessage(aErrorCode))
        {
        }
    }
}
