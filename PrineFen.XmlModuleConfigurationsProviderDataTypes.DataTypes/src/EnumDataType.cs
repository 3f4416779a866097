/*
 * Maps register values to named items and, when BitOffset and BitLength are both set, treats the
 * value as a field inside a wider register. Reads take the whole register and cut the field out;
 * writes read the current register from the buffer, merge the field in and write it back. Items is
 * the version-filtered view of allItems used for text conversion.
 */
using System.Collections.Generic;
using System.Linq;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.XmlModuleConfigurationsProviderDataTypes.DataTypes
{
    /// <summary>
    /// Перечисление (или битовое поле, если заданы BitOffset и BitLength)
    /// </summary>
    public class EnumDataType : DataType
    {
        private List<EnumItem> allItems = new List<EnumItem>();

        public EnumDataType(EBaseType baseType, string cellTypeName = null)
            : base(baseType, cellTypeName)
        {
            Items = new List<EnumItem>();
        }

        /// <summary>
        /// Элементы, доступные в текущей версии прошивки
        /// </summary>
        public List<EnumItem> Items { get; private set; }

        public int? BitOffset { get; set; }

        public int? BitLength { get; set; }

        public string Description { get; set; }

        private bool IsBitField => BitOffset.HasValue && BitLength.HasValue;

        /// <summary>
        /// Example: BitLength 3 gives 0b111 = 7; 64 needs its own case because shifting a ulong by
        /// 64 shifts by 0, which would yield 0.
        /// </summary>
        private ulong Mask => BitLength.Value >= 64 ? ulong.MaxValue : (1UL << BitLength.Value) - 1;

        public void Add(uint valueInRegister, string stringValue, string firmwareVisibility)
        {
            var item = new EnumItem(valueInRegister, stringValue, firmwareVisibility);
            allItems.Add(item);
            Items.Add(item);
        }

        /// <summary>
        /// Выделяет значение поля из значения всего регистра
        /// </summary>
        public object ExtractValue(object value)
        {
            if (value == null || !IsBitField)
                return value;
            // Example: Ushort register 0xB4, offset 4, length 3: 0xB4 >> 4 = 0xB, & 7 = 3,
            // returned as ushort 3.
            return FromBits((ToBits(value) >> BitOffset.Value) & Mask);
        }

        /// <summary>
        /// Вставляет значение поля в значение всего регистра
        /// </summary>
        internal object IntroduceValue(object fieldValue, object value)
        {
            if (!IsBitField)
                return fieldValue;
            var bits = value == null ? 0UL : ToBits(value);
            // With offset 4, length 3, register 0xB4 and field 5: (0xB4 & ~0x70) | 0x50 = 0xD4;
            // field bits beyond the mask are dropped.
            bits = (bits & ~(Mask << BitOffset.Value)) | ((ToBits(fieldValue) & Mask) << BitOffset.Value);
            return FromBits(bits);
        }

        public override object FetchValue(byte[] data, int startIndex)
        {
            return ExtractValue(base.FetchValue(data, startIndex));
        }

        public override void CommitValue(object value, byte[] data, int destinationIndex)
        {
            // Битовое поле делит регистр с другими: остальные биты сохраняются
            if (value != null && IsBitField)
                value = IntroduceValue(value, base.FetchValue(data, destinationIndex));
            base.CommitValue(value, data, destinationIndex);
        }

        public override string ConvertToString(object oValue, IFormatMeasure formatMeasure)
        {
            if (oValue == null)
                return string.Empty;
            var bits = ToBits(oValue);
            // Matches the full bit pattern among the current version's items only; unmatched
            // values show as a plain number.
            var item = Items.Find(x => x.ValueInRegister == bits);
            return item != null ? item.StringValue : base.ConvertToString(oValue, null);
        }

        public override object Parse(string strValue, IFormatMeasure formatMeasure)
        {
            // Exact, case-sensitive text match; otherwise the text is parsed as a number without
            // the format.
            var item = Items.Find(x => x.StringValue == strValue);
            return item != null ? FromBits(item.ValueInRegister) : base.Parse(strValue, null);
        }

        public override void FilterByVersion(IVersion version)
        {
            Items = allItems.Where(x => x.FirmWareAvailabilityChecker.Check(version.Version)).ToList();
        }

        public override bool IsEqualByVersion(IVersion version1, IVersion version2)
        {
            return allItems.Where(x => x.FirmWareAvailabilityChecker.Check(version1.Version))
                .SequenceEqual(allItems.Where(x => x.FirmWareAvailabilityChecker.Check(version2.Version)));
        }

        public override object Clone()
        {
            var clone = (EnumDataType)base.Clone();
            clone.allItems = new List<EnumItem>(allItems);
            clone.Items = new List<EnumItem>(Items);
            return clone;
        }
    }
}
