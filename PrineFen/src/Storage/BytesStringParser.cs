/*
 * Converts typed setting values to lowercase hex strings of their raw bytes and back, with the
 * EBaseType choosing the byte layout. Numbers go through BitConverter, so byte order follows the
 * machine; ULong and Long are four bytes, UInt and Int two, Float four, and String uses code page
 * 1251. GetValueFromString reverses GetStringFromValueByType, and an empty string stands for a
 * null value.
 */
using System;
using System.Text;
using System.Linq;
using PrineFen.Interfaces.Configurations;
using System.Globalization;

namespace PrineFen.Storage
{
    public static class BytesStringParser
    {
        public static string GetStringFromValueByType(EBaseType baseType, object value)
        {
            if (value == null)
            {
                // A null value becomes an empty string, which GetValueFromString turns back into
                // null, or "" for String.
                return String.Empty;
            }
            
            StringBuilder sb = new StringBuilder();
            byte[] bytes;
            switch (baseType)
            {
                case EBaseType.Float:
                    // Each Convert call throws OverflowException when the value does not fit, for
                    // example 70000 as UInt; an Int value of 1 gives bytes 01 00 and the string
                    // "0100" on a little-endian machine.
                    bytes = BitConverter.GetBytes(Convert.ToSingle(value));
                    break;
                case EBaseType.Ulong:
                    bytes = BitConverter.GetBytes(Convert.ToUInt32(value));
                    break;
                case EBaseType.Long:
                    bytes = BitConverter.GetBytes(Convert.ToInt32(value));
                    break;
                case EBaseType.Ushort:
                    bytes = BitConverter.GetBytes(Convert.ToUInt16(value));
                    break;
                case EBaseType.Short:
                    bytes = BitConverter.GetBytes(Convert.ToInt16(value));
                    break;
                case EBaseType.Byte:
                    // Byte accepts either a whole byte array or one value convertible to a byte.
                    byte[] byteArray = value as byte[];
                    if (byteArray != null)
                    {
                        bytes = byteArray;
                    }
                    else
                    {
                        bytes = new [] {Convert.ToByte(value)};
                    }
                    break;
                case EBaseType.Char:
                    bytes = Encoding.GetEncoding(1251).GetBytes(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("baseType", baseType, null);
            }

            foreach (var b in bytes)
            {
                // "x2" writes exactly two lowercase hex digits per byte, so the string is always
                // twice the byte count.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        public static object GetValueFromString(EBaseType baseType, string stringBytes)
        {
            // An empty string means no value, except for String, where it is the empty text.
            if (stringBytes.Length == 0)
            {
                if (baseType == EBaseType.Char)
                {
                    return "";
                }
                return null;
            }

            // Преобразование строки в строку буфера.
            byte[] bytes = new byte[stringBytes.Length / 2];
            // Reads two hex characters per byte in either case; a trailing odd character is
            // ignored.
            for (int i = 0; i < stringBytes.Length / 2; i++)
            {
                bytes[i] = byte.Parse(stringBytes.Substring(2*i, 2), NumberStyles.AllowHexSpecifier);
            }

            switch (baseType)
            {
                case EBaseType.Float:
                    // BitConverter reads from index 0, so extra trailing bytes are ignored and too
                    // few bytes throw.
                    return BitConverter.ToSingle(bytes, 0);
                case EBaseType.Ulong:
                    return BitConverter.ToUInt32(bytes, 0);
                case EBaseType.Long:
                    return BitConverter.ToInt32(bytes, 0);
                case EBaseType.Ushort:
                    return BitConverter.ToUInt16(bytes, 0);
                case EBaseType.Short:
                    return BitConverter.ToInt16(bytes, 0);
                case EBaseType.Byte:
                    // A single byte comes back as a byte and anything longer as an array, so a
                    // one-element array returns as a plain byte.
                    if (bytes.Length == 1)
                    {
                        return bytes[0];
                    }
                    else
                    {
                        return bytes;
                    }
                    
                case EBaseType.Char:
                    // Joins the decoded characters into one string, starting from a null seed.
                    return Encoding.GetEncoding(1251).GetChars(bytes).Aggregate((string)null, (current, ch) => current + ch);
                default:
                    throw new ArgumentOutOfRangeException("baseType", baseType, null);
            }
        }
    }
}
