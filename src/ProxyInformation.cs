/*
 * Asks the system's default web proxy which proxy it would use for a sample HTTP address, and
 * returns that proxy's address or null.
 */
using System;
using System.Net;

namespace PELTELOR.ElreVia.Frame
{
    internal static class ProxyInformation
    {
        internal static string GetDefaultWebProxy()
        {
            IWebProxy webProxy = WebRequest.DefaultWebProxy;

            if (webProxy != null)
            {
                var uri = new Uri("http://some.uri");
                var proxy = webProxy.GetProxy(uri);
                // A result equal to the sample address counts as no proxy.
                if (proxy != null && proxy != uri)
                {
                    return proxy.AbsoluteUri;
                }
            }

            return null;
        }
    }
}
