/*
 * Deletes temporary folders recursively: the root folder only when CommonData reports a single
 * running instance, and this instance's own folder every time.
 */
using System;
using System.IO;
using Depiction.API;

namespace Depiction.Core.Service
{
    public static class TemporaryFolderCleanupService
    {
        public static void RemoveTempFolder()
        {
            if(CommonData.IsOnlyInstanceOfDepiction)
                DoCleanup(CommonData.depictionAccessInternalHandle.ApplicationPathService.TempFolderRootPath);
        }

        public static void RemoveInstanceTempFolder()
        {
            DoCleanup(DepictionAccess.ApplicationPathService.TempFolderPath);
        }

		/// <summary>
		/// A missing folder is a no-op. Any failure, such as a file still in use, is reported
		/// through ExceptionHandler and swallowed, and a recursive delete that fails partway can
		/// leave the folder partly removed.
		/// </summary>
		private static void DoCleanup(string folderToClean)
		{
			try
			{
				if (Directory.Exists(folderToClean))
					Directory.Delete(folderToClean, true);
			}
			catch (Exception exception)
			{
				ExceptionHandler.HandleException("Unable to read temporary folder", exception, false);
			}
		}
	}
}
