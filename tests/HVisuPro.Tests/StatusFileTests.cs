/*
 * Tests how StatusFile reads JSON and HTML status files into typed variables and alarms, and how
 * VariableEquality compares a variable with a value. It also tests how EventDefinition.IsValid
 * decides over the log rows stored for device 1 inside its time window. StoreRows writes rows
 * relative to one shared now, while Count and Alarms build their JSON contents. CountAbove70 gives
 * the definition Count > 70 with a window of the given minutes and a hysteresis of 5.
 */
using HVisuPro.Logic;
using HVisuPro.Logic.Domain;
using Xunit;

namespace HVisuPro.Tests
{
    public class StatusFileTests : WorkingFolderTest
    {
        /// <summary>
        /// Each value's JSON kind decides its TypeCode: 12 gives Int32, 1.5 Double, "Auto" String,
        /// true Boolean and the ISO time DateTime; the Alarms array is read as alarms, not as a
        /// variable.
        /// </summary>
        private const string Json = "{\"Count\":12,\"Pressure\":1.5,\"Mode\":\"Auto\",\"Pump\":true,\"Service\":\"2026-11-30T08:15:00\"," +
            "\"Alarms\":[{\"Id\":4,\"Type\":\"W\",\"Name\":\"Filter\",\"Txt\":\"dirty\"}]}";

        [Fact]
        public void JsonStatusFileGivesTypedVariablesAndItsAlarms()
        {
            var statusFile = new StatusFile(StatusFileFormat.JSON, Json);

            Assert.Equal(new Dictionary<string, TypeCode>
            {
                ["Count"] = TypeCode.Int32, ["Pressure"] = TypeCode.Double, ["Mode"] = TypeCode.String,
                ["Pump"] = TypeCode.Boolean, ["Service"] = TypeCode.DateTime
            }, statusFile.Variables);
            var alarm = Assert.Single(statusFile.ValidAlarms());
            Assert.Equal((4, 'W', "Filter", "dirty"), (alarm.Id, alarm.Type, alarm.Name, alarm.Txt));
        }

        [Fact]
        public void HtmlStatusFileRenamesPointMarksBooleansAndReadsAlarmRows()
        {
            // The header row yields nothing, POINT becomes UnitActivePoint, "!!!" reads as true
            // and "---" as false, and the AL_7 row gives two alarms with id 7, of types W and A,
            // named "Motor | Hot".
            var statusFile = new StatusFile(StatusFileFormat.HTML,
                "<html><body><table><tr><th>Name</th></tr><tr><td>POINT</td><td>3</td></tr><tr><td>Pump</td><td>!!!</td></tr>" +
                "<tr><td>Fan</td><td>---</td></tr><tr><td>AL_7</td><td>1</td><td>A</td><td>Motor</td><td>Hot</td></tr></table></body></html>");

            Assert.Equal(new[] { "UnitActivePoint", "Pump", "Fan" }, statusFile.Variables.Keys);
            Assert.Equal(3, Convert.ToInt32(statusFile.GetValue("UnitActivePoint")));
            Assert.True(statusFile.VariableEquality("Pump", TypeCode.Boolean, "eq", true));
            Assert.True(statusFile.VariableEquality("Fan", TypeCode.Boolean, "eq", false));
            Assert.Equal(new[] { (7, 'W', "Motor | Hot"), (7, 'A', "Motor | Hot") },
                statusFile.ValidAlarms().Select(a => (a.Id, a.Type, a.Name)));
        }

        /// <summary>
        /// Strings take eq and ne, and lt on a string gives false even though "Auto" sorts before
        /// "Zzz"; a variable missing from the file gives false.
        /// </summary>
        [Theory]
        [InlineData("Mode", TypeCode.String, "eq", "Auto", true)]
        [InlineData("Mode", TypeCode.String, "ne", "Auto", false)]
        [InlineData("Mode", TypeCode.String, "lt", "Zzz", false)]
        [InlineData("Count", TypeCode.Int32, "gt", "11", true)]
        [InlineData("Count", TypeCode.Int32, "lt", "12", false)]
        [InlineData("Pressure", TypeCode.Double, "lt", "1.6", true)]
        [InlineData("Pressure", TypeCode.Double, "eq", "1.5", true)]
        [InlineData("Pump", TypeCode.Boolean, "ne", "True", false)]
        [InlineData("Service", TypeCode.DateTime, "gt", "2026-11-01", true)]
        [InlineData("Missing", TypeCode.Int32, "eq", "0", false)]
        public void VariableEqualityComparesByTypeAndOperator(string variable, TypeCode type, string equality, string value, bool expected)
        {
            var statusFile = new StatusFile(StatusFileFormat.JSON, Json);

            Assert.Equal(expected, statusFile.VariableEquality(variable, type, equality, value));
        }

        /// <summary>
        /// Rows of device 1, newest first, logged the given minutes ago; a null value is a check
        /// without a status file.
        /// </summary>
        private static void StoreRows(params (int MinutesAgo, string Content)[] rows)
        {
            DateTime now = DateTime.Now;
            Store("DeviceLogRow", rows.Select(r => new DeviceLogRow()
            {
                DeviceID = 1,
                TimeStamp = now.AddMinutes(-r.MinutesAgo),
                LogType = DeviceLogRowType.DeviceLogging,
                StatusFile = r.Content != null,
                StatusFileFormat = StatusFileFormat.JSON,
                StatusFileContent = r.Content
            }).ToArray());
        }

        private static string Count(int count)
        {
            return $"{{\"Count\":{count},\"Alarms\":[]}}";
        }

        private static string Alarms(params int[] ids)
        {
            return "{\"Count\":0,\"Alarms\":[" + string.Join(",", ids.Select(id => $"{{\"Id\":{id},\"Type\":\"A\",\"Name\":\"N{id}\",\"Txt\":\"\"}}")) + "]}";
        }

        private static EventDefinition CountAbove70(double time)
        {
            return new EventDefinition(1, "Count", TypeCode.Int32) { Equality = "gt", Value = "70", Time = time, Hysteresis = 5 };
        }

        [Theory]
        [InlineData(true, 80, 80, 80, 60)]    // every row back to the first one 5 minutes old matches
        [InlineData(false, 80, 60, 80, 80)]   // one row inside the window fails
        [InlineData(false, 80, null, 80, 80)] // a check without a status file inside the window
        public void IsValidNeedsEveryRowOfTheTimeWindow(bool expected, int? now, int? twoMinutes, int? sixMinutes, int? tenMinutes)
        {
            StoreRows((0, now == null ? null : Count(now.Value)), (2, twoMinutes == null ? null : Count(twoMinutes.Value)),
                (6, sixMinutes == null ? null : Count(sixMinutes.Value)), (10, tenMinutes == null ? null : Count(tenMinutes.Value)));

            // With a window of 5 minutes, the rows at 0, 2 and 6 minutes count and the 10-minute
            // row does not, so in the first case its 60 is ignored.
            Assert.Equal(expected, CountAbove70(5).IsValid(false));
        }

        [Fact]
        public void IsValidWaitsUntilTheConditionLastedItsTimeSinceStartup()
        {
            // With no rows stored, the condition is not valid even with no window.
            Assert.False(CountAbove70(0).IsValid(false));

            StoreRows((0, Count(80)), (2, Count(80)), (6, Count(80)));
            // Rows reach 6 minutes back, but startup was 4 minutes ago, so a 5-minute window is
            // not yet filled while a 1-minute one is.
            AppSettings.ApplicationStartupTime = DateTime.Now.AddMinutes(-4);
            Assert.False(CountAbove70(5).IsValid(false));
            Assert.True(CountAbove70(1).IsValid(false));
        }

        [Fact]
        public void IsValidTakesHysteresisOnlyWhenAsked()
        {
            // 68 is not above 70, but it passes once the hysteresis of 5 is applied.
            StoreRows((0, Count(68)));

            Assert.False(CountAbove70(0).IsValid(false));
            Assert.True(CountAbove70(0).IsValid(true));
        }

        [Fact]
        public void AlarmDefinitionKeepsTheAlarmsPresentInEveryRowOfTheWindow()
        {
            var newAlarm = new EventDefinition(1, "NewAlarm", TypeCode.Empty) { Time = 5 };
            // Only alarm 2 is in both rows of the window, so it alone is kept; ToString with its
            // id gives the id, the name and the empty Txt after a space.
            StoreRows((0, Alarms(1, 2)), (6, Alarms(2, 3)));

            Assert.True(newAlarm.IsValid(false));
            Assert.Equal("2: N2 ", newAlarm.ToString(Assert.Single(newAlarm.DeviceAlarms).Id));

            // A row one minute old holding only alarm 3 leaves alarm 2 out of part of the window,
            // so no alarm lasts through it.
            StoreRows((1, Alarms(3)));
            Assert.False(newAlarm.IsValid(false));
        }
    }
}
