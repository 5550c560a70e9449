/*
 * Stand-in for the LibCurlNet wrapper of libcurl, which is not served. The program only brackets
 * its run with GlobalInit and GlobalCleanup; no transfer goes through libcurl, so there is nothing to
 * set up or free: GlobalInit checks its flags as libcurl does.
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
        public static CURLcode GlobalInit(int flags)
        {
            return (flags & ~(int)CURLinitFlag.CURL_GLOBAL_ALL) != 0 ? CURLcode.CURLE_FAILED_INIT : CURLcode.CURLE_OK;
        }

        public static void GlobalCleanup()
        {
        }
    }
}
