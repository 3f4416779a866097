/*
 * Tests the XML module-configuration provider against Data/SampleModule.xml. Parse rebuilds the
 * provider's loading sequence: it reads the include-aggregated text with schema validation, hands
 * each top-level element to XmlConfigurationParser, then runs the provider's non-public finishing
 * steps in a fixed order. It returns a ModuleConfiguration that the tests query. Helpers index
 * parameters by tag, and they write edited copies of the sample into fresh temporary folders so
 * that variants can be parsed. The tests cover folder listing, the parsed structure, data-type
 * conversions, firmware filtering and comparison, and PDF reports, whose font resolver is a
 * process-wide setting guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using PdfSharp.Fonts;
using PdfSharp.Pdf.IO;
using PrineFen.ConfigurationFirmwareVersionsComparer;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.XmlModuleConfigurationsProvider;
using PrineFen.XmlModuleConfigurationsProvider.Entities;
using PrineFen.XmlModuleConfigurationsProvider.ReportGenerator;
using PrineFen.XmlModuleConfigurationsProviderDataTypes.DataTypes;
using Xunit;

namespace PrineFen.Tests
{
    /// <summary>
    /// The XML provider and the data types on Data/SampleModule.xml.
    /// XmlConfigurationsProvider.GetModuleLayout cannot be JIT-compiled on Linux (its catch calls
    /// IVisualController.ShowMessageBox with WPF types), so Parse below runs its steps in its order:
    /// the same reader settings and schema, the XmlConfigurationParser methods it dispatches to, then its
    /// private finishing steps (XmlConfigurationsProvider.cs:194-206) by reflection.
    /// </summary>
    public class ProviderTests
    {
        /// <summary>
        /// Resolved against AppContext.BaseDirectory rather than the working directory, so the
        /// sample must be copied into the test output's Data folder.
        /// </summary>
        public static readonly string SamplePath = Path.Combine(AppContext.BaseDirectory, "Data", "SampleModule.xml");

        public static ModuleConfiguration Parse(string path)
        {
            var configuration = new ModuleConfiguration();
            // The root group already exists on a new ModuleConfiguration; the PropertyCategory
            // case below fills this object in place rather than creating a group.
            var root = (XmlParameterGroup)configuration.ParametersGroup;
            // the schema beside the provider DLL, as GetModuleLayout loads it
            var schemas = new XmlSchemaSet();
            // A provider built with a null folder is used here only for its XsdSchemaPath
            // property.
            schemas.Add(XmlConstants.XsdSchemaUrl, new XmlConfigurationsProvider(null).XsdSchemaPath);
            var settings = new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true, ValidationType = ValidationType.Schema, Schemas = schemas };
            // Throwing from the handler turns any reported validation problem into an XmlException
            // that aborts Parse, instead of letting the read continue.
            settings.ValidationEventHandler += (sender, e) => throw new XmlException(e.Message);
            // The reader sees the merged text that Aggregate returns for the path, never the file
            // on disk, so included files are validated as part of one document.
            using (var reader = XmlReader.Create(new StringReader(ConfigurationFileIncludeAggregator.Aggregate(path)), settings))
            {
                while (reader.Read())
                {
                    // Only start elements are dispatched; end tags and any other nodes fall
                    // through to the next Read.
                    if (!reader.IsStartElement())
                        continue;
                    switch (reader.Name)
                    {
                        case "ModuleLayout":
                            ((XmlModuleConfigurationInfo)configuration.ModuleInfo).Name = reader.GetAttribute("Model");
                            // int.Parse uses the current culture and throws if the attribute is
                            // missing, since GetAttribute then returns null.
                            configuration.TestConnectionPeriod = int.Parse(reader.GetAttribute("TestConnectionPeriod"));
                            // Written by reflection into a non-public instance field; if that
                            // field is renamed, GetField returns null and this line throws
                            // NullReferenceException.
                            typeof(ModuleConfiguration).GetField("InternalModuleNumberTagName", BindingFlags.NonPublic | BindingFlags.Instance)
                                .SetValue(configuration, reader.GetAttribute("ModuleNumberTagName"));
                            break;
                        case "DataTypes": XmlConfigurationParser.ParseDataTypes(reader, configuration); break;
                        case "ParameterFormats": XmlConfigurationParser.ParseParameterFormats(reader, configuration); break;
                        case "FirmWareVersions": XmlConfigurationParser.ParseFirmWareVersions(reader, configuration); break;
                        case "ReportLayout": XmlConfigurationParser.ParseReportLayout(reader, configuration); break;
                        case "SavingGroups": XmlConfigurationParser.ParseSavingGroups(reader, configuration); break;
                        case "PropertyCategory":
                            // The root's title, tag and firmware checker are set before its
                            // children are parsed into it.
                            root.Name = reader.GetAttribute("Title");
                            root.Tag = reader.GetAttribute("Tag");
                            root.FirmWareAvailabilityChecker = new AvailabilityChecker(reader.GetAttribute("FirmWareVisibility"));
                            XmlConfigurationParser.ParsePropertyCategory(reader, configuration, root);
                            break;
                    }
                }
            }
            // Each step mutates the tree in place, and they run in the provider's own order.
            Finish("SetParents", root);
            Finish("SplitColumnTableGuiNodeIfRequired", root);
            Finish("SetRefreshingForParameters", root);
            Finish("SetPathForAllObjectsParametersGroup", root, null);
            // CountCharacters is reachable directly, so it needs no reflection.
            XmlConfigurationsProvider.CountCharacters(root);
            // These two steps take the whole configuration rather than the root group. After
            // JoinSameRegisters, HEATER and FAN, both at byte 10 in the sample, hold one Register
            // object.
            Finish("SetFirmWareParameters", configuration);
            Finish("JoinSameRegisters", configuration);
            return configuration;
        }

        private static void Finish(string step, params object[] args)
        {
            // Only non-public static methods are found. A renamed or public method gives null and
            // a NullReferenceException, and exceptions thrown inside the step arrive wrapped in
            // TargetInvocationException. Finish("X", root, null) passes a two-element array whose
            // second element is null.
            typeof(XmlConfigurationsProvider).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        private static Dictionary<string, IParameter> ParametersByTag(IModuleLayout layout)
        {
            // ToDictionary throws on two parameters with the same tag or on a null tag, so this
            // helper suits only layouts whose parameters all have distinct tags.
            return layout.ParametersGroup.GetAllParametersFromParameterGroup().ToDictionary(x => x.Tag);
        }

        private static ModuleConfiguration ParseSampleWith(string text, string replacement)
        {
            var path = Path.Combine(NewFolder(), "SampleModule.xml");
            // Replace changes every occurrence; if the text is absent, the copy is parsed
            // unchanged without any error.
            File.WriteAllText(path, File.ReadAllText(SamplePath).Replace(text, replacement));
            return Parse(path);
        }

        private static string NewFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call gets its own
            // folder. The folders are not deleted afterwards.
            var dir = Path.Combine(Path.GetTempPath(), "prinefen-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void ProviderListsTheConfigsFolderDropsOldVersionsAndRereadsANewFolder()
        {
            var first = NewFolder();
            var second = NewFolder();
            File.Copy(SamplePath, Path.Combine(first, "SampleModule.xml"));
            // Old.xml keeps the module name but has a lower version and an empty equipment name,
            // so it is an older edition of the same module.
            File.WriteAllText(Path.Combine(first, "Old.xml"), File.ReadAllText(SamplePath).Replace("1.0.0.0", "0.0.0.1").Replace("Samples", ""));
            // Other.xml goes into the second folder only, under a different module name.
            File.WriteAllText(Path.Combine(second, "Other.xml"), File.ReadAllText(SamplePath).Replace("SampleModule", "OtherModule"));
            var provider = new XmlConfigurationsProvider(first);

            var info = Assert.Single(provider.GetModuleLayoutInfos());
            Assert.Equal(("SampleModule", "Sample module", "1.0.0.0", "Samples"), (info.Name, info.Description, info.Version, info.EquipmentName));
            // without an equipment name a configuration is grouped under the resource's "no category"
            Assert.Equal(new[] { XmlModuleConfigurationsProvider.Properties.Resources.NoCategory, "Samples" }, provider.GetModuleLayoutInfosWithOld().Select(x => x.EquipmentName).OrderBy(x => x, StringComparer.Ordinal));

            // the folder chosen in the settings widget is listed, not the cached first one
            provider.FullDir = second;
            // After FullDir changes, only Other.xml from the second folder is listed.
            Assert.Equal("OtherModule", Assert.Single(provider.GetModuleLayoutInfos()).Name);
        }

        [Fact]
        public void SampleParsesIntoGroupsParametersRegistersCommandsAndReportAndSavingGroups()
        {
            var layout = Parse(SamplePath);
            var p = ParametersByTag(layout);

            // TagsPath joins the tags from the root with dots.
            Assert.Equal(new[] { "ROOT.SET", "ROOT.STATE" }, layout.ParametersGroup.ChildGroups.Select(g => g.TagsPath));
            Assert.Equal("ROOT.SET.SETPOINT", p["SETPOINT"].TagsPath);
            // byte address = register * 2 + offset; size = the type's byte length
            Assert.Equal(new[] { (0, 2), (2, 2), (4, 4), (8, 2), (10, 2), (10, 2), (12, 2), (0x20, 2) },
                new[] { "SETPOINT", "LIMIT", "PRESSURE", "MODE", "HEATER", "FAN", "DELAY", "STATUS" }.Select(t => (p[t].Register.Address, p[t].Register.Size)));
            // Both flags sit at byte address 10, and they end up with the very same Register
            // instance, not two equal ones.
            Assert.Same(p["HEATER"].Register, p["FAN"].Register);
            Assert.IsType<UnionDataType>(p["STATUS"].DataType);
            Assert.Equal(EBaseType.Float, p["PRESSURE"].DataType.BaseType);
            Assert.Equal("C", p["LIMIT"].Format.UnitMeasure);
            Assert.True(p["STATUS"].IsRefreshing);
            // Value attributes are parsed through the types and formats
            Assert.Equal(new object[] { (ushort)100, (short)-125, 1.25f, (ushort)1, (ushort)1, (ushort)0 },
                new[] { "SETPOINT", "LIMIT", "PRESSURE", "MODE", "HEATER", "FAN" }.Select(t => p[t].CurrentValue));
            // With HEATER = 1 and FAN = 0, the shared register's low (first) byte is 0x08, the
            // heater's bit.
            Assert.Equal(new byte[] { 0x08, 0x00 }, p["HEATER"].Register.Content);

            var command = Assert.Single(layout.ModuleCommands);
            // The command's byte address 0x40 follows the same register * 2 + offset rule as the
            // parameters.
            Assert.Equal(("ROOT.SET.RESET", 0x40, ERegisterAccessMode.WriteOnly), (command.TagsPath, command.Register.Address, command.Register.AccessMode));
            Assert.Equal(new byte[] { 0xA5, 0x00 }, command.Register.Content);
            Assert.Equal(new[] { "1.00", "2.0" }, layout.FirmwareVersions.Select(v => v.Title));
            Assert.Equal("ROOT.SET", Assert.Single(layout.ReportGroups).TagsPath);
            var saving = Assert.Single(layout.SavingGroups);
            Assert.Equal(("Settings", "ROOT.SET"), (saving.Name, saving.TagPaths.Single()));
            // The report group and the group reached by splitting the saving group's tag path on
            // dots are the same object.
            Assert.Same(layout.ReportGroups.Single(), layout.ParametersGroup.FindParameterGroupByTagPath(saving.TagPaths.Single().Split('.')));
        }

        [Fact]
        public void SplitTableArrayAndUntaggedItemParseAndKeepPrivateWriteAccess()
        {
            // The array and the table category are inserted just before the SET group's Commands
            // element, which the replacement text puts back at its end.
            var layout = ParseSampleWith("      <Commands>", @"      <PropertyArray Length=""2"" StartIndex=""0"" Step=""1"">
        <Item Visible=""true"" Refresh=""false"" ImmediateWrite=""false"" PrivateWriteAccess=""true"">
          <Name>Array {0}</Name>
          <Tag>A{0}</Tag>
          <Register Address=""7"" Offset=""0"" AccessMode=""ReadWrite"" Type=""u16""/>
        </Item>
      </PropertyArray>
      <PropertyCategory Title=""Table"" Tag=""TBL"" GuiNode=""Table"" TableView=""NodesAsColumns"" SplitColumnsNumber=""2"" SplitColumnsView=""Auto"" SkipGlobalCommands=""false"" DisplayMode=""All"" PCVisible=""true"" PrivateWriteAccess=""true"" PrivateVisibleOnly=""false"" Refresh=""false"">
        <PropertyTable TableView=""NodesAsColumns"" SplitColumnsView=""Auto"" Refresh=""false"">
          <Column ColumnName=""C1"" Tag=""C1"" Address=""0x40""/>
          <Column ColumnName=""C2"" Tag=""C2"" Address=""0x42""/>
          <Column ColumnName=""C3"" Tag=""C3"" Address=""0x44""/>
          <StructItem TableView=""Auto"">
            <Item Visible=""true"" Refresh=""false"" ImmediateWrite=""false"" PrivateWriteAccess=""false"">
              <Name>Value</Name>
              <Register Address=""0"" Offset=""0"" AccessMode=""ReadWrite"" Type=""u16""/>
            </Item>
          </StructItem>
        </PropertyTable>
      </PropertyCategory>
      <Commands>");
            // SET is the first child of the root, and the inserted items sit inside it.
            var set = layout.ParametersGroup.ChildGroups.First();

            // Three columns with SplitColumnsNumber 2 become two groups, TBL_1_2 holding C1 and
            // C2, and TBL_3 holding C3.
            Assert.Equal(new[] { "ROOT.SET.TBL_1_2", "ROOT.SET.TBL_3" }, set.ChildGroups.Select(g => g.TagsPath));
            // the table's column copies and the array's items keep their private write access
            Assert.Equal(new[] { true, true, true }, set.ChildGroups.SelectMany(g => g.ChildGroups).Select(c => c.Parameters.Single().IsPrivateWriteAccess));
            // Length 2 with StartIndex 0 and Step 1 yields two items, "Array 0" and "Array 1".
            Assert.Equal(new[] { true, true }, set.Parameters.Where(x => x.Name.StartsWith("Array")).Select(x => x.IsPrivateWriteAccess));
        }

        [Fact]
        public void VersionWithoutTheRootGroupFiltersToNoGroupsOrCommands()
        {
            // Adding FirmWareVisibility="gte200" to the root hides the entire tree from versions
            // the checker rejects.
            var layout = ParseSampleWith(@"Tag=""ROOT""", @"Tag=""ROOT"" FirmWareVisibility=""gte200""");

            var old = layout.FilterByFirmwareVersion(layout.FirmwareVersions.First());
            // The first version (title "1.00") loses the root, so the filtered copy has no group,
            // no commands and no report groups.
            Assert.Null(old.ParametersGroup);
            Assert.Empty(old.ModuleCommands);
            Assert.Empty(old.ReportGroups);
            var comparer = new FirmwareVersionsComparer();
            comparer.SetConfiguration(layout);
            // Against the last version, all eight parameters of the sample (SETPOINT through
            // STATUS) count as new.
            Assert.Equal(8, comparer.Compare(layout.FirmwareVersions.First(), layout.FirmwareVersions.Last()).NewParameters.Count);
        }

        [Fact]
        public void FormatNumbersParseUnderRussianNumberSettings()
        {
            var culture = CultureInfo.CurrentCulture;
            // ru-RU uses a comma as the decimal separator, so a Coeff_B written "0.1" would
            // misparse under culture-dependent parsing.
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                Assert.Equal(0.1, ParametersByTag(Parse(SamplePath))["LIMIT"].Format.Coeff_B);
            }
            finally
            {
                // Restored in finally so a failure cannot leave later tests on this thread with
                // the Russian culture.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SampleTypesReadRegisterBytesAndWriteThemBack()
        {
            var layout = (ModuleConfiguration)Parse(SamplePath);
            var types = layout.DataTypes;
            var p = ParametersByTag(layout);

            var data = new byte[] { 0x34, 0x12, 0x83, 0xFF };
            // Little-endian: bytes 0x34, 0x12 read as 0x1234, and 0x83, 0xFF read as 0xFF83, which
            // is -125 as a short.
            Assert.Equal((ushort)0x1234, types["u16"].FetchValue(data, 0));
            Assert.Equal((short)-125, types["s16"].FetchValue(data, 2));
            // -2 is 0xFFFE, stored low byte first as 0xFE, 0xFF; the first two bytes are
            // untouched.
            types["s16"].CommitValue((short)-2, data, 2);
            Assert.Equal(new byte[] { 0x34, 0x12, 0xFE, 0xFF }, data);

            // scaled format: register -125 shows as -12.5; input is checked against Min/Max
            Assert.Equal((-12.5).ToString("0.0"), types["s16"].ConvertToString((short)-125, p["LIMIT"].Format));
            Assert.Equal((short)40, types["s16"].Parse("4", p["LIMIT"].Format));
            Assert.Equal(1.25.ToString("0.00"), p["PRESSURE"].ToString());
            // A fresh clone's module value equals its current value, so the unsaved-change flag is
            // false.
            var saved = (XmlParameter)((XmlParameter)p["PRESSURE"]).Clone(); // as a saved-settings snapshot
            Assert.Equal((1.25.ToString("0.00"), false), (saved.ToString(), saved.ModuleValueIsNotEqualCurrentValue));
            Assert.False(types["float"].TryParse("11", p["PRESSURE"].Format, out _));
            var floatBytes = new byte[4];
            types["float"].CommitValue(2.5f, floatBytes, 0);
            Assert.Equal(2.5f, types["float"].FetchValue(floatBytes, 0));

            // enum: item text both ways, a plain number is taken too
            Assert.Equal("Manual", types["mode"].ConvertToString((ushort)1, null));
            Assert.Equal((ushort)2, types["mode"].Parse("Auto", null));
            // "7" matches no item text but is accepted as a raw number.
            Assert.Equal((ushort)7, types["mode"].Parse("7", null));

            // one-bit flags share a register: each write keeps the other bits
            var register = new byte[] { 0x11, 0x80 };
            Assert.Equal((ushort)0, types["heater"].FetchValue(register, 0));
            types["heater"].CommitValue((ushort)1, register, 0);
            types["fan"].CommitValue(types["fan"].Parse("No", null), register, 0);
            Assert.Equal(new byte[] { 0x09, 0x80 }, register);
            Assert.Equal("Yes", types["heater"].ConvertToString(types["heater"].FetchValue(register, 0), null));

            // union: a field is put into the whole value (none yet = 0) and read out of it
            var status = (UnionDataType)types["status"];
            Assert.Equal(new[] { "Alarm", "Range" }, status.Keys);
            // A null whole counts as 0. Alarm = 1 gives 0x01, then Range = 2 lands as 0x20, so the
            // result is 0x21.
            var whole = status.IntroduceField("Range", (ushort)2, status.IntroduceField("Alarm", (ushort)1, null));
            Assert.Equal((ushort)0x21, whole);
            Assert.Equal((ushort)2, status["Range"].ExtractValue(whole));
            // Replacing Range with 1 in 0x21 clears its old bits and keeps Alarm, giving 0x11.
            Assert.Equal((ushort)0x11, status.IntroduceField("Range", (ushort)1, whole));
        }

        [Fact]
        public void ArrayTypesReadAndWriteTextAndValues()
        {
            // Legacy code-page encodings are not available on .NET Core until this provider is
            // registered; registration applies to the whole process.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); // as the program does at start
            // A six-byte character array. Writing at offset 2 puts one byte per character and
            // zeros the rest, so bytes 0 and 1 and everything after the three characters stay 0.
            var text = new ArrayDataType(EBaseType.Char, 6, null);
            var data = new byte[8];

            text.CommitValue(text.Parse("Ток", null), data, 2);
            Assert.Equal(new byte[] { 0, 0, 0xD2, 0xEE, 0xEA, 0, 0, 0 }, data);
            Assert.Equal("Ток", text.FetchValue(data, 2));
            // "Too long" has eight characters, more than the six-byte length.
            Assert.False(text.TryParse("Too long", null, out _));

            var words = new ArrayDataType(EBaseType.Ushort, 2, null);
            Assert.Equal(4, words.GetByteLength());
            // Values are separated by spaces: 1 and 258 (0x0102) are written little-endian as 01
            // 00 02 01.
            words.CommitValue(words.Parse("1 258", null), data, 0);
            Assert.Equal("1 258", words.ConvertToString(words.FetchValue(data, 0), null));
            Assert.Equal(new byte[] { 1, 0, 2, 1 }, data.Take(4));
        }

        [Fact]
        public void LayoutFilteredByFirmwareVersionAndTwoVersionsCompared()
        {
            var layout = Parse(SamplePath);
            var v100 = layout.FirmwareVersions.First();
            var v200 = layout.FirmwareVersions.Last();

            var old = layout.FilterByFirmwareVersion(v100);
            // Filtering to 1.00 drops DELAY and trims MODE's items to two, while the unfiltered
            // layout keeps three. TestConnectionPeriod is carried into the filtered copy.
            Assert.DoesNotContain("DELAY", ParametersByTag(old).Keys);
            Assert.Equal(new[] { "Off", "Manual" }, ((EnumDataType)ParametersByTag(old)["MODE"].DataType).Items.Select(x => x.StringValue));
            Assert.Equal(1500, old.TestConnectionPeriod);
            Assert.Contains("DELAY", ParametersByTag(layout.FilterByFirmwareVersion(v200)).Keys);
            Assert.Equal(3, ((EnumDataType)ParametersByTag(layout)["MODE"].DataType).Items.Count);

            var comparer = new FirmwareVersionsComparer();
            comparer.SetConfiguration(layout);
            var result = comparer.Compare(v100, v200);
            Assert.Equal("DELAY", Assert.Single(result.NewParameters).Tag);
            // MODE counts as changed because its item list differs between the versions. Nothing
            // is removed, so OldParameters is empty.
            Assert.Equal("MODE", Assert.Single(result.ChangedParameters).Tag);
            Assert.Empty(result.OldParameters);
        }

        /// <summary>
        /// Every family resolves to DejaVuSans or its bold face, and italic is ignored. GetFont
        /// reads from a fixed Linux path, so these fonts must be installed there.
        /// </summary>
        private class DejaVuFontResolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return new FontResolverInfo(isBold ? "DejaVuSans-Bold" : "DejaVuSans");
            }

            public byte[] GetFont(string faceName)
            {
                return File.ReadAllBytes(Path.Combine("/usr/share/fonts/truetype/dejavu", faceName + ".ttf"));
            }
        }

        /// <summary>
        /// Guards the check-and-set of the process-wide GlobalFontSettings.FontResolver so that
        /// concurrent tests do not race on it.
        /// </summary>
        private static readonly object FontLock = new object();

        [Fact]
        public void PdfReportOfTheReportGroupsIsWrittenAndReadBack()
        {
            lock (FontLock)
            {
                if (!(GlobalFontSettings.FontResolver is DejaVuFontResolver))
                    GlobalFontSettings.FontResolver = new DejaVuFontResolver();
            }
            var layout = Parse(SamplePath);
            var path = Path.Combine(NewFolder(), "report.pdf");

            // Generate returns a state object at once, and the report runs in the background, so
            // completion is polled for up to 60 seconds.
            var state = new ReportGenerator(path).Generate(layout, layout.ReportGroups);
            Assert.True(SpinWait.SpinUntil(() => state.IsSuccess || state.IsError, 60000), "report not finished");
            Assert.False(state.IsError, state.ErrorMessage);
            try
            {
                state.ShowResult();
            }
            catch (Win32Exception)
            {
                // the file is written, then handed to the shell, which has no PDF viewer here
            }

            // Import mode opens the written file read-only, enough to check the document title and
            // the outline headings.
            var pdf = PdfReader.Open(path, PdfDocumentOpenMode.Import);
            Assert.Equal("Configuration_SampleModule", pdf.Info.Title);
            var headings = pdf.Outlines.Select(o => o.Title).ToList();
            Assert.Contains("Параметры настройки модуля SampleModule", headings);
            Assert.Contains("Settings", headings);
        }

        [Fact]
        public void FailedReportIsReportedAsAnErrorOnly()
        {
            var layout = Parse(SamplePath);
            var listening = new ManualResetEventSlim();
            IEnumerable<IParameterGroup> Groups()
            {
                // Blocking here keeps the report task from reading the groups until the
                // StateChanged handler below is attached, so the failure cannot be raised before
                // anyone listens.
                listening.Wait(); // the report task reads the groups only once the state is listened to
                // A null group makes report generation fail.
                yield return null;
            }

            var state = new ReportGenerator(Path.Combine(NewFolder(), "report.pdf")).Generate(layout, Groups());
            string messageWhenFailed = null;
            // ??= keeps the first message seen. An error with a null message is stored as "" so
            // that null keeps meaning "no error seen yet".
            state.StateChanged += s => messageWhenFailed ??= s.IsError ? s.ErrorMessage ?? "" : null;
            listening.Set();

            Assert.True(SpinWait.SpinUntil(() => state.IsError, 10000));
            // Once the state reports an error, it never also turns to success, checked over a
            // further 500 ms.
            Assert.False(SpinWait.SpinUntil(() => state.IsSuccess, 500));
            Assert.False(string.IsNullOrEmpty(messageWhenFailed)); // the dialog shows its box when IsError turns true
        }
    }
}
