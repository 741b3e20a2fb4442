// Part of the stand-in for the Foursquare v2 API: a failure that is answered as meta {code, errorType, errorDetail}.
using System;

namespace FourSquareApi
{
    public class ApiError : Exception
    {
        public int Code { get; set; }
        public string ErrorType { get; set; }

        public ApiError(int code, string errorType, string errorDetail) : base(errorDetail)
        {
            Code = code;
            ErrorType = errorType;
        }
    }
}
