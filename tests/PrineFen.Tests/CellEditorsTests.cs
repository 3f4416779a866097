using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Loader;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.Interfaces.Plugins;
using PrineFen.Plugins.Common.CellCalc;
using PrineFen.Plugins.Common.CellEnum;
using PrineFen.Plugins.Common.CellFlag;
using PrineFen.Plugins.Common.CellUnion;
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
    /// returns a ResourceDictionary): the static constructor answers that lookup with an assembly holding only an empty
    /// System.Windows.ResourceDictionary. Nothing of WPF runs here; the views are checked by building.
    /// </summary>
    public class CellEditorsTests
    {
        static CellEditorsTests()
        {
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                if (name.Name != "PresentationFramework") return null;
                var builder = new PersistedAssemblyBuilder(new AssemblyName(name.Name), typeof(object).Assembly);
                builder.DefineDynamicModule(name.Name).DefineType("System.Windows.ResourceDictionary", TypeAttributes.Public).CreateType();
                var stream = new MemoryStream();
                builder.Save(stream);
                stream.Position = 0;
                return context.LoadFromStream(stream);
            };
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
    }
}
