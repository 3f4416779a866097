/*
 * Converts one register value of an EBaseType kind between its bytes in a register buffer, its CLR
 * value and display or input text. The static tables and the switches in FetchValue and
 * CommitValue pick the CLR type, byte size and BitConverter call from BaseType. Subclasses reuse
 * this for arrays, enumerations and bit-field unions by overriding the virtual members, while
 * TryParse, DefaultValue, ToBits and FromBits are built on Parse, FetchValue and CommitValue.
 */
using System;
using System.Globalization;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.XmlModuleConfigurationsProviderDataTypes.DataTypes
{
    /// <summary>
    /// Простой тип данных: значение базового типа в байтах регистров (BitConverter, младшее слово первым)
    /// </summary>
    public class DataType : IDataType
    {
        /// <summary>
        /// Both tables are indexed by the integer value of BaseType, so their order must match
        /// EBaseType; the fourth entry, for example, pairs ushort with 2 bytes.
        /// </summary>
        private static readonly Type[] BaseTypes = { typeof(float), typeof(uint), typeof(int), typeof(ushort), typeof(short), typeof(byte), typeof(char), typeof(ulong) };
        private static readonly int[] ByteLengths = { 4, 4, 4, 2, 2, 1, 1, 8 };

        public DataType(EBaseType baseType, string cellTypeName = null)
        {
            BaseType = baseType;
            CellTypeName = cellTypeName;
        }

        public EBaseType BaseType { get; }

        public string CellTypeName { get; }

        /// <summary>
        /// Вид типа для проверки при вставке из буфера: базовый тип и ячейка
        /// </summary>
        public override string ToString()
        {
            return $"{BaseType} {CellTypeName}";
        }

        public virtual void FilterByVersion(IVersion version)
        {
        }

        public virtual bool IsEqualByVersion(IVersion version1, IVersion version2)
        {
            return true;
        }

        public virtual int GetByteLength()
        {
            return ByteLengths[(int)BaseType];
        }

        public TypeCode GetBaseTypeCode()
        {
            return Type.GetTypeCode(GetBaseType());
        }

        public virtual Type GetBaseType()
        {
            return BaseTypes[(int)BaseType];
        }

        public object GetMinValue()
        {
            // Reads the static MinValue field by reflection from the element table, so for an
            // ArrayDataType it is the minimum of one element.
            return BaseTypes[(int)BaseType].GetField("MinValue").GetValue(null);
        }

        public object DefaultValue(int length, int startIndex)
        {
            // Reads from a zeroed buffer big enough for the read, giving the value whose bytes are
            // all zero, such as 0f for Float.
            return FetchValue(new byte[Math.Max(length, startIndex + GetByteLength())], startIndex);
        }

        public virtual object FetchValue(byte[] data, int startIndex)
        {
            switch (BaseType)
            {
                case EBaseType.Float: return BitConverter.ToSingle(data, startIndex);
                // Ulong is read as a 32-bit unsigned value and Long as a 32-bit signed one,
                // matching uint and int in BaseTypes; only the default branch reads 8 bytes.
                case EBaseType.Ulong: return BitConverter.ToUInt32(data, startIndex);
                case EBaseType.Long: return BitConverter.ToInt32(data, startIndex);
                case EBaseType.Ushort: return BitConverter.ToUInt16(data, startIndex);
                case EBaseType.Short: return BitConverter.ToInt16(data, startIndex);
                case EBaseType.Byte: return data[startIndex];
                case EBaseType.Char: return (char)data[startIndex];
                default: return BitConverter.ToUInt64(data, startIndex);
            }
        }

        public virtual void CommitValue(object value, byte[] data, int destinationIndex)
        {
            if (value == null)
                return;
            byte[] bytes;
            switch (BaseType)
            {
                case EBaseType.Float: bytes = BitConverter.GetBytes(Convert.ToSingle(value)); break;
                case EBaseType.Ulong: bytes = BitConverter.GetBytes(Convert.ToUInt32(value)); break;
                case EBaseType.Long: bytes = BitConverter.GetBytes(Convert.ToInt32(value)); break;
                case EBaseType.Ushort: bytes = BitConverter.GetBytes(Convert.ToUInt16(value)); break;
                case EBaseType.Short: bytes = BitConverter.GetBytes(Convert.ToInt16(value)); break;
                case EBaseType.Byte: bytes = new[] { Convert.ToByte(value) }; break;
                case EBaseType.Char: bytes = new[] { (byte)Convert.ToChar(value) }; break;
                default: bytes = BitConverter.GetBytes(Convert.ToUInt64(value)); break;
            }
            // Writes exactly the value's own size; other bytes of data stay unchanged.
            Array.Copy(bytes, 0, data, destinationIndex, bytes.Length);
        }

        public virtual string ConvertToString(object oValue, IFormatMeasure formatMeasure)
        {
            if (oValue == null)
                return string.Empty;
            if (formatMeasure != null)
                return formatMeasure.GetStringValue(formatMeasure.ScaleValue(Convert.ToDouble(oValue)));
            return Convert.ToString(oValue, CultureInfo.CurrentCulture);
        }

        public bool TryParse(string strValue, IFormatMeasure formatMeasure, out object value)
        {
            try
            {
                // Parse is virtual, so subclass rules apply; any exception, including out-of-range
                // input, yields false and null.
                value = Parse(strValue, formatMeasure);
                return true;
            }
            catch (Exception)
            {
                value = null;
                return false;
            }
        }

        public virtual object Parse(string strValue, IFormatMeasure formatMeasure)
        {
            // Десятичный разделитель принимается и точкой, и запятой
            var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // Example: with a comma culture separator "1.5" becomes "1,5"; a group separator in
            // the input is read as a decimal point.
            var text = strValue.Trim().Replace(",", separator).Replace(".", separator);
            if (formatMeasure == null)
                return Convert.ChangeType(text, GetBaseType(), CultureInfo.CurrentCulture);

            // Значение вводится в единицах формата: проверяется по диапазону и переводится в значение устройства
            var dValue = double.Parse(text, CultureInfo.CurrentCulture);
            if (formatMeasure.IsAdmissible(dValue) != EValueAdmission.Normal)
                throw new ArgumentOutOfRangeException(nameof(strValue));
            dValue = formatMeasure.UnScaleValue(dValue);
            // Non-Float kinds are rounded with Math.Round's default to-even rule, so 2.5 becomes 2
            // and 3.5 becomes 4; a result outside the type's range makes ChangeType throw.
            return Convert.ChangeType(BaseType == EBaseType.Float ? dValue : Math.Round(dValue), GetBaseType());
        }

        public virtual bool IsEqualsValues(object value1, object value2)
        {
            if (value1 == null || value2 == null)
                return value1 == value2;
            // Both sides are converted to the base type first, so boxed int 5 and ushort 5 compare
            // equal.
            return Convert.ChangeType(value1, GetBaseType()).Equals(Convert.ChangeType(value2, GetBaseType()));
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Биты значения базового типа (как они лежат в регистрах)
        /// </summary>
        protected ulong ToBits(object value)
        {
            var buffer = new byte[8];
            // A plain DataType avoids subclass overrides such as EnumDataType's field extraction;
            // the value fills the low bytes of a zeroed 8-byte buffer, so Ushort 0x1234 gives bits
            // 0x1234 on a little-endian machine.
            new DataType(BaseType).CommitValue(value, buffer, 0);
            return BitConverter.ToUInt64(buffer, 0);
        }

        /// <summary>
        /// Значение базового типа из битов регистров
        /// </summary>
        protected object FromBits(ulong bits)
        {
            return new DataType(BaseType).FetchValue(BitConverter.GetBytes(bits), 0);
        }
    }
}
