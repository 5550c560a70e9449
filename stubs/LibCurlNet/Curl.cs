/*
 * Stand-in for the LibCurlNet wrapper of libcurl, which is not served. The program only brackets
 * its run with GlobalInit and GlobalCleanup; no transfer goes through libcurl, so the stand-in
 * keeps libcurl's rule for these two calls: a count of initialisations, undone by as many clean-ups.
 */
namespace SeasideResearch.LibCurlNet
{
    public enum CURLinitFlag
    {
        CURL_GLOBAL_NOTHING = 0,
        CURL_GLOBAL_SSL = 1,
        CURL_GLOBAL_WIN32 = 2,
        CURL_GLOBAL_ALL = 3
    }

    public enum CURLcode
    {
        CURLE_OK = 0,
        CURLE_FAILED_INIT = 2
    }

    public static class Curl
    {
        private static readonly object sync = new object();
        private static int initCount;

        public static CURLcode GlobalInit(int flags)
        {
            if ((flags & ~(int)CURLinitFlag.CURL_GLOBAL_ALL) != 0) return CURLcode.CURLE_FAILED_INIT;
            lock (sync)
            {
                initCount++;
            }
            return CURLcode.CURLE_OK;
        }

        public static void GlobalCleanup()
        {
            lock (sync)
            {
                if (initCount > 0) initCount--;
            }
        }
    }
}
