/*
 * Checks DeviceCheck.Run against a DeviceServer on loopback, each test in a fresh working folder.
 * A test puts status files into the server's map, adds the device, runs one check, and then
 * asserts on the device's LastStatus, working point and alarms, and on the log rows in the
 * database. Logging is switched on per test through ActiveModules, because the base class starts
 * each test with new UserSettings.
 */
using HVisuPro.Logic;
using HVisuPro.Logic.ActivityUnits;
using HVisuPro.Logic.Domain;
using Xunit;

namespace HVisuPro.Tests
{
    public class WatchdogTests : WorkingFolderTest
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own server on its own
        /// port.
        /// </summary>
        private readonly DeviceServer server = new DeviceServer();

        /// <summary>
        /// The server is closed before the base class restores and deletes the folder.
        /// </summary>
        public override void Dispose()
        {
            server.Dispose();
            base.Dispose();
        }

        [Fact]
        public void DeviceWithAJsonStatusFileIsFullAndItsRowIsLogged()
        {
            AppSettings.UserSettings.ActiveModules.Add(HVisuProModul.Log);
            // Both file types are present, and the asserts expect the JSON one to win: the working
            // point is 3 from UnitActivePoint, not the 1 in the HTML table, and the alarms come
            // back in file order, W then A.
            server.Files["status.json"] = "{\"UnitActivePoint\":3,\"Alarms\":[{\"Id\":4,\"Type\":\"W\",\"Name\":\"Filter\",\"Txt\":\"\"},{\"Id\":7,\"Type\":\"A\",\"Name\":\"Motor\",\"Txt\":\"\"}]}";
            server.Files["status.htm"] = "<table><tr><td>POINT</td><td>1</td></tr></table>";
            Device device = server.AddDevice();

            DeviceCheck.Run(device);

            Assert.Equal(CommunicationStatus.Full, device.LastStatus.CommunitactionStatus);
            Assert.Equal(StatusFileFormat.JSON, device.LastStatus.StatusFileFormat);
            Assert.Equal(3, device.WorkingPoint());
            Assert.Equal(new[] { 'W', 'A' }, device.Alarms().Select(a => a.Type));
            var row = Assert.Single(LogRows());
            Assert.Equal((device.Id, DeviceLogRowType.DeviceLogging, true), (row.DeviceID, row.LogType, row.StatusFile));
        }

        [Fact]
        public void HtmlStatusFileIsReadWhenThereIsNoJsonOne()
        {
            // Only the HTML file exists, and the Log module is not added here, so no row is
            // expected.
            server.Files["status.htm"] = "<table><tr><td>Temperature</td><td>21</td></tr></table>";
            Device device = server.AddDevice();

            DeviceCheck.Run(device);

            Assert.Equal(StatusFileFormat.HTML, device.LastStatus.StatusFileFormat);
            Assert.Null(device.WorkingPoint());
            Assert.Empty(device.Alarms());
            Assert.Empty(LogRows());
        }

        [Fact]
        public void WithoutAStatusFileTheDeviceIsLimitedWhenItAnswersAndNoWhenNothingDoes()
        {
            Device answering = server.AddDevice();
            // The .invalid domain is reserved and never resolves, so nothing about this device can
            // answer. It is not added to DeviceDatabase.
            Device silent = new Device("Pryč", "", "http", "nothing-here.invalid", 80, 21, 23);

            DeviceCheck.Run(answering);
            DeviceCheck.Run(silent);

            // The answering device serves no files but its HTTP port is open and its FTP port
            // closed, and that is expected to give Limited. Its alarms are null, unlike the empty
            // list in the HTML-only case.
            Assert.Equal((CommunicationStatus.Limited, true, true, false), (answering.LastStatus.CommunitactionStatus,
                answering.LastStatus.PingSuccess, answering.LastStatus.PortHttpOpen, answering.LastStatus.PortFtpOpen));
            Assert.Equal(CommunicationStatus.No, silent.LastStatus.CommunitactionStatus);
            Assert.Null(answering.WorkingPoint());
            Assert.Null(answering.Alarms());
            Assert.Contains("Status file: nenačten", silent.LastStatus.CommunicationStatusDetail());
        }

        [Fact]
        public void RowLimitKeepsTheNewestRowsOfTheCheckedDeviceOnly()
        {
            AppSettings.UserSettings.ActiveModules.Add(HVisuProModul.Log);
            // Two earlier rows for this device plus the one the check adds make three, one over
            // the limit. The oldest, at -10 minutes, should go, leaving the -5 row and the new
            // one, both newer than -6 minutes. The other device's three rows also exceed the limit
            // but must all remain.
            AppSettings.UserSettings.ModuleLogMaxRows = 2;
            Device device = server.AddDevice();
            DateTime now = DateTime.Now;
            Store("DeviceLogRow",
                new DeviceLogRow() { DeviceID = device.Id, TimeStamp = now.AddMinutes(-10) },
                new DeviceLogRow() { DeviceID = device.Id, TimeStamp = now.AddMinutes(-5) },
                new DeviceLogRow() { DeviceID = device.Id + 1, TimeStamp = now.AddMinutes(-30) },
                new DeviceLogRow() { DeviceID = device.Id + 1, TimeStamp = now.AddMinutes(-20) },
                new DeviceLogRow() { DeviceID = device.Id + 1, TimeStamp = now.AddMinutes(-15) });

            DeviceCheck.Run(device);

            var rows = LogRows();
            var kept = rows.Where(r => r.DeviceID == device.Id).ToList();
            Assert.Equal(2, kept.Count);
            Assert.All(kept, r => Assert.True(r.TimeStamp > now.AddMinutes(-6)));
            Assert.Equal(3, rows.Count(r => r.DeviceID != device.Id));
        }
    }
}
