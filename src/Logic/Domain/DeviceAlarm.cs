namespace HVisuPro.Logic.Domain
{
    /// <summary>
    /// Hlášení zařízení ze status filu: varování (Type 'W') nebo alarm (Type 'A')
    /// </summary>
    public class DeviceAlarm
    {
        public int Id { get; set; }
        public char Type { get; set; }
        public string Name { get; set; }
        public string Txt { get; set; }

        /// <summary>
        /// The parameter names match the JSON status file's alarm fields, which fill them.
        /// </summary>
        public DeviceAlarm(int Id, char Type, string Name, string Txt)
        {
            this.Id = Id;
            this.Type = Type;
            this.Name = Name;
            this.Txt = Txt;
        }

        public override string ToString()
        {
            return $"{Id}: {Name} {Txt}";
        }
    }
}
