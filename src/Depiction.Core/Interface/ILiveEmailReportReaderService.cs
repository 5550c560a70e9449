using System;
using Depiction.UI.Core.Interface;


namespace Depiction.Core.Interface
{
    public interface ILiveEmailReportReaderService
    {
        bool IsRunning { get; }

        bool IsStopping { get; }
        /// <summary>
        /// Adds the email report reader to the liste of reports and messages. 
        /// </summary>
        /// <param name="UserName">The user email name, which is the full email address of the user</param>
        /// <param name="Password">The password to get access to the email Server</param>
        /// <param name="Pop3Server">The POP3 server name</param>
        /// <param name="elementType">The element type to be created when the email is received</param>
        bool AddEmailReportReader(string UserName, string Password, string Pop3Server, bool useSSL, string elementType);

        void Start();

        void Stop();

        event Action<IDataRequestViewInternal> LiveEmailReportReaderAdded;

        event Action<IDataRequestViewInternal> LiveEmailReportReaderRemoved;
    }
}
