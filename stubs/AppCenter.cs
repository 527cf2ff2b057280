// Stand-in for Microsoft.AppCenter (App Center SDK, not served here): crash reporting and the
// SDK switches only write to the console; nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Console.Error.WriteLine("AppCenter: start (stand-in, nothing is sent)");
        }

        public static void SetUserId(string userId)
        {
        }

        public static Task SetEnabledAsync(bool enabled)
        {
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.Error.WriteLine("AppCenter.Crashes: " + exception);
        }
    }
}
