/*
 * Holds one device status file as a Newtonsoft JObject, whether the device delivered JSON or an
 * HTML table, and answers questions about it. The constructor parses the content, first converting
 * HTML into an equivalent JObject with an "Alarms" array, and then FillVariables records the type
 * of each scalar property. VariableEquality compares a named variable against a reference value
 * using one of the operators in EqualityOperators. ValidAlarms deserializes the alarm array, and
 * GetValue returns a raw token. The static GetStatusFileRawData fetches the text that a caller
 * later passes, together with its format, to the constructor.
 */
using LiteDB;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace HVisuPro.Logic.Domain
{
    /// <summary>
    /// Stream from network, obtain from HTML and JSON API
    /// </summary>
    public class StatusFile
    {
        /// <summary>
        /// Null when the format is not handled or the HTML yields no variables; every reader below
        /// treats null as an empty status file.
        /// </summary>
        private JObject dataSource;
        // Dictionary of variables
        public Dictionary<string, TypeCode> Variables { get; private set; }

        /// <summary>
        /// Operator catalogue. ID is the value EventDefinition.Equality stores, Name is the display
        /// text used by EventDefinition.ToString, and ValidDataType lists the types each ID
        /// supports, matching the cases VariableEquality implements. lt and gt leave out String and
        /// Boolean.
        /// </summary>
        public static List<EqualityOperator> EqualityOperators = new List<EqualityOperator>()
        {
            new EqualityOperator()
            {
                ID="eq",
                Name="je rovno",
                ValidDataType=new List<TypeCode>()
                {
                    TypeCode.String,
                    TypeCode.Double,
                    TypeCode.Int32,
                    TypeCode.Boolean,
                    TypeCode.DateTime
                }
            },
            new EqualityOperator()
            {
                ID="ne",
                Name="není rovno",
                ValidDataType=new List<TypeCode>()
                {
                    TypeCode.String,
                    TypeCode.Double,
                    TypeCode.Int32,
                    TypeCode.Boolean,
                    TypeCode.DateTime
                }
            },
            new EqualityOperator()
            {
                ID="lt",
                Name="menší než",
                ValidDataType=new List<TypeCode>()
                {
                    TypeCode.Double,
                    TypeCode.Int32,
                    TypeCode.DateTime
                }
            },
            new EqualityOperator()
            {
                ID="gt",
                Name="větší než",
                ValidDataType=new List<TypeCode>()
                {
                    TypeCode.Double,
                    TypeCode.Int32,
                    TypeCode.DateTime
                }
            }
        };

        /// <summary>
        /// Content must be valid for its format, because invalid JSON makes JObject.Parse throw. A
        /// format value outside the two cases leaves dataSource null.
        /// </summary>
        public StatusFile(StatusFileFormat statusFileFormat, string content)
        {
            switch (statusFileFormat)
            {
                case StatusFileFormat.JSON:
                    dataSource = JObject.Parse(content);
                    break;
                case StatusFileFormat.HTML:
                    dataSource = ConvertHtmlToJObject(content);
                    break;
            }

            FillVariables();
        }

        /// <summary>
        /// HTML webcontent convert do JObject
        /// </summary>
        /// <param name="htmlContent"></param>
        /// <returns></returns>
        private JObject ConvertHtmlToJObject(string htmlContent)
        {
            JObject jsonResult = new JObject();
            List<DeviceAlarm> deviceAlarms = new List<DeviceAlarm>();

            // Removes every space, so names and values lose their inner spaces too, for example
            // "12 34" becomes "1234". Tags with attributes, such as a td with a class, then no
            // longer match the plain <td> separators.
            htmlContent = htmlContent.Replace(" ", "");
            // Keeps the text from the first "<table" up to just before the first "</table",
            // matched case-insensitively. Content lacking either tag makes Substring throw
            // ArgumentOutOfRangeException.
            htmlContent = htmlContent.Substring(htmlContent.ToLower().IndexOf("<table"));
            htmlContent = htmlContent.Substring(0, htmlContent.ToLower().IndexOf("</table"));

            // Rows are split only on all-lowercase or all-uppercase <tr>. A row counts only if it
            // starts with <td>, which skips rows of <th> header cells and the text before the
            // first row.
            string[] separators = { "<tr>", "<TR>" };
            //Select rows with td
            foreach (string row in htmlContent.Split(separators, StringSplitOptions.None).Where((row) => row.ToLower().StartsWith("<td>")))
            {
                // After splitting on <td>, index 0 is the empty text before the first cell, 1 is
                // the name and 2 is the value. Each cell's text runs up to its first closing tag
                // "</".
                string[] colValues = row.Split(new string[] { "<td>", "<TD>" }, StringSplitOptions.None);

                string variableName = colValues[1].Substring(0, colValues[1].IndexOf("</"));
                if (variableName == "POINT")
                {
                    variableName = "UnitActivePoint";
                }
                string value = colValues[2].Substring(0, colValues[2].IndexOf("</"));
                // Marker cells become booleans: text containing "!!!" becomes "true" and text
                // containing "---" becomes "false", which ConvertHtmlValue then parses as bool.
                if (value.Contains("!!!"))
                {
                    value = "true";
                }
                if (value.Contains("---"))
                {
                    value = "false";
                }
                // A value with exactly two hyphens loses the last one, so "1-2-3" becomes "1-23".
                if (value.Count((char x) => { return x.Equals('-'); }) == 2)
                {
                    value = value.Remove(value.LastIndexOf('-'), 1);
                }

                //Alarm
                if (variableName.StartsWith("AL_"))
                {
                    // The alarm ID is the text after the first underscore, so "AL_12" gives 12,
                    // and a non-numeric suffix makes Convert.ToInt32 throw. Alarm rows need cells
                    // 4 and 5, whose texts are joined with " | ".
                    int alarmID = Convert.ToInt32(variableName.Substring(variableName.IndexOf('_') + 1));
                    string txt = colValues[4].Substring(0, colValues[4].IndexOf("</")) + " | " + colValues[5].Substring(0, colValues[5].IndexOf("</"));
                    // Each alarm row adds two DeviceAlarm entries with the same ID, one marked 'W'
                    // and one marked 'A', so ValidAlarms returns both.
                    deviceAlarms.Add(new DeviceAlarm(alarmID, 'W', txt, ""));
                    deviceAlarms.Add(new DeviceAlarm(alarmID, 'A', txt, ""));
                }
                else
                {
                    // Non-alarm rows become typed JSON values. Because numbers parse as double
                    // first, HTML values never come out as Int32. A repeated variable name makes
                    // JObject.Add throw.
                    jsonResult.Add(variableName, JToken.FromObject(ConvertHtmlValue(value)));
                }
            }
            // "Alarms" is always added, even as an empty array, so a single property means the
            // table held no variables.
            jsonResult.Add("Alarms", JToken.FromObject(deviceAlarms.ToArray()));

            // With no variable rows, the whole result is dropped, including any alarm rows, and
            // the caller sees an empty status file.
            if (jsonResult.Count <= 1)
            {
                jsonResult = null;
            }

            return jsonResult;
        }

        /// <summary>
        /// HTML converts to "variant" type
        /// </summary>
        /// <param name="value">string value from HTML TAG</param>
        /// <returns>variant object</returns>
        private object ConvertHtmlValue(string value)
        {
            // Order matters: double is tried first, so "1" becomes 1.0 rather than a boolean or an
            // integer; bool and DateTime follow, and anything that fails all three stays a string.
            // These TryParse overloads use the current culture, so decimal separators and date
            // formats follow the machine's setting.
            double parsedDouble;
            if (double.TryParse(value, out parsedDouble)) { return parsedDouble; }
            bool parsedBoolean;
            if (bool.TryParse(value, out parsedBoolean)) { return parsedBoolean; }
            DateTime parsedDateTime;
            if (DateTime.TryParse(value, out parsedDateTime)) { return parsedDateTime; }
            return value;
        }

        /// <summary>
        /// Parse StatuFile variables in to Dictionary
        /// </summary>
        private void FillVariables()
        {
            // Rebuilt on each call. Nested objects, arrays such as Alarms, and null values are
            // skipped by the continue, so Variables lists only the scalar variables that
            // VariableEquality can compare.
            Variables = new Dictionary<string, TypeCode>();

            if (dataSource != null)
            {
                foreach (JProperty property in dataSource.Properties())
                {
                    TypeCode variableType = TypeCode.Object;
                    switch (property.Value.Type)
                    {
                        case (JTokenType.String):
                            variableType = TypeCode.String;
                            break;
                        case (JTokenType.Float):
                            variableType = TypeCode.Double;
                            break;
                        case (JTokenType.Integer):
                            variableType = TypeCode.Int32;
                            break;
                        case (JTokenType.Boolean):
                            variableType = TypeCode.Boolean;
                            break;
                        case (JTokenType.Date):
                            variableType = TypeCode.DateTime;
                            break;
                        default:
                            continue;
                    }
                    Variables.Add(property.Name, variableType);
                }
            }
        }

        /// <summary>
        /// Check equality between and StatusFile value.
        /// <para>
        /// Equality Operators
        /// eq = equal
        /// ne = not equal
        /// lt = less than
        /// gt = greater than
        /// </para>
        /// </summary>
        /// <param name="VariableName">StatusFile variable name</param>
        /// <param name="TypeCode">StatusFile variable type</param>
        /// <param name="EqualityOperator">Equality operator between StatusFile value and Value"</param>
        /// <param name="Value">Value for comparison, object with data type into otput "Equality" list. </param>
        /// <returns>True/False with equality between StatusFile value and "Value" parameter</returns>
        public bool VariableEquality(string VariableName, TypeCode TypeCode, string EqualityOperator, object Value)
        {
            bool result = false;
            // A name missing from Variables, including Alarms or a skipped null, returns false
            // without throwing.
            if (Variables.ContainsKey(VariableName))
            {
                // Dispatches on the caller's TypeCode, not on the type recorded in Variables.
                // Convert reads the JToken through IConvertible, so an Int32 variable can be
                // compared as Double, as EventDefinition does with hysteresis.
                switch (TypeCode)
                {
                    case (TypeCode.String):
                        // Strings support only eq and ne; any other operator leaves the result
                        // false, and Boolean below follows the same rule.
                        switch (EqualityOperator)
                        {
                            case ("eq"):
                                result = Convert.ToString(dataSource[VariableName]) == Convert.ToString(Value);
                                break;

                            case ("ne"):
                                result = Convert.ToString(dataSource[VariableName]) != Convert.ToString(Value);
                                break;
                        }
                        break;
                    case (TypeCode.Int32):
                        switch (EqualityOperator)
                        {
                            case ("eq"):
                                result = Convert.ToInt32(dataSource[VariableName]) == Convert.ToInt32(Value);
                                break;
                            case ("ne"):
                                result = Convert.ToInt32(dataSource[VariableName]) != Convert.ToInt32(Value);
                                break;
                            case ("lt"):
                                result = Convert.ToInt32(dataSource[VariableName]) < Convert.ToInt32(Value);
                                break;
                            case ("gt"):
                                result = Convert.ToInt32(dataSource[VariableName]) > Convert.ToInt32(Value);
                                break;
                        }
                        break;
                    case (TypeCode.Double):
                        switch (EqualityOperator)
                        {
                            case ("eq"):
                                // The reference value is converted with the invariant culture, so
                                // a string Value such as "12.5" parses with a dot, while the
                                // status file side uses the overload without a culture.
                                result = Convert.ToDouble(dataSource[VariableName]) == Convert.ToDouble(Value, CultureInfo.InvariantCulture);
                                break;
                            case ("ne"):
                                result = Convert.ToDouble(dataSource[VariableName]) != Convert.ToDouble(Value, CultureInfo.InvariantCulture);
                                break;
                            case ("lt"):
                                result = Convert.ToDouble(dataSource[VariableName]) < Convert.ToDouble(Value, CultureInfo.InvariantCulture);
                                break;
                            case ("gt"):
                                result = Convert.ToDouble(dataSource[VariableName]) > Convert.ToDouble(Value, CultureInfo.InvariantCulture);
                                break;
                        }
                        break;
                    case (TypeCode.Boolean):
                        switch (EqualityOperator)
                        {
                            case ("eq"):
                                result = Convert.ToBoolean(dataSource[VariableName]) == Convert.ToBoolean(Value);
                                break;
                            case ("ne"):
                                result = Convert.ToBoolean(dataSource[VariableName]) != Convert.ToBoolean(Value);
                                break;
                        }
                        break;
                    case (TypeCode.DateTime):
                        switch (EqualityOperator)
                        {
                            case ("eq"):
                                // A string Value is converted to DateTime with the current
                                // culture's date format.
                                result = Convert.ToDateTime(dataSource[VariableName]) == Convert.ToDateTime(Value);
                                break;
                            case ("ne"):
                                result = Convert.ToDateTime(dataSource[VariableName]) != Convert.ToDateTime(Value);
                                break;
                            case ("lt"):
                                result = Convert.ToDateTime(dataSource[VariableName]) < Convert.ToDateTime(Value);
                                break;
                            case ("gt"):
                                result = Convert.ToDateTime(dataSource[VariableName]) > Convert.ToDateTime(Value);
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// For HTML sources each alarm appears twice, once as 'W' and once as 'A'; for JSON the
        /// list holds whatever the device's Alarms array contains.
        /// </summary>
        public List<DeviceAlarm> ValidAlarms()
        {
            // Empty when dataSource is null or has no "Alarms" key.
            return dataSource?["Alarms"]?.ToObject<List<DeviceAlarm>>() ?? new List<DeviceAlarm>();
        }

        /// <summary>
        /// Obtain value of variable from status file
        /// </summary>
        /// <param name="variableName">Variable name</param>
        /// <returns>Variable value</returns>
        public object GetValue(string variableName)
        {
            // Returns the JToken itself, not a plain CLR value, or null when the name or dataSource
            // is missing.
            return dataSource?[variableName];
        }

        /// <summary>
        /// Try to obtain raw data of device statusfile in JSON or HTML format. Both options (JSON, HTML) are tesed.
        /// </summary>
        /// <param name="device">Concrete device instance</param>
        /// <param name="statusFileFormat">out, Format of StatusFile, null if no status file was read.</param>
        /// <param name="responseData">out, Content of StatusFile.</param>
        /// <returns>True if raw data of status file was readed succesffully</returns>
        public static bool GetStatusFileRawData(Device device, out StatusFileFormat? statusFileFormat, out string responseData)
        {
            // Tries each entry of AppSettings.ExistingStatusFiles in enumeration order, passing
            // the key to NetOperation.GetStatusFile, and stops at the first success, whose entry
            // value becomes the format.
            bool isSuccessful = false;
            statusFileFormat = null;
            responseData = null;

            // Until the status file is responding try "JSON", next "HTML" API.
            foreach (var existingStatusFile in AppSettings.ExistingStatusFiles)
            {
                if (NetOperation.GetStatusFile(device.Protocol, device.Address, device.PortHttp, existingStatusFile.Key, out responseData))
                {
                    // Newlines, tabs, carriage returns and &nbsp; are removed so that the HTML
                    // parser's row and cell splits and its closing-tag searches work on one
                    // continuous line.
                    responseData = responseData.Replace("\n", "").Replace("\t", "").Replace("\r", "").Replace("&nbsp;", "");
                    statusFileFormat = existingStatusFile.Value;
                    isSuccessful = true;
                    break;
                }
            }
            // When every attempt fails, statusFileFormat stays null and responseData holds
            // whatever the last failed call assigned; with no entries at all, both stay null.
            return isSuccessful;
        }
    }
}
