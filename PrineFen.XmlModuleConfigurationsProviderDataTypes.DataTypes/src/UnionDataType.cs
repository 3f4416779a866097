/*
 * Groups named EnumDataType bit fields that share one register value. The union reads and writes
 * the whole value through DataType; a field is read with this[name].ExtractValue and written with
 * IntroduceField. Version filtering, comparison and cloning are passed to every field.
 */
using System.Collections.Generic;
using System.Linq;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.XmlModuleConfigurationsProviderDataTypes.DataTypes
{
    /// <summary>
    /// Объединение именованных битовых полей в одном значении
    /// </summary>
    public class UnionDataType : DataType
    {
        /// <summary>
        /// keys keeps insertion order, which the dictionary does not guarantee.
        /// </summary>
        private List<string> keys = new List<string>();
        private Dictionary<string, EnumDataType> fields = new Dictionary<string, EnumDataType>();

        public UnionDataType(EBaseType baseType, string cellTypeName = null)
            : base(baseType, cellTypeName)
        {
        }

        public IEnumerable<string> Keys => keys;

        /// <summary>
        /// An unknown name throws KeyNotFoundException.
        /// </summary>
        public EnumDataType this[string fieldName] => fields[fieldName];

        public void Add(string fieldName, EnumDataType field)
        {
            keys.Add(fieldName);
            fields.Add(fieldName, field);
        }

        /// <summary>
        /// Записывает значение поля в значение всего объединения (null - пустое значение)
        /// </summary>
        public object IntroduceField(string fieldName, object fieldValue, object value)
        {
            // Bits are computed with the field's own BaseType, not the union's.
            return fields[fieldName].IntroduceValue(fieldValue, value);
        }

        public override void FilterByVersion(IVersion version)
        {
            foreach (var field in fields.Values)
                field.FilterByVersion(version);
        }

        public override bool IsEqualByVersion(IVersion version1, IVersion version2)
        {
            return fields.Values.All(x => x.IsEqualByVersion(version1, version2));
        }

        public override object Clone()
        {
            var clone = (UnionDataType)base.Clone();
            clone.keys = new List<string>(keys);
            // Fields are cloned too, so filtering the clone leaves the original's items intact.
            clone.fields = fields.ToDictionary(x => x.Key, x => (EnumDataType)x.Value.Clone());
            return clone;
        }
    }
}
