/*
 * Operator record that EventDefinition references, stored in LiteDB under its Id key.
 */
using LiteDB;

namespace HVisuPro.Logic.Domain
{
    public class SystemOperator
    {
        [BsonId]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
