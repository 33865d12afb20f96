/*
 * Holds the application's user-editable settings, with defaults set in the constructor, and writes
 * them to the UserSettings collection in LiteDB. SaveToDatabase opens its own connection from
 * AppSettings.DbConnectionString on each call and chooses between insert and update by Id.
 */
using LiteDB;
using System.Collections.Generic;

namespace HVisuPro.Logic.Domain
{
    public class UserSettings
    {
        public int Id { get; set; }
        public string Culture { get; set; }
        public int WatchdogRefreshTime { get; set; }
        public int CommunicationTimeoutStatusFile { get; set; }
        public int CommunicationTimeoutPing { get; set; }
        public int CommunicationTimeoutPort { get; set; }
        /// <summary>
        /// Defaults to Core only, so any other module has to be added to this list.
        /// </summary>
        public List<HVisuProModul> ActiveModules { get; set; }
        public int ModuleLogMaxRows { get; set; }

        public string SmtpServerAddress { get; set; }
        public int SmtpServerPort { get; set; }
        public bool SmtpServerSsl { get; set; }
        public string SmtpServerSender { get; set; }
        public bool SmtpServerAuthentication { get; set; }
        public string SmtpServerUsername { get; set; }
        public string SmtpServerPassword { get; set; }


        public UserSettings()
        {
            Culture = "en-US";
            WatchdogRefreshTime = 1;
            CommunicationTimeoutStatusFile = 1000;
            CommunicationTimeoutPing = 120;
            CommunicationTimeoutPort = 500;
            ActiveModules = new List<HVisuProModul> { HVisuProModul.Core };
            ModuleLogMaxRows = 5000;
            SmtpServerAddress = string.Empty;
            SmtpServerPort = 25;
            SmtpServerSsl = false;
            SmtpServerSender = string.Empty;
            SmtpServerAuthentication = false;
            SmtpServerUsername = string.Empty;
            SmtpServerPassword = string.Empty;
        }

        public void SaveToDatabase()
        {
            using (LiteDatabase db = new LiteDatabase(AppSettings.DbConnectionString))
            {
                // Id 0 marks an object that has never been stored, so it is inserted and LiteDB
                // can assign the Id. Any other Id updates the existing document that has that Id.
                if (this.Id == 0)
                {
                    db.GetCollection<UserSettings>("UserSettings").Insert(this);
                }
                else
                {
                    db.GetCollection<UserSettings>("UserSettings").Update(this);
                }
            }
        }
    }
}
