using System;
using RestSharp.Portable;

namespace Connect.Manager.Client.Client
{
    /// <summary>
    /// 
    /// </summary>
    /// <param name="methodName"></param>
    /// <param name="response"></param>
    /// <returns></returns>
    public delegate Exception ExceptionFactory(string methodName, IRestResponse response);

    /// <summary>
    /// 
    /// </summary>
    public interface IApiAccessor
    {
        /// <summary>
        /// Gets or sets the configuration object
        /// </summary>
        /// <value>An instance of the Configuration</value>
        Configuration Configuration { get; set; }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        String GetBasePath();
        /// <summary>
        /// Provides a factory method hook for the creation of exceptions.
        /// </summary>
        ExceptionFactory ExceptionFactory { get; set; }
    }
}
