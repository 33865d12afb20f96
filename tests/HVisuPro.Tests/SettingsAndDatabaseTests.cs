/*
 * Tests the persistence of devices in DeviceDatabase, the start and end log rows it writes, and
 * the export of one log row as CSV and JSON. They also cover the licence checks of
 * AppSettings.Initialize, fetching a status file over HTTP, and listing the machine's IP
 * configuration. Each test derives from WorkingFolderTest and works against the state it sets up.
 */
using HVisuPro.Logic;
using HVisuPro.Logic.Domain;
using Newtonsoft.Json.Linq;
using Xunit;

namespace HVisuPro.Tests
{
    public class SettingsAndDatabaseTests : WorkingFolderTest
    {
        [Fact]
        public void DevicesAddedEditedAndDeletedStayAsLeft()
        {
            var kept = new Device("Kotel", "Kotelna", "http", "plc1.local", 80, 21, 23);
            var deleted = new Device("Chiller", "", "http", "plc2.local", 80, 21, 23);
            DeviceDatabase.Add(kept);
            DeviceDatabase.Add(deleted);
            kept.Update("Kotel 2", "Strojovna", "https", "plc3.local", 8080, 2121, 2323);
            DeviceDatabase.Update(kept);
            DeviceDatabase.Delete(deleted.Id);

            // Initialize runs after the edits, so the assertions see what it loads back: only the
            // edited device, with its new fields, and the same instance from Devices and from
            // GetDeviceByID.
            DeviceDatabase.Initialize();

            var device = Assert.Single(DeviceDatabase.Devices);
            Assert.Equal(1, DeviceDatabase.ExistingDeviceCount());
            Assert.Same(device, DeviceDatabase.GetDeviceByID(kept.Id));
            Assert.Equal(("Kotel 2", "Strojovna", "https", "plc3.local", 8080, 2121, 2323),
                (device.Name, device.Description, device.Protocol, device.Address, device.PortHttp, device.PortFtp, device.PortTelnet));
        }

        [Fact]
        public void StartAndEndRowsLandOncePerDevice()
        {
            DeviceDatabase.Add(new Device("A", "", "http", "a.local", 80, 21, 23));
            DeviceDatabase.Add(new Device("B", "", "http", "b.local", 80, 21, 23));

            DeviceDatabase.CreateLog(DeviceLogRowType.StartLogging);
            DeviceDatabase.CreateLog(DeviceLogRowType.EndLogging);

            // Each CreateLog call writes one row per device, giving four rows for two types and
            // two devices; sorting by type and device id makes the comparison independent of write
            // order, and the expected order needs StartLogging to sort before EndLogging.
            var rows = LogRows().OrderBy(r => r.LogType).ThenBy(r => r.DeviceID).Select(r => (r.LogType, r.DeviceID));
            Assert.Equal(new[]
            {
                (DeviceLogRowType.StartLogging, 1), (DeviceLogRowType.StartLogging, 2),
                (DeviceLogRowType.EndLogging, 1), (DeviceLogRowType.EndLogging, 2)
            }, rows);
        }

        [Fact]
        public void ExportWritesOneLineOfTheRowInBothFormats()
        {
            var row = new DeviceLogRow()
            {
                Id = 5,
                DeviceID = 2,
                TimeStamp = new DateTime(2026, 12, 18, 10, 30, 0),
                LogType = DeviceLogRowType.DeviceLogging,
                CommunitactionStatus = CommunicationStatus.Full,
                PingSuccess = true,
                PortHttpOpen = true,
                StatusFile = true,
                StatusFileFormat = StatusFileFormat.JSON,
                StatusFileContent = "{\"Mode\":\"A;B\"}"
            };

            // Fields are joined by semicolons, the time stamp has milliseconds and booleans read
            // True or False; the status content holds semicolons and quotes, so it is wrapped in
            // quotes with each inner quote doubled.
            Assert.Equal("5;2;2026-12-18 10:30:00.000;DeviceLogging;Full;True;True;False;False;True;JSON;\"{\"\"Mode\"\":\"\"A;B\"\"}\"", row.Export("csv"));

            var json = JObject.Parse(row.Export("json"));
            Assert.Equal(2, (int)json["DeviceID"]);
            Assert.Equal("Full", (string)json["CommunitactionStatus"]);
            Assert.Equal(row.StatusFileContent, (string)json["StatusFileContent"]);
        }

        [Fact]
        public void InitializeRefusesAMissingAndAnEndedLicence()
        {
            // Each of the three licence faults throws a plain Exception, told apart only by a
            // fragment of its message: no file, a ValidTo of yesterday, and text that is not JSON.
            var missing = Assert.Throws<Exception>(() => AppSettings.Initialize());
            Assert.Contains("nebyl nalezen", missing.Message);

            File.WriteAllText(AppSettings.LicenseFileName, "{ \"Customer\": \"Firma\", \"ValidTo\": \"" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + "\", \"DeviceCount\": 5 }");
            var ended = Assert.Throws<Exception>(() => AppSettings.Initialize());
            Assert.Contains("skončila", ended.Message);

            File.WriteAllText(AppSettings.LicenseFileName, "Firma, 2099");
            var unreadable = Assert.Throws<Exception>(() => AppSettings.Initialize());
            Assert.Contains("nelze načíst", unreadable.Message);
        }

        [Fact]
        public void GetStatusFileReadsTheBodyAndAnswersFalseOnAClosedPort()
        {
            using var server = new DeviceServer();
            server.Files["status.json"] = "{\"A\":1}";

            Assert.True(NetOperation.GetStatusFile("http", "127.0.0.1", server.Port, "status.json", out string body));
            Assert.Equal("{\"A\":1}", body);
            Assert.False(NetOperation.GetStatusFile("http", "127.0.0.1", server.Port, "status.htm", out _));
            // A port with no listener gives false, as does a file the server does not serve.
            Assert.False(NetOperation.GetStatusFile("http", "127.0.0.1", DeviceServer.FreePort(), "status.json", out _));
        }

        [Fact]
        public void IPConfigListsTheLoopbackAddress()
        {
            Assert.Contains("127.0.0.1", Common.GetIPConfig());
        }
    }
}
