using System;
using System.Collections.Generic;

namespace HVisuPro.Logic.Domain
{
    /// <summary>
    /// Operátor porovnání hodnoty proměnné status filu
    /// </summary>
    public class EqualityOperator
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public List<TypeCode> ValidDataType { get; set; }
    }
}
