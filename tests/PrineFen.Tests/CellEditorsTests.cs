using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.Interfaces.Plugins;
using PrineFen.Plugins.Common.CellCalc;
using PrineFen.Plugins.Common.CellEnum;
using PrineFen.Plugins.Common.CellFlag;
using PrineFen.Plugins.Common.CellUnion;
using PrineFen.Plugins.Common.MeasurementsBrowser;
using PrineFen.Plugins.Common.MeasurementsBrowser.Model;
using Xunit;

namespace PrineFen.Tests
{
    /// <summary>
    /// The cell editor plug-ins (001, 007, 011, 012) on parameters of Data/SampleModule.xml, driven as 010's
    /// ParameterViewModel drives them. ParameterViewModel itself does not load on Linux (WPF types in its
    /// signatures), so Load below takes its steps in its order: the plug-in whose Name is the data type's CellTypeName
    /// (PluginHost.GetNewPluginInstanceByName, PluginHost.cs:29-35; MEF's catalogs cannot load the views' XAML types here),
    /// then LoadValueEditor (ParameterViewModel.cs:482-485) with UpdateValueEditor (:455-458) and ValueEditorValueChanged (:491-504).
    /// Loading an editor class resolves the one WPF type its override names (CellValueEditorBase.GetResourceDictionary
    /// returns a ResourceDictionary), and the measurements browser's model holds two WPF enums (HorizontalAlignment,
    /// Orientation): AnswerPresentationFramework answers those lookups (from the test assembly's start, before any class binds it) with an assembly holding only an empty
    /// System.Windows.ResourceDictionary and the two enums. Nothing of WPF runs here; the views are checked by building.
    /// </summary>
    public class CellEditorsTests
    {
        [ModuleInitializer]
        internal static void AnswerPresentationFramework()
        {
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                if (name.Name != "PresentationFramework") return null;
                var builder = new PersistedAssemblyBuilder(new AssemblyName(name.Name), typeof(object).Assembly);
                var module = builder.DefineDynamicModule(name.Name);
                module.DefineType("System.Windows.ResourceDictionary", TypeAttributes.Public).CreateType();
                DefineEnum(module, "System.Windows.HorizontalAlignment", "Left", "Center", "Right", "Stretch");
                DefineEnum(module, "System.Windows.Controls.Orientation", "Horizontal", "Vertical");
                var stream = new MemoryStream();
                builder.Save(stream);
                stream.Position = 0;
                return context.LoadFromStream(stream);
            };
        }

        private static void DefineEnum(ModuleBuilder module, string name, params string[] literals)
        {
            var type = module.DefineEnum(name, TypeAttributes.Public, typeof(int));
            for (var i = 0; i < literals.Length; i++)
                type.DefineLiteral(literals[i], i);
            type.CreateType();
        }

        private static IParameter Sample(string tag, string path = null)
        {
            var layout = ProviderTests.Parse(path ?? ProviderTests.SamplePath);
            return layout.ParametersGroup.GetAllParametersFromParameterGroup().Single(x => x.Tag == tag);
        }

        private static T Load<T>(IParameter parameter) where T : CellValueEditorBase, new()
        {
            var editor = new T();
            Assert.Equal(parameter.DataType.CellTypeName, editor.Name);

            editor.SetParameter(parameter);
            editor.SetHost(null);
            UpdateValueEditor(editor, parameter);
            editor.ValueChanged += (s, e) =>
            {
                if (e.StringValue == null)
                {
                    parameter.CurrentValue = null;
                    UpdateValueEditor(editor, parameter);
                    return;
                }
                if (parameter.DataType.TryParse(e.StringValue, parameter.Format, out object result))
                {
                    parameter.CurrentValue = result;
                    UpdateValueEditor(editor, parameter);
                }
            };
            return editor;
        }

        private static void UpdateValueEditor(CellValueEditorBase editor, IParameter parameter)
        {
            editor.UpdateValue(parameter.CurrentValue == null ? null : parameter.DataType.ConvertToString(parameter.CurrentValue, parameter.Format));
        }

        [Fact]
        public void CellFlagShowsAOneBitFlagAndWritesItBackKeepingTheOtherBits()
        {
            var heater = Sample("HEATER");
            heater.Register.Content[0] = 0x18; // heater (bit 3) and fan (bit 4) as read from the module

            var editor = Load<CellFlagEditorViewModel>(heater);
            Assert.True(editor.IsChecked);

            editor.IsChecked = false;
            Assert.Equal((ushort)0, heater.CurrentValue);
            Assert.False(editor.IsChecked);
            Assert.Equal("Нет", editor.ReportValue);

            heater.DataType.CommitValue(heater.CurrentValue, heater.Register.Content, 0); // ParameterViewModel.CommitCurrentValue
            Assert.Equal(new byte[] { 0x10, 0 }, heater.Register.Content);
        }

        [Fact]
        public void EnumCellListsTheItemsAndWritesTheChosenOne()
        {
            var mode = Sample("MODE");

            var editor = Load<CellEnumEditorViewModel>(mode);
            Assert.Equal(new[] { "Off", "Manual", "Auto" }, editor.EnumItemsSource);
            Assert.Equal("Manual", editor.SelectedEnumItem);

            editor.SelectedEnumItem = "Auto";
            Assert.Equal((ushort)2, mode.CurrentValue);
            Assert.Equal("Auto", editor.ReportValue);
        }

        [Fact]
        public void UnionCellChangesOneFieldAndKeepsTheOthers()
        {
            var status = Sample("STATUS");
            status.CurrentValue = (ushort)0x0101; // Alarm set, a bit outside every field set

            var editor = Load<CellUnionEditorViewModel>(status);
            var alarm = (SimpleCheckBoxField)((Field)editor.Fields[0]).FieldGuiType;
            var range = (ComboBoxFieldGuiType)((Field)editor.Fields[1]).FieldGuiType;
            Assert.IsType<RoundCheckBox>(alarm);
            Assert.True(alarm.IsChecked);
            Assert.Equal("Low", range.SelectedItem.StringValue);

            range.SelectedItem = range.Source.Single(x => x.StringValue == "High");
            Assert.Equal((ushort)0x0121, status.CurrentValue);
            Assert.True(alarm.IsChecked);
            Assert.Equal("High", range.SelectedItem.StringValue);
        }

        [Fact]
        public void CellCalcShowsKTimesValuePlusB()
        {
            // the sample with its u16 type shown by CellCalc
            var path = Path.Combine(Path.GetTempPath(), "prinefen-cellcalc-" + System.Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, File.ReadAllText(ProviderTests.SamplePath)
                .Replace("<DataType Name=\"u16\" BaseType=\"Ushort\"/>", "<DataType Name=\"u16\" BaseType=\"Ushort\" GuiCell=\"CellCalc\"/>"));
            var setpoint = Sample("SETPOINT", path);

            var editor = Load<CellCalcEditViewModel>(setpoint);
            Assert.Equal(100L, editor.InputValue);
            Assert.Equal(100d, editor.Result);

            editor.K = 2;
            editor.B = 5;
            Assert.Equal(205d, editor.Result);
        }

        [Fact]
        public void MeasurementsBrowserReadsItsXmlAndUnrollsAnArray()
        {
            // the sample's status parameter carrying a MeasurementBrowser layout: one block repeated for two channels
            var path = Path.Combine(Path.GetTempPath(), "prinefen-browser-" + System.Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, File.ReadAllText(ProviderTests.SamplePath).Replace(
                "<Register Address=\"0x10\" Offset=\"0\" AccessMode=\"ReadOnly\" Type=\"status\"/>",
                "<Register Address=\"0x10\" Offset=\"0\" AccessMode=\"ReadOnly\" Type=\"status\"/><AdditionalInfo>" +
                "<MeasurementBrowser xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><Items>" +
                "<Item xsi:type=\"Array\" Var1Start=\"1\" Var1Step=\"1\" AddressIncrement=\"0x100\" Iterations=\"2\"><Item xsi:type=\"Block\"><Items>" +
                "<Item xsi:type=\"Header\" Text=\"Channel {var1}\" HorizontalAlignment=\"Center\"/>" +
                "<Item xsi:type=\"MeasurementParameter\" Address=\"0018\" DataType=\"u16\" Description=\"Value {var1}\" ViewType=\"GreenLed\"/>" +
                "</Items></Item></Item></Items></MeasurementBrowser></AdditionalInfo>"));
            var additionalInfo = Sample("STATUS", path).AdditionalInfo;

            // MeasurementBrowserViewModel.SetParameters (MeasurementBrowserViewModel.cs:162-168)
            var parameterXml = additionalInfo.Replace(@"xmlns=""http://tempuri.org/PrineFen.xsd""", "");
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(MeasurementBrowser));
            var blockItems = (MeasurementBrowser)serializer.Deserialize(new StringReader(parameterXml));
            var parsed = new MeasurementBrowserViewModel().ParseArrayItems(blockItems.Items);

            Assert.Equal(2, parsed.Count);
            var channels = parsed.Cast<Block>().Select(b => (((Header)b.Items[0]).Text, ((MeasurementParameter)b.Items[1]).Description,
                ((MeasurementParameter)b.Items[1]).Address, ((MeasurementParameter)b.Items[1]).ViewType));
            Assert.Equal(new[] { ("Channel 1", "Value 1", "24", EViewType.GreenLed), ("Channel 2", "Value 2", "280", EViewType.GreenLed) }, channels);
        }
    }
}
