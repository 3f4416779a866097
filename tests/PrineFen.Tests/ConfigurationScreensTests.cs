/*
 * Reproduces the program's settings-file round trip. WriteAsSaveHandler builds a
 * SavingContainerForAddress from the saving groups and serializes it as XML, and ReadAsLoad
 * deserializes it. LoadIntoParameters then matches each saved entry back to a parameter by tag and
 * register address and converts its text to a value. The first test saves changed values from one
 * parse of the sample configuration and loads them into a fresh parse, so equality shows that the
 * values passed through the file. The other tests check the data-type key that copy and paste
 * compare, and the order in which the saving-groups dialog closes and hands over its selection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.Storage;
using PrineFen.ViewModel;
using PrineFen.XmlModuleConfigurationsProvider;
using Xunit;

namespace PrineFen.Tests
{
    /// <summary>
    /// Settings files and the saving-groups dialog of the configuration screens.
    /// XmlConfigurationsStorage cannot be JIT-compiled on Linux (its methods call WinForms dialogs and
    /// IVisualController.ShowMessageBox with WPF types), so the file is written here by the steps of its
    /// save handler (XmlConfigurationsStorage.cs:87-136) and read by those of DeserializeFileToSavingContainer
    /// and LoadConfig (:163-181, :299-321), through the program's BytesStringParser and SavingContainerForAddress.
    /// </summary>
    public class ConfigurationScreensTests
    {
        static ConfigurationScreensTests()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); // as the program does at start
        }

        /// <summary>
        /// Keys by the parameter's full Tag; ToDictionary throws if two parameters share a tag.
        /// </summary>
        private static Dictionary<string, IParameter> ByTag(IModuleLayout layout) =>
            layout.ParametersGroup.GetAllParametersFromParameterGroup().ToDictionary(x => x.Tag);

        private static void WriteAsSaveHandler(IModuleLayout configuration, IEnumerable<ISavingGroupInfo> selectedGroupInfos, string comment, string fileName)
        {
            // One container per file: the module name and version come from the configuration, the
            // comment from the caller.
            var resultContainer = new SavingContainerForAddress(configuration.ModuleInfo.Name) { Comment = comment, Version = configuration.ModuleInfo.Version };
            foreach (var selectedGroupInfo in selectedGroupInfos)
            {
                resultContainer.GroupNames.Add(selectedGroupInfo.Name);
                foreach (string tagPath in selectedGroupInfo.TagPaths)
                {
                    // A tag path such as "ROOT.SET" is split at the dots to walk the group tree; a
                    // path that finds no group is skipped.
                    var configGroup = configuration.ParametersGroup.FindParameterGroupByTagPath(tagPath.Split('.'));
                    if (configGroup == null)
                        continue;
                    // A group with several tag paths reuses the saving group made for its first
                    // path that found a group, so the file holds one saving group per name.
                    var savingGroup = resultContainer.SavingGroups.Find(x => x.GroupName == selectedGroupInfo.Name);
                    if (savingGroup == null)
                    {
                        savingGroup = new SavingContainerForAddress.SavingGroupForAddress { GroupName = selectedGroupInfo.Name };
                        resultContainer.SavingGroups.Add(savingGroup);
                    }
                    foreach (IParameter parameter in configGroup.GetAllParametersFromParameterGroup())
                    {
                        // Only the last segment of the tag is saved; together with the register
                        // address it picks out the parameter when loading.
                        var tags = parameter.Tag.Split('.');
                        // The address is written in decimal by int.ToString, and the value as text
                        // chosen by the parameter's base type.
                        savingGroup.Parameters.Add(new SavingContainerForAddress.TagValuePairForAddress(tags[tags.Length - 1],
                            parameter.Register.Address.ToString(), BytesStringParser.GetStringFromValueByType(parameter.DataType.BaseType, parameter.CurrentValue)));
                    }
                }
            }
            // File.OpenWrite does not truncate, so without this delete a shorter new file would
            // keep the old file's trailing bytes.
            if (File.Exists(fileName))
                File.Delete(fileName);
            using (Stream fileStream = File.OpenWrite(fileName))
                new XmlSerializer(typeof(SavingContainerForAddress)).Serialize(fileStream, resultContainer);
        }

        private static SavingContainerForAddress ReadAsLoad(string fileName)
        {
            // DTDs are refused and no resolver is set, so the reader fetches no external entities.
            var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (Stream fileStream = File.OpenRead(fileName))
            using (XmlReader xmlReader = XmlReader.Create(fileStream, readerSettings))
                return (SavingContainerForAddress)new XmlSerializer(typeof(SavingContainerForAddress)).Deserialize(xmlReader);
        }

        private static void LoadIntoParameters(SavingContainerForAddress container, IEnumerable<ISavingGroupInfo> selectedGroups, List<IParameter> allConfigParameters)
        {
            foreach (var selectedGroup in selectedGroups)
            {
                // A selected group that is absent from the file is skipped, and groups in the file
                // that were not selected are never read.
                var loadedParameters = container.SavingGroups.Find(x => x.GroupName == selectedGroup.Name);
                if (loadedParameters == null) continue;
                foreach (var loadedparam in loadedParameters.Parameters)
                {
                    // The address was saved as decimal text, and int.Parse throws on anything
                    // else.
                    int address = int.Parse(loadedparam.Address, NumberStyles.Integer);
                    // The address alone cannot tell HEATER from FAN, which share a register, so
                    // the last tag segment must match as well, compared without regard to case.
                    var parameter = allConfigParameters.Find(x => string.Equals(x.Tag.Split('.').Last(), loadedparam.Tag, StringComparison.CurrentCultureIgnoreCase) && x.Register.Address == address);
                    // A saved entry that matches no parameter fails the test here instead of being
                    // passed over.
                    Assert.NotNull(parameter);
                    // The text is converted back through BytesStringParser with the same base type
                    // that was used when writing.
                    parameter.CurrentValue = BytesStringParser.GetValueFromString(parameter.DataType.BaseType, loadedparam.Value);
                }
            }
        }

        [Fact]
        public void SettingsWrittenAsTheSaveHandlerWritesAreReadBackIntoTheSampleParameters()
        {
            var saved = ProviderTests.Parse(ProviderTests.SamplePath);
            var p = ByTag(saved);
            p["SETPOINT"].CurrentValue = null;            // no value: written as "" and read back as null
            p["LIMIT"].CurrentValue = (short)-7;
            p["PRESSURE"].CurrentValue = 3.5f;
            p["MODE"].CurrentValue = (ushort)2;
            p["HEATER"].CurrentValue = (ushort)0;         // HEATER and FAN share one register: told apart by tag
            p["FAN"].CurrentValue = (ushort)1;
            p["DELAY"].CurrentValue = (ushort)7;
            // The GUID keeps runs from sharing a file, and the finally block deletes the file even
            // when an assertion fails.
            var fileName = Path.Combine(Path.GetTempPath(), "screens-" + Guid.NewGuid().ToString("N") + ".modbcf");
            try
            {
                // All saving groups of the sample are passed, as if every group were ticked in the
                // dialog.
                WriteAsSaveHandler(saved, saved.SavingGroups, "on site", fileName);

                var container = ReadAsLoad(fileName);
                // The sample has one saving group, named Settings, and the container's Model holds
                // the module name SampleModule.
                Assert.Equal(("SampleModule", "on site", "Settings"), (container.Model, container.Comment, container.GroupNames.Single()));
                Assert.DoesNotContain(container.SavingGroups.Single().Parameters, x => x.Tag == "STATUS"); // outside the saving group
                var loaded = ProviderTests.Parse(ProviderTests.SamplePath);
                LoadIntoParameters(container, loaded.SavingGroups, loaded.ParametersGroup.GetAllParametersFromParameterGroup());

                var tags = new[] { "SETPOINT", "LIMIT", "PRESSURE", "MODE", "HEATER", "FAN", "DELAY" };
                var l = ByTag(loaded);
                // Values are compared in a fixed tag order, so a value loaded into the wrong
                // parameter shows up as a mismatch at its position.
                Assert.Equal(tags.Select(t => p[t].CurrentValue), tags.Select(t => l[t].CurrentValue));
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void CopiedValuesPasteOnlyIntoParametersOfTheSameType()
        {
            // the key that copy and paste compare (DefaultNodeEditorViewModel.cs:105,271)
            var p = ByTag(ProviderTests.Parse(ProviderTests.SamplePath));
            // The key is DataType rendered as text, so two parameters count as the same type
            // exactly when those texts are equal.
            string Key(string tag) => $"{p[tag].DataType}";
            // SETPOINT and DELAY share a data type, as do HEATER and FAN, while PRESSURE and MODE
            // each differ from SETPOINT.
            Assert.Equal(Key("SETPOINT"), Key("DELAY"));
            Assert.Equal(Key("HEATER"), Key("FAN"));
            Assert.NotEqual(Key("SETPOINT"), Key("PRESSURE"));
            Assert.NotEqual(Key("SETPOINT"), Key("MODE"));
        }

        [Fact]
        public void SavingGroupsDialogHandsOverOnlyTheTickedGroupsAfterItClosed()
        {
            var infos = new List<ISavingGroupInfo> { new XmlSavingGroupInfo("Settings", new List<string> { "ROOT.SET" }), new XmlSavingGroupInfo("State", new List<string> { "ROOT.STATE" }) };
            var log = new List<string>();
            List<ISavingGroupInfo> received = null;
            // The handler given here is called when OK is pressed, and it records both the call
            // and the groups it receives.
            var dialog = new DialogSavingGroupsViewModel(infos, d =>
            {
                log.Add("selected");
                received = d.SelectedGroupInfos.ToList();
            }, "caption");
            dialog.Closed += () => log.Add("closed");

            Assert.All(dialog.GroupsViewModels, x => Assert.True(x.IsChecked)); // all ticked at first
            dialog.UnCheckAllCommand.Execute(null);
            Assert.False(dialog.OkCommand.CanExecute(null));                     // nothing ticked: OK disabled
            // Ticking only the second group, State, is enough to enable OK again.
            dialog.GroupsViewModels[1].IsChecked = true;
            Assert.True(dialog.OkCommand.CanExecute(null));
            dialog.OkCommand.Execute(null);
            dialog.OkCommand.Execute(null);                                      // a repeated OK does not add the group twice

            // Each OK raises Closed before it calls the selection handler, and the second OK
            // repeats both steps.
            Assert.Equal(new[] { "closed", "selected", "closed", "selected" }, log);
            // received comes from the second OK and still holds only the State group.
            Assert.Same(infos[1], Assert.Single(received));
            Assert.Same(infos[1], Assert.Single(dialog.SelectedGroupInfos));

            log.Clear();
            var cancelled = new DialogSavingGroupsViewModel(infos, d => log.Add("selected"), "caption");
            cancelled.Closed += () => log.Add("closed");
            cancelled.CancelCommand.Execute(null);
            // Cancel raises Closed but never calls the selection handler.
            Assert.Equal(new[] { "closed" }, log);
        }
    }
}
