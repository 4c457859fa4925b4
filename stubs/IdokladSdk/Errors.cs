// Stand-in for the iDoklad SDK (IdokladSdk.Exceptions, IdokladSdk.Model.Response): the API error and its reply body. Not the real library.
using System;

namespace IdokladSdk.Exceptions
{
    /// <summary>An HTTP error from the API; Message is the server's Message.</summary>
    public class IdokladApiException : Exception
    {
        public int StatusCode { get; }
        public IdokladApiException(int statusCode, string message) : base(message) { StatusCode = statusCode; }
    }
}

namespace IdokladSdk.Model.Response
{
    public class ApiErrorResponse
    {
        public string Message { get; set; }
    }
}
