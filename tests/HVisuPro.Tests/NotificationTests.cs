/*
 * Checks that a watchdog round mails an event definition's system operator when its condition
 * holds on a device. The tests run against a fake device HTTP server and a fake SMTP server that
 * records messages. The constructor switches on the Log and Notification modules, points the SMTP
 * settings at the fake server's loopback port, adds a device and stores the operator. Each test
 * then stores a definition with Define, sets the device's status.json with Serve, runs Check and
 * inspects smtpServer.Messages. Dispose stops both servers before the base class cleans up.
 */
using System.Globalization;
using HVisuPro.Logic;
using HVisuPro.Logic.ActivityUnits;
using HVisuPro.Logic.Domain;
using Xunit;

namespace HVisuPro.Tests
{
    public class NotificationTests : WorkingFolderTest
    {
        private readonly DeviceServer deviceServer = new DeviceServer();
        private readonly SmtpServer smtpServer = new SmtpServer();
        private readonly Device device;
        private readonly SystemOperator systemOperator = new SystemOperator() { Name = "Novak", Email = "novak@example.com" };

        public NotificationTests()
        {
            AppSettings.UserSettings.ActiveModules.AddRange(new[] { HVisuProModul.Log, HVisuProModul.Notification });
            AppSettings.UserSettings.SmtpServerAddress = "127.0.0.1";
            AppSettings.UserSettings.SmtpServerPort = smtpServer.Port;
            AppSettings.UserSettings.SmtpServerSender = "hvisu@example.com";
            device = deviceServer.AddDevice();
            Store("SystemOperator", systemOperator);
        }

        public override void Dispose()
        {
            deviceServer.Dispose();
            smtpServer.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// The device serves a status file with this temperature and these alarm ids.
        /// </summary>
        private void Serve(int temperature, params int[] alarmIds)
        {
            // Doubled braces are literal in the interpolated strings, so Serve(80, 7) gives
            // {"Temperature":80,"Alarms":[{"Id":7,"Type":"A","Name":"Motor","Txt":"Overheat"}]}
            // and Serve(80) gives an empty alarm list.
            deviceServer.Files["status.json"] = $"{{\"Temperature\":{temperature},\"Alarms\":[" +
                string.Join(",", alarmIds.Select(id => $"{{\"Id\":{id},\"Type\":\"A\",\"Name\":\"Motor\",\"Txt\":\"Overheat\"}}")) + "]}";
        }

        /// <summary>
        /// Definition ids differ between the tests, as the notified ones stay in memory.
        /// </summary>
        private void Define(int id, string variableName, TypeCode type, string value)
        {
            Store("EventDefinition", new EventDefinition(device.Id, variableName, type)
            {
                Id = id,
                Equality = "gt",
                Value = value,
                Description = "Check the cooling",
                SystemOperator = systemOperator
            });
        }

        /// <summary>
        /// One watchdog round for the device.
        /// </summary>
        private void Check()
        {
            // DeviceCheck runs first, so NotificationCheck works on the status the device has just
            // served.
            DeviceCheck.Run(device);
            NotificationCheck.Run(device);
        }

        [Fact]
        public void MetConditionMailsOnceUntilReleased()
        {
            Define(101, "Temperature", TypeCode.Int32, "70");
            Serve(80);

            Check();
            var mail = Assert.Single(smtpServer.Messages);
            Assert.Equal("novak@example.com", mail.To);

            Check();
            Assert.Single(smtpServer.Messages);

            // Falling to 60, under the definition's 70, releases the condition, so rising to 80
            // again sends a second mail.
            Serve(60);
            Check();
            Serve(80);
            Check();
            Assert.Equal(2, smtpServer.Messages.Count);
        }

        [Fact]
        public void FailedMailIsTriedAgainAtTheNextCheck()
        {
            Define(102, "Temperature", TypeCode.Int32, "70");
            Serve(80);
            // Nothing listens on a free port, so the first round's mail fails; the second round,
            // with the fake server's port back, sends it, and only one message arrives.
            AppSettings.UserSettings.SmtpServerPort = DeviceServer.FreePort();

            Check();
            AppSettings.UserSettings.SmtpServerPort = smtpServer.Port;
            Check();

            Assert.Single(smtpServer.Messages);
        }

        /// <summary>
        /// The notification window stores a decimal value with a point, whatever the culture.
        /// </summary>
        [Fact]
        public void DecimalValueHoldsUnderACommaCulture()
        {
            Define(104, "Temperature", TypeCode.Double, "70.5");
            Serve(80);
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Czech culture writes decimals with a comma; the stored "70.5" still has to read as
            // 70.5 so that 80 exceeds it and mails once over two rounds.
            CultureInfo.CurrentCulture = new CultureInfo("cs-CZ");
            try
            {
                Check();
                Check();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            Assert.Single(smtpServer.Messages);
        }

        [Fact]
        public void NewAlarmMailNamesTheAlarm()
        {
            Define(103, "NewAlarm", TypeCode.Empty, null);
            Serve(20, 7);

            Check();

            var mail = Assert.Single(smtpServer.Messages);
            Assert.Contains("Subject: PLC: NewAlarm", mail.Data);
            Assert.Contains("Check the cooling", mail.Data);
            Assert.Contains("7: Motor Overheat", mail.Data);
        }
    }
}
