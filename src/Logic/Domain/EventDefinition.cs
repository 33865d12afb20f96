/*
 * Describes a condition on one device's logged status files and checks whether it holds. A
 * definition names a variable, an operator ID from StatusFile.EqualityOperators, a reference
 * value, an optional hysteresis and a time window in minutes. IsValid loads the device's
 * DeviceLogRow history from LiteDB and requires every row in that window to be a status file that
 * meets the condition. A definition whose VariableName is "NewAlarm" instead keeps the alarm IDs
 * present in every status file of the window in DeviceAlarms, which ToString(int) then reads.
 */
using HVisuPro.Logic;
using HVisuPro.Logic.Domain;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace HVisuPro.Logic.Domain
{
    public class EventDefinition
    {
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public string VariableName { get; set; }
        public TypeCode VariableDataType { get; set; }
        /// <summary>
        /// Holds one of the ID values of StatusFile.EqualityOperators, such as "eq" or "gt".
        /// </summary>
        public string Equality { get; set; }
        /// <summary>
        /// VariableEquality converts this with the Convert method that matches VariableDataType, so
        /// it must be convertible to that type.
        /// </summary>
        public object Value { get; set; }
        /// <summary>
        /// Subtracted from Value only when IsValid is called with TakeHysteresis set; null turns
        /// the adjustment off.
        /// </summary>
        public double? Hysteresis { get; set; }
        /// <summary>
        /// Window length in minutes over which IsValid requires the condition to hold in every
        /// logged row.
        /// </summary>
        public double Time { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// LiteDB stores only a reference to the SystemOperator collection here; the full operator
        /// record is loaded only when the query includes it.
        /// </summary>
        [BsonRef("SystemOperator")]
        public SystemOperator SystemOperator { get; set; }

        /// <summary>
        /// Not persisted; IsValid fills it only for alarm definitions and ToString(int) reads it,
        /// so it stays null until such a call.
        /// </summary>
        [BsonIgnore]
        public List<DeviceAlarm> DeviceAlarms { get; private set; }
        [BsonIgnore]
        public bool IsAlarmEventDefinition { get { return VariableName == "NewAlarm"; } }

        public EventDefinition()
        {
        }

        /// <summary>
        /// Sets a neutral starting condition for the given type: operator "eq", a zero time window
        /// and a default Value. Int32 and Double also get hysteresis 0, while String, Boolean and
        /// DateTime get none.
        /// </summary>
        public EventDefinition(int DeviceId, string VariableName, TypeCode VariableDataType)
        {
            this.DeviceId = DeviceId;
            this.VariableName = VariableName;
            this.VariableDataType = VariableDataType;
            this.Equality = "eq";

            switch (VariableDataType)
            {
                case (TypeCode.String):
                    this.Value = string.Empty;
                    this.Hysteresis = null;
                    break;
                case (TypeCode.Int32):
                    this.Value = 0;
                    this.Hysteresis = 0;
                    break;
                case (TypeCode.Double):
                    this.Value = 0.00;
                    this.Hysteresis = 0.00;
                    break;
                case (TypeCode.Boolean):
                    this.Value = true;
                    this.Hysteresis = null;
                    break;
                case (TypeCode.DateTime):
                    this.Value = DateTime.Now;
                    this.Hysteresis = null;
                    break;
                case (TypeCode.Decimal):
                case TypeCode.Empty:
                // Decimal, Empty and any other type leave both Value and Hysteresis null.
                default:
                    break;
            }

            this.Time = 0;
            this.Description = string.Empty;
            this.SystemOperator = null;
        }

        /// <summary>
        /// Is event definition True/False based on device deviceid last logged record satues file + time past
        /// </summary>
        /// <param name="TakeHysteresis">if true event definition validation use hysteresis for parameter "value" collation</param>
        /// <returns>True/False</returns>
        public bool IsValid(bool TakeHysteresis)
        {
            bool isValid = false;

            #region logData loading
            List<DeviceLogRow> logData; // Log data from database
            using (LiteDatabase db = new LiteDatabase(AppSettings.DbConnectionString))
            {
                // Sorted newest first, so index 0 is the latest log and higher indexes go back in
                // time; the window search and the loop below depend on this order.
                logData = db.GetCollection<DeviceLogRow>("DeviceLogRow").Find(dl => dl.DeviceID == this.DeviceId).OrderByDescending(dl => dl.TimeStamp).ToList();
            }
            if (logData == null || logData.Count == 0)
            {
                return false; //Status file was never logged
            }
            #endregion

            int i = 0;
            // Finds where the time window ends: the newest row that is at least Time minutes older
            // than the latest row and not older than application startup. Example: a latest row at
            // 10:30 with Time 5 gives a cutoff of 10:25, so the first row at or before 10:25
            // closes the window. With Time 0 the latest row itself qualifies, so only that row is
            // checked. If the window reaches back before startup, no row qualifies and the method
            // returns false.
            DeviceLogRow logDateEnd = logData.Where((ld) =>
            {
                return ld.TimeStamp <= logData.FirstOrDefault().TimeStamp.AddMinutes(-this.Time) && ld.TimeStamp >= AppSettings.ApplicationStartupTime;
            }).FirstOrDefault();

            if (logDateEnd != null)
            {
                //Obsahuje kompletni statusfile nebo jen chybovou hlasku v ramci daneho sweepu?
                int Time_Index = logData.IndexOf(logDateEnd);

                // Walks rows 0 through Time_Index from newest to oldest. Every row must be a
                // status file and meet the condition, and the first row that fails ends the loop
                // with false.
                for (int j = i; j <= Time_Index; j++)
                {
                    if (logData[j].StatusFile)
                    {
                        if (IsAlarmEventDefinition)
                        {                            
                            //First valid status file, (only errors from the list are looking for.
                            if (j == i)
                            {
                                StatusFile DeviceStatusFile = new StatusFile(logData[j].StatusFileFormat, logData[j].StatusFileContent);
                                DeviceAlarms = DeviceStatusFile.ValidAlarms();
                            }
                            else //Further status files, In the list I will only leave the same error as in the first status file
                            {
                                StatusFile DeviceStatusFile = new StatusFile(logData[j].StatusFileFormat, logData[j].StatusFileContent);
                                var CurrentDeviceAlarms = DeviceStatusFile.ValidAlarms();
                                // Intersects by alarm Id, so an alarm survives only if every
                                // status file checked so far lists it. Example: {3,7} from the
                                // newest row and {7,9} from the next row leave {7}.
                                DeviceAlarms = DeviceAlarms.Where((da) => 
                                {
                                    return CurrentDeviceAlarms.Select((cda) => 
                                    {
                                        return cda.Id;
                                    }).Contains(da.Id);
                                }).ToList();
                                
                            }
                            if (DeviceAlarms.Count > 0)
                            {
                                isValid = true;
                            }
                            else
                            {
                                isValid = false;
                            }
                        }
                        else
                        {
                            object CompareValue = this.Value;
                            TypeCode CompareType = this.VariableDataType;
                            if (TakeHysteresis)
                            {
                                // With hysteresis, the reference value is lowered and compared as
                                // Double. Example: Value 50 with Hysteresis 2 compares the
                                // variable against 48 using the stored operator. Value must
                                // convert to double here.
                                if (Hysteresis != null)
                                {
                                    Double ValueAndHysteresisDiff = Convert.ToDouble(CompareValue, CultureInfo.InvariantCulture);
                                    CompareValue = ValueAndHysteresisDiff - Hysteresis;
                                    CompareType = TypeCode.Double;
                                }
                            }
                            StatusFile st = new StatusFile(logData[j].StatusFileFormat, logData[j].StatusFileContent);
                            // The type passed here, not the variable's type in the status file,
                            // selects the comparison; a variable missing from the status file
                            // yields false.
                            isValid = st.VariableEquality(VariableName, CompareType, Equality, CompareValue);
                        }
                    }
                    else //logData falture
                    {
                        isValid = false;
                    }
                    // End valid, during time section has been disvalid status file
                    if (isValid == false)
                    {
                        break;
                    }
                }
            }

            return isValid;
        }

        public override string ToString()
        {
            // Builds a readable condition from the variable name, the display Name of the operator
            // whose ID equals Equality, and Value; Equality must be one of those IDs. Alarm
            // definitions show only the variable name.
            if (!IsAlarmEventDefinition)
                return $"{this.VariableName} {StatusFile.EqualityOperators.Where((eo) => eo.ID == this.Equality).FirstOrDefault().Name} {this.Value?.ToString()}";
            else
                return $"{this.VariableName}";
        }

        /// <summary>
        /// Formats one alarm from DeviceAlarms as "Id: Name Txt". It needs an earlier IsValid call
        /// on an alarm definition and an AlarmID that is still in that list.
        /// </summary>
        public string ToString(int AlarmID)
        {
            DeviceAlarm da = DeviceAlarms.Where((a) => a.Id == AlarmID).FirstOrDefault();
            return $"{da.Id.ToString()}: {da.Name} {da.Txt}";
        }
    }
}
