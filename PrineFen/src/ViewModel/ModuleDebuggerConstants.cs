/*
 * Holds the data types offered by the register debugger and parameter analysis, each a display
 * label paired with its base type.
 */
using System;
using System.Collections.Generic;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.ViewModel
{
    /// <summary>
    /// The types appear in list order. A FirstOrDefault lookup by base type returns null for any
    /// type that is not listed.
    /// </summary>
    public static class ModuleDebuggerConstants
    {
        /// <summary>
        /// Типы данных, в которых отладчик и анализ параметров показывают регистры
        /// </summary>
        public static IEnumerable<Tuple<string, EBaseType>> DataTypeSource { get; } = new List<Tuple<string, EBaseType>>
        {
            Tuple.Create("Ushort", EBaseType.Ushort),
            Tuple.Create("Short", EBaseType.Short),
            Tuple.Create("Ulong", EBaseType.Ulong),
            Tuple.Create("Long", EBaseType.Long),
            Tuple.Create("Float", EBaseType.Float)
        };
    }
}
