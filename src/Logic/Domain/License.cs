using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace HVisuPro.Logic.Domain
{
    /// <summary>
    /// Licence zákazníka, načtená z licenčního souboru výrobce
    /// </summary>
    public class License
    {
        public string Customer { get; set; }
        public DateTime ValidTo { get; set; }
        public int DeviceCount { get; set; }
        public List<HVisuProModul> AvailableModules { get; set; } = new List<HVisuProModul>();

        /// <summary>
        /// Days left until ValidTo: 0 on its last day, negative once it has ended.
        /// </summary>
        [JsonIgnore]
        public int DaysToEndValidity { get { return (ValidTo.Date - DateTime.Today).Days; } }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine($"Zákazník: {Customer}");
            text.AppendLine($"Platnost do: {ValidTo.ToShortDateString()} (zbývá {DaysToEndValidity} dní)");
            text.AppendLine($"Počet zařízení: {DeviceCount}");
            text.AppendLine($"Moduly: {string.Join(", ", AvailableModules)}");
            return text.ToString();
        }
    }
}
