/*
 * Primitive kinds that IDataType.BaseType reports, stored in one byte.
 */
namespace PrineFen.Interfaces.Configurations
{
    public enum EBaseType : byte
    {
        Float,
        Ulong,
        Long,
        Ushort,
        Short,
        Byte,
        Char,
        Byte64
    }
}
