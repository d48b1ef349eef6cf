/*
 * Groups app proxies by the id of their AppDomain in one static dictionary, locking it on each
 * addition so that several threads can add at once.
 */
using System.Collections.Generic;

namespace branolix.m.AppLoader
{
    /// <summary>
    /// The app proxies made in each AppDomain, by the domain's id.
    /// </summary>
    internal static class MyFusionHandler
    {
        private static readonly Dictionary<string, List<AppProxy>> appDomains = new Dictionary<string, List<AppProxy>>();

        internal static void AddAppDomain(AppProxy appProxy, string appDomainId)
        {
            lock (appDomains)
            {
                List<AppProxy> proxies;
                // A domain's first proxy creates its list, and a proxy added twice is listed
                // twice.
                if (!appDomains.TryGetValue(appDomainId, out proxies))
                    appDomains[appDomainId] = proxies = new List<AppProxy>();
                proxies.Add(appProxy);
            }
        }
    }
}
