/*
 * Builds a table in memory and writes it as a semicolon-separated CSV file. Call AddRow, then set
 * cells through the indexer, which always targets the newest row. Columns are taken in the order
 * their names are first set. ExportToFile writes a header from the column names, then one line per
 * row in that column order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PrineFen
{
    /// <summary>
    /// Выгрузка таблицы в CSV-файл (столбцы в порядке первого появления, разделитель ';')
    /// </summary>
    public class CsvExport
    {
        /// <summary>
        /// Column names in first-seen order; the export uses this list for both the header and each
        /// row's cell order.
        /// </summary>
        private readonly List<string> fields = new List<string>();
        private readonly List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();

        /// <summary>
        /// Добавляет строку; значения её столбцов задаются индексатором
        /// </summary>
        public void AddRow()
        {
            rows.Add(new Dictionary<string, object>());
        }

        /// <summary>
        /// Значение столбца в последней добавленной строке
        /// </summary>
        public object this[string field]
        {
            set
            {
                if (!fields.Contains(field))
                    fields.Add(field);
                // AddRow must come first: with no rows, index -1 throws. Setting the same column
                // twice in a row keeps the last value.
                rows[rows.Count - 1][field] = value;
            }
        }

        public void ExportToFile(string path)
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Join(";", fields.Select(ToCsvValue)));
            foreach (var row in rows)
            {
                // Rows lacking a column get an empty cell, so every line has the same number of
                // separators as the header.
                sb.AppendLine(string.Join(";", fields.Select(f => ToCsvValue(row.TryGetValue(f, out var value) ? value : null))));
            }
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }

        private static string ToCsvValue(object value)
        {
            var text = value?.ToString() ?? string.Empty;
            // A value containing a separator, quote or line break is quoted with inner quotes
            // doubled: a"b;c becomes "a""b;c".
            if (text.IndexOfAny(new[] { ';', '"', '\r', '\n' }) >= 0)
                text = "\"" + text.Replace("\"", "\"\"") + "\"";
            return text;
        }
    }
}
