// Stand-in for Microsoft.AppCenter, .Analytics and .Crashes (not served by the registry): an
// analytics service that records that it started and sends nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>The services started, in the order given; nothing is ever sent.</summary>
        public static IReadOnlyList<Type> StartedServices { get; private set; } = new Type[0];

        public static void Start(string appSecret, params Type[] services)
        {
            StartedServices = services;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
    }
}
