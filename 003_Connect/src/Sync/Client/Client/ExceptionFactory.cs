using System;
using RestSharp.Portable;

namespace Connect.Sync.Client.Client
{
    /// <summary>
    /// Creates the exception to throw for a non successful response.
    /// </summary>
    /// <param name="methodName">Method name</param>
    /// <param name="response">Response</param>
    /// <returns>Exception</returns>
    public delegate Exception ExceptionFactory(string methodName, IRestResponse response);
}
