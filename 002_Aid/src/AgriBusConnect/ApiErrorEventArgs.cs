/*
 * Wraps an ApiError for event handlers; Create turns any exception into one through
 * ApiError.FromException before wrapping it.
 */
using System;
namespace Aid.AgriBusConnect
{
    public class ApiErrorEventArgs : EventArgs
    {
        public ApiError ApiError { get; private set; }

        public static ApiErrorEventArgs Create(Exception e)
        {
            return new ApiErrorEventArgs(ApiError.FromException(e));
        }

        public ApiErrorEventArgs(ApiError apiError)
        {
            this.ApiError = apiError;
        }
    }
}
