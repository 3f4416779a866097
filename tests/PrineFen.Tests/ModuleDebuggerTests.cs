/*
 * Checks DebugRegisterViewModel, the row the module debugger shows for one register. Bytes copied
 * into its register from a module response must appear as a value of the row's type, and typed
 * text must turn into the register's bytes. Rows exported through CsvExport must give one
 * semicolon-separated line each.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using PrineFen.Interfaces.Configurations;
using PrineFen.ViewModel;
using PrineFen.XmlModuleConfigurationsProvider;
using Xunit;

namespace PrineFen.Tests
{
    public class ModuleDebuggerTests
    {
        // Значение каждого предлагаемого типа, текст ввода другого значения и байты этого значения в регистрах
        private static (object read, byte[] readBytes, string typed, byte[] typedBytes) Sample(EBaseType type)
        {
            // Ulong and Long here are 4 bytes wide, like uint and int, and all byte arrays are
            // little-endian; a type the debugger offers without a case here ends the test with
            // NotSupportedException.
            switch (type)
            {
                case EBaseType.Ushort: return ((ushort)0xBEEF, new byte[] { 0xEF, 0xBE }, "4660", new byte[] { 0x34, 0x12 });
                case EBaseType.Short: return ((short)-2, new byte[] { 0xFE, 0xFF }, "-300", BitConverter.GetBytes((short)-300));
                case EBaseType.Ulong: return (0x12345678u, new byte[] { 0x78, 0x56, 0x34, 0x12 }, "70000", BitConverter.GetBytes(70000u));
                case EBaseType.Long: return (-70000, BitConverter.GetBytes(-70000), "-1", new byte[] { 0xFF, 0xFF, 0xFF, 0xFF });
                case EBaseType.Float: return (1.5f, BitConverter.GetBytes(1.5f), "-2.25", BitConverter.GetBytes(-2.25f));
                default: throw new NotSupportedException(type.ToString());
            }
        }

        [Fact]
        public void DebugRegisterShowsTheReadBytesAsItsTypeAndWritesTypedValuesBackForEachOfferedType()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // Invariant culture makes "-2.25" parse with a dot as the decimal separator.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                foreach (var type in ModuleDebuggerConstants.DataTypeSource.Select(x => x.Item2))
                {
                    var sample = Sample(type);
                    // адрес регистра 10 = байт 20, как его даёт отладчик (ModuleDebuggerViewModel.cs:109-110)
                    var row = new DebugRegisterViewModel(r => { }, 20, false, type, (a, h, t) => { });
                    Assert.Null(row.Value);

                    // ответ модуля с байта 18: коммуникатор копирует в регистр его часть (CommunicatorBase.cs:319)
                    var response = new byte[] { 0xAA, 0xBB }.Concat(sample.readBytes).Concat(new byte[] { 0xCC }).ToArray();
                    // The bytes 0xAA and 0xBB sit at 18 and 19, before the register, and 0xCC
                    // comes after it, so a correct copy takes only the sample bytes.
                    row.Register.CopyToContent(18, response, true);
                    Assert.Equal(sample.read, row.Value);

                    // ввод в строке: значение разбирается по типу и ложится в байты регистра для записи
                    row.Value = sample.typed;
                    Assert.Equal(sample.typedBytes, row.Register.Content);
                    // With the flag false the address text is decimal, so byte 20 gives "10"; the
                    // CSV test shows the flag true giving hex.
                    Assert.Equal("10", XmlConfigurationParser.GetAddressAsString(row.Register));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DebuggerCsvHasAHeaderAndOneLineWithEachRowsAddressNumberAndValue()
        {
            var rows = new[]
            {
                new DebugRegisterViewModel(r => { }, 0x20, true, EBaseType.Ushort, (a, h, t) => { }),
                new DebugRegisterViewModel(r => { }, 0x22, true, EBaseType.Short, (a, h, t) => { })
            };
            // Both rows get the same response starting at byte 0x20: the ushort row takes 7, 0 as
            // 7, and the short row at 0x22 takes 0xFF, 0xFF as -1.
            rows[0].Register.CopyToContent(0x20, new byte[] { 7, 0, 0xFF, 0xFF }, true);
            rows[1].Register.CopyToContent(0x20, new byte[] { 7, 0, 0xFF, 0xFF }, true);
            var path = Path.GetTempFileName();
            try
            {
                // как выгрузка отладчика (ModuleDebuggerViewModel.cs:190-201)
                var csvList = new CsvExport();
                for (int i = 0; i < rows.Length; i++)
                {
                    csvList.AddRow();
                    csvList["Address"] = XmlConfigurationParser.GetAddressAsString(rows[i].Register);
                    csvList["Number"] = i + 1;
                    csvList["Value"] = rows[i].Value;
                }
                csvList.ExportToFile(path);

                // The header lists the columns in the order they were first assigned, and the byte
                // addresses 0x20 and 0x22 appear as registers 0x10 and 0x11.
                Assert.Equal(new[] { "Address;Number;Value", "0x10;1;7", "0x11;2;-1" }, File.ReadAllLines(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
