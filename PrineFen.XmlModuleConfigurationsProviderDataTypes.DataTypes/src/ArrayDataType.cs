/*
 * Describes a fixed-length run of same-type register values and converts it between raw bytes,
 * text and CLR objects. With a Char base type the run is one string in code page 1251; otherwise
 * it is an array of the element type. Each element is read, written and formatted by the DataType
 * base code at offset startIndex + i * ItemLength.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.XmlModuleConfigurationsProviderDataTypes.DataTypes
{
    /// <summary>
    /// Массив значений базового типа; массив Char - строка (кодовая страница 1251, дополняется нулями)
    /// </summary>
    public class ArrayDataType : DataType
    {
        public ArrayDataType(EBaseType baseType, ushort length, string cellTypeName = null)
            : base(baseType, cellTypeName)
        {
            Length = length;
        }

        public ushort Length { get; }

        private bool IsString => BaseType == EBaseType.Char;

        /// <summary>
        /// Size of one element comes from the base class, because GetByteLength is overridden here
        /// to return the whole run.
        /// </summary>
        private int ItemLength => base.GetByteLength();

        private Type ItemType => base.GetBaseType();

        public override int GetByteLength()
        {
            return Length * ItemLength;
        }

        public override Type GetBaseType()
        {
            return IsString ? typeof(string) : ItemType.MakeArrayType();
        }

        public override object FetchValue(byte[] data, int startIndex)
        {
            if (IsString)
                return Encoding.GetEncoding(1251).GetString(data, startIndex, GetByteLength()).TrimEnd('\0');
            var array = Array.CreateInstance(ItemType, Length);
            for (var i = 0; i < Length; i++)
                array.SetValue(base.FetchValue(data, startIndex + i * ItemLength), i);
            return array;
        }

        public override void CommitValue(object value, byte[] data, int destinationIndex)
        {
            if (value == null)
                return;
            if (IsString)
            {
                var bytes = new byte[GetByteLength()];
                var text = Encoding.GetEncoding(1251).GetBytes((string)value);
                // Shorter text leaves the remaining bytes zero and longer text is cut to the field
                // size, so the whole field is overwritten.
                Array.Copy(text, bytes, Math.Min(text.Length, bytes.Length));
                Array.Copy(bytes, 0, data, destinationIndex, bytes.Length);
                return;
            }
            var i = 0;
            foreach (var item in (IEnumerable)value)
                base.CommitValue(item, data, destinationIndex + ItemLength * i++);
        }

        public override string ConvertToString(object oValue, IFormatMeasure formatMeasure)
        {
            if (oValue == null || IsString)
                return (string)oValue ?? string.Empty;
            // Elements are joined with single spaces, e.g. ushort {1, 2, 3} gives "1 2 3", which
            // Parse reads back.
            return string.Join(" ", ((IEnumerable)oValue).Cast<object>().Select(x => base.ConvertToString(x, formatMeasure)));
        }

        public override object Parse(string strValue, IFormatMeasure formatMeasure)
        {
            if (IsString)
                return strValue.Length <= Length ? strValue : throw new ArgumentOutOfRangeException(nameof(strValue));
            var items = strValue.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // After empty entries from repeated spaces are dropped, any count other than Length is
            // rejected; TryParse turns this into false.
            if (items.Length != Length)
                throw new ArgumentOutOfRangeException(nameof(strValue));
            var array = Array.CreateInstance(ItemType, Length);
            for (var i = 0; i < Length; i++)
                array.SetValue(new DataType(BaseType).Parse(items[i], formatMeasure), i);
            return array;
        }

        public override bool IsEqualsValues(object value1, object value2)
        {
            if (value1 == null || value2 == null || IsString)
                return Equals(value1, value2);
            // Boxed elements use their own Equals, so unlike DataType.IsEqualsValues no conversion
            // between element types happens.
            return ((IEnumerable)value1).Cast<object>().SequenceEqual(((IEnumerable)value2).Cast<object>());
        }
    }
}
