/*
 * Lists kept in the user settings: the addresses the user started a story from (the last one is
 * offered on the welcome screen) and the POP3 accounts offered for live reports.
 */
using System.Collections.Generic;

namespace Depiction.VisualModel.Properties
{
    public static class UserSettingLists
    {
        public static UserLocationLogElements GetUserLocationLog()
        {
            return Settings.Default.UserLocationLog;
        }

        /// <summary>The address goes to the end of the log, once.</summary>
        public static void AddUserLocationLogItem(string location)
        {
            var log = Settings.Default.UserLocationLog ?? new UserLocationLogElements();
            log.RemoveAll(element => element.Location == location);
            log.Add(new UserLocationLogElement { Location = location });
            Settings.Default.UserLocationLog = log;
            Settings.Default.Save();
        }

        public static EmailAccountRecords GetEmailAccounts()
        {
            return Settings.Default.EmailAccounts;
        }
    }

    public class UserLocationLogElement
    {
        public string Location { get; set; }
    }

    public class UserLocationLogElements : List<UserLocationLogElement>
    {
    }

    public class EmailAccountRecordElement
    {
        public string NewRecordName { get; set; }
        public string Pop3Server { get; set; }
        public string SuggestedDomain { get; set; }
        public bool UseSSL { get; set; }
        public string ExplanatoryText { get; set; }
        public bool ShowAdvancedFields { get; set; }
        public bool IsNewRecord { get; set; }
    }

    public class EmailAccountRecords : List<EmailAccountRecordElement>
    {
        public void Insert(EmailAccountRecordElement record, int index)
        {
            Insert(index, record);
        }
    }
}
