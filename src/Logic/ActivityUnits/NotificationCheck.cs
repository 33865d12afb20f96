using HVisuPro.Logic.Domain;
using LiteDB;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace HVisuPro.Logic.ActivityUnits
{
    /// <summary>
    /// Vyhodnocení definic notifikací zařízení a odeslání e-mailu operátorovi
    /// </summary>
    public static class NotificationCheck
    {
        /// <summary>
        /// Ids of the event definitions that were notified and not yet released; while a definition
        /// is active, IsValid takes its hysteresis.
        /// </summary>
        private static readonly HashSet<int> activeEventDefinitions = new HashSet<int>();

        /// <summary>
        /// A definition that becomes valid mails once; it is released when no longer valid.
        /// </summary>
        public static void Run(Device device)
        {
            List<EventDefinition> eventDefinitions;
            using (LiteDatabase db = new LiteDatabase(AppSettings.DbConnectionString))
            {
                eventDefinitions = db.GetCollection<EventDefinition>("EventDefinition").Include(ed => ed.SystemOperator).Find(ed => ed.DeviceId == device.Id).ToList();
            }

            // A refreshed watchdog may still finish a check of the one it replaced.
            lock (activeEventDefinitions)
            {
                foreach (EventDefinition eventDefinition in eventDefinitions)
                {
                    bool active = activeEventDefinitions.Contains(eventDefinition.Id);
                    if (!eventDefinition.IsValid(active))
                    {
                        activeEventDefinitions.Remove(eventDefinition.Id);
                    }
                    else if (!active && SendEmail(device, eventDefinition))
                    {
                        activeEventDefinitions.Add(eventDefinition.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Odešle e-mail operátorovi přes SMTP z uživatelského nastavení
        /// </summary>
        /// <returns>False when the mail could not be sent; the next check tries again.</returns>
        private static bool SendEmail(Device device, EventDefinition eventDefinition)
        {
            try
            {
                UserSettings settings = AppSettings.UserSettings;

                StringBuilder body = new StringBuilder();
                body.AppendLine(eventDefinition.ToString());
                body.AppendLine(eventDefinition.Description);
                if (eventDefinition.IsAlarmEventDefinition)
                {
                    // An HTML status file lists every alarm twice, as a warning and as an alarm.
                    foreach (int alarmId in eventDefinition.DeviceAlarms.Select(da => da.Id).Distinct())
                    {
                        body.AppendLine(eventDefinition.ToString(alarmId));
                    }
                }

                using (SmtpClient client = new SmtpClient(settings.SmtpServerAddress, settings.SmtpServerPort) { EnableSsl = settings.SmtpServerSsl })
                using (MailMessage message = new MailMessage(settings.SmtpServerSender, eventDefinition.SystemOperator.Email, $"{device.Name}: {eventDefinition}", body.ToString()))
                {
                    if (settings.SmtpServerAuthentication)
                    {
                        client.Credentials = new NetworkCredential(settings.SmtpServerUsername, settings.SmtpServerPassword);
                    }
                    client.Send(message);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Notifikaci {EventDefinition} zařízení {Device} se nepodařilo odeslat", eventDefinition.ToString(), device.Name);
                return false;
            }
        }
    }
}
