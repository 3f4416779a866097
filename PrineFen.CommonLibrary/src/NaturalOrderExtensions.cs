using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PrineFen.CommonLibrary
{
    /// <summary>
    /// Естественная сортировка (COM2 перед COM10)
    /// </summary>
    public static class NaturalOrderExtensions
    {
        /// <summary>
        /// Сортирует по строковому значению свойства с учетом чисел в нем
        /// </summary>
        public static IEnumerable<T> OrderByNatural<T>(this IEnumerable<T> source, string propertyName)
        {
            var property = typeof(T).GetProperty(propertyName);
            return source.OrderBy(x => Regex.Replace(property.GetValue(x)?.ToString() ?? "", @"\d+", m => m.Value.PadLeft(20, '0')), StringComparer.OrdinalIgnoreCase);
        }
    }
}
