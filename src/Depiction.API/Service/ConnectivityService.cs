/*
 * Checks whether the internet is reachable by resolving a fixed host name through DNS, and can
 * subscribe to network availability changes that repeat the same lookup. It also opens a URL with
 * the system's default handler and falls back to a notification dialog when that fails.
 */
using System.Net;
using System;
using System.Diagnostics;
using static Depiction.API.DepictionAccess;
using System.Net.NetworkInformation;

namespace Depiction.API.Service
{
    public static class ConnectivityService
    {
        static bool InternetReachable { get; set; }

        public static bool IsInternetAvailable
        {
            get
            {
                // The flag is cleared before each lookup, so a failed resolution reports false
                // whatever an earlier lookup found.
                InternetReachable = false;
                try
                {
                    Dns.GetHostEntry("www.google.com");
                    InternetReachable = true;
                    return true;
                }
                catch (Exception)
                {
                    return InternetReachable;
                }
            }
        }

        public static void ListenForNetworkChange()
        {
            // Each call adds one more subscription, and the handler repeats the DNS lookup
            // whenever network availability changes.
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);
        }

        static void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            InternetReachable = false;
            try
            {
                Dns.GetHostEntry("www.google.com");
                InternetReachable = true;
            }
            catch (Exception)
            {
            }
        }

        public static bool OpenBrowserInOrderTo(string url, string purpose)
        {
            try
            {
                Process.Start(url);
                return true;
            }
            catch
            {
                // Argument {1} is the purpose and {0} is the url, so with url U and purpose P the
                // dialog reads "Could not open browser to P" and then asks the user to go to U.
                NotificationService.SendNotificationDialog(string.Format("Could not open browser to {1}.<br/><br/>Please open a web browser and go to {0}.", url, purpose), "Problem Opening Web Browser");
                return false;
            }
        }
    }
}
