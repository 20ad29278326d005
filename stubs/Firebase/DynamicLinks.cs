// Stand-in for Firebase Dynamic Links: links arrive from the host (DynamicLinks.Receive); there is no short-link service.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.DynamicLinks
{
    public class ReceivedDynamicLink
    {
        public Uri Url { get; internal set; }
    }

    public class ReceivedDynamicLinkEventArgs : EventArgs
    {
        public ReceivedDynamicLink ReceivedDynamicLink { get; internal set; }
    }

    public class ShortDynamicLink
    {
        public Uri Url { get; internal set; }
    }

    public class AndroidParameters
    {
        public string PackageName { get; private set; }

        public AndroidParameters(string packageName)
        {
            PackageName = packageName;
        }
    }

    public class IOSParameters
    {
        public string BundleId { get; private set; }

        public IOSParameters(string bundleId)
        {
            BundleId = bundleId;
        }
    }

    public enum DynamicLinkPathLength { Short = 1 }

    public class DynamicLinkOptions
    {
        public DynamicLinkPathLength PathLength { get; set; }
    }

    public class DynamicLinkComponents
    {
        public Uri Link { get; private set; }
        public string DomainUriPrefix { get; private set; }
        public AndroidParameters AndroidParameters { get; set; }
        public IOSParameters IOSParameters { get; set; }

        public DynamicLinkComponents(Uri link, string domainUriPrefix)
        {
            Link = link;
            DomainUriPrefix = domainUriPrefix;
        }

        // The long link, which the scripts use when no short link comes back.
        public Uri LongDynamicLink
        {
            get
            {
                string prefix = DomainUriPrefix.Contains("://") ? DomainUriPrefix : "https://" + DomainUriPrefix;
                string text = prefix.TrimEnd('/') + "/?link=" + Uri.EscapeDataString(Link.ToString());
                if (AndroidParameters != null) text += "&apn=" + Uri.EscapeDataString(AndroidParameters.PackageName);
                if (IOSParameters != null) text += "&ibi=" + Uri.EscapeDataString(IOSParameters.BundleId);
                return new Uri(text);
            }
        }
    }

    public static class DynamicLinks
    {
        public static event EventHandler<ReceivedDynamicLinkEventArgs> DynamicLinkReceived;

        /// The host's `link <url>` command: raises DynamicLinkReceived on the main thread at the next frame.
        public static void Receive(string url)
        {
            Uri uri = new Uri(url);
            Engine.Post(() =>
            {
                EventHandler<ReceivedDynamicLinkEventArgs> handler = DynamicLinkReceived;
                if (handler != null) handler(null, new ReceivedDynamicLinkEventArgs { ReceivedDynamicLink = new ReceivedDynamicLink { Url = uri } });
            });
        }

        /// <summary>
        /// The returned task is always faulted with InvalidOperationException and the options are
        /// ignored, whereas Firebase asks its service for a short link.
        /// </summary>
        public static Task<ShortDynamicLink> GetShortLinkAsync(DynamicLinkComponents components, DynamicLinkOptions options)
        {
            return Task.FromException<ShortDynamicLink>(new InvalidOperationException("No short link service"));
        }
    }
}
