/*
 * Finds module layout XML files in a folder and turns a chosen one into a full module
 * configuration. GetModuleLayoutInfosWithOld scans the folder once, reading only the ModuleLayout
 * attributes, Version and Description of each file, and caches the list until FullDir changes.
 * CreateModuleLayout maps a listed entry back to its file and hands it to GetModuleLayout.
 * GetModuleLayout expands Include elements, validates against the XSD while reading, fills a
 * ModuleConfiguration element by element and then runs fix-up passes over the group tree. Parse
 * and validation errors are shown through the controller given to SetVisualController.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using PrineFen.ConfigurationFirmwareVersionsComparer;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using NLog;
using PrineFen.XmlModuleConfigurationsProvider.Entities;
using XmlParameter = PrineFen.XmlModuleConfigurationsProvider.XmlParameter;

namespace PrineFen.XmlModuleConfigurationsProvider
{
    public class XmlConfigurationsProvider : IModuleLayoutsProvider
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// This is the threshold for the Auto split view in EnableTableAsCombobox. With Auto, 33
        /// child groups give a combo box and 32 do not.
        /// </summary>
        public const int BuildTableAsNodesMaxGroupsLength = 32;

        /// <summary>
        /// Shows both parse errors and schema-validation messages in GetModuleLayout. It is
        /// assigned only through SetVisualController.
        /// </summary>
        private IVisualController visualController;
        public string XsdSchemaPath { get; set; }

        public XmlConfigurationsProvider(string fullDir)
        {
            FullDir = fullDir;
            // XsdSchemaPath is built from the executing assembly's folder. It stays unset if that
            // folder cannot be determined.
            var directoryInfo = new FileInfo(Assembly.GetExecutingAssembly().Location).Directory;
            if (directoryInfo == null)
                return;
            XsdSchemaPath = Path.Combine(directoryInfo.FullName, XmlConstants.XsdSchemaFilePath);
        }

        private string fullDir;
        public string FullDir
        {
            get => fullDir;
            set
            {
                fullDir = value;
                // Clearing the cache makes the next GetModuleLayoutInfosWithOld rescan the new
                // folder instead of returning entries from the old one.
                xmlModuleConfigurationInfos = null;
            }
        }

        public string Name => "XML-provider";

        /// <summary>
        /// Cache of scanned layout entries, where null means not scanned yet.
        /// GetModuleLayoutInfosWithOld fills it and the FullDir setter resets it.
        /// </summary>
        private List<XmlModuleConfigurationInfo> xmlModuleConfigurationInfos;

        public IEnumerable<IModuleLayoutInfo> GetModuleLayoutInfos()
        {
            return GetModuleLayoutInfosWithOld().Where(x => x.Version != "0.0.0.1");
        }

        public IModuleLayout CreateModuleLayout(IModuleLayoutInfo moduleConfigurationInfo)
        {
            if (moduleConfigurationInfo == null)
                throw new ArgumentNullException("moduleConfigurationInfo");
            // The file name is taken from the cache, either by instance or by matching Name,
            // Description and Version.
            return GetModuleLayout(GetFileNameByModuleConfigurationInfo(moduleConfigurationInfo));
        }

        public IModuleLayout GetModuleLayout(string path)
        {
            var xmlSchemaSet = new XmlSchemaSet();
            xmlSchemaSet.Add(XmlConstants.XsdSchemaUrl, XsdSchemaPath);
            var xmlReaderSettings = new XmlReaderSettings
                                        {
                                            ConformanceLevel = ConformanceLevel.Document,
                                            IgnoreWhitespace = true,
                                            IgnoreComments = true,
                                            ValidationType = ValidationType.Schema,
                                            Schemas = xmlSchemaSet
                                        };
            // With a ValidationEventHandler attached, the reader reports schema errors to
            // ProcessValidationEvent instead of throwing, so reading goes on past invalid content.
            xmlReaderSettings.ValidationEventHandler += ProcessValidationEvent;

            var configurationResult = new ModuleConfiguration();
            // Include elements are expanded into the text first, so the schema validation and the
            // parser below see one combined document.
            var sr = new StringReader(ConfigurationFileIncludeAggregator.Aggregate(path));
            try
            {
                using (var reader = XmlReader.Create(sr, xmlReaderSettings))
                {
                    // Read walks the nodes in document order. Each recognized start element is
                    // dispatched to its own parser, and element names not listed are passed over.
                    while (reader.Read())
                    {
                        if (reader.IsStartElement())
                        {
                            switch (reader.Name)
                            {
                                case "DataTypes":
                                    XmlConfigurationParser.ParseDataTypes(reader, configurationResult);
                                    break;
                                case "Description":
                                {
                                    configurationResult.InternalModuleInfo.Description = reader.ReadString();
                                    break;
                                }
                                case "FirmWareVersions":
                                {
                                    XmlConfigurationParser.ParseFirmWareVersions(reader, configurationResult);
                                    break;
                                }
                                case "ModuleLayout":
                                {
                                    configurationResult.InternalModuleInfo.Name = reader.GetAttribute("Model");
                                    configurationResult.InternalModuleInfo.IconName = reader.GetAttribute("Icon");
                                    configurationResult.InternalModuleInfo.EquipmentName = reader.GetAttribute(XmlConstants.EquipmentName);
                                    // Convert.ToInt32 returns 0 for a missing attribute, so an
                                    // absent refresh period becomes 0. A non-numeric value throws
                                    // and ends up in the catch below.
                                    configurationResult.InternalRefreshPeriod = Convert.ToInt32(reader.GetAttribute(XmlConstants.RefreshPeriod));
                                    // The test-connection period is overwritten only when the
                                    // attribute is present and non-empty; otherwise
                                    // ModuleConfiguration keeps its own value.
                                    if (!string.IsNullOrEmpty(reader.GetAttribute(XmlConstants.TestConnectionPeriod)))
                                        configurationResult.TestConnectionPeriod =
                                            Convert.ToInt32(reader.GetAttribute(XmlConstants.TestConnectionPeriod));
                                    configurationResult.InternalFirmwareTagName = reader.GetAttribute("FirmWareTagName");
                                    configurationResult.InternalModuleNumberTagName = reader.GetAttribute("ModuleNumberTagName");

                                    var interfaceValue = reader.GetAttribute(XmlConstants.Interface);
                                    var addressValue = reader.GetAttribute(XmlConstants.Address);
                                    var addressPartValue = (string.IsNullOrEmpty(interfaceValue))
                                                               ? (byte) 0
                                                               : XmlConfigurationParser.ParseHexOrDecValue(addressValue);
                                    uint requestTimeout;
                                    uint.TryParse(reader.GetAttribute("RequestTimeout"), out requestTimeout);

                                    var settings = "";
                                    var maxReadWriteByteLength = reader.GetAttribute("MaxReadWriteByteLength");
                                    uint maxReadWriteByteLengthInt;
                                    // Settings stays empty unless MaxReadWriteByteLength parses as
                                    // an unsigned integer. For example, "256" gives
                                    // "MaxReadWriteByteLength=256", while "abc" or "-1" gives an
                                    // empty string.
                                    if (!string.IsNullOrEmpty(maxReadWriteByteLength) && uint.TryParse(maxReadWriteByteLength, out maxReadWriteByteLengthInt))
                                        settings = string.Format("MaxReadWriteByteLength={0}", maxReadWriteByteLengthInt);

                                    // Every parsed layout offers the same settings to the three
                                    // communicator names added below.
                                    configurationResult.InternalCommunications.Add(
                                        new XmlCommunicationInfo
                                            {
                                                CommunicatorName = "ModbusRtuCommunicator",
                                                Settings = settings
                                            });

                                    configurationResult.InternalCommunications.Add(
                                        new XmlCommunicationInfo
                                        {
                                            CommunicatorName = "ModbusRtuOverTcpCommunicator",
                                            Settings = settings
                                        });

                                    configurationResult.InternalCommunications.Add(
                                        new XmlCommunicationInfo
                                        {
                                            CommunicatorName = "ModbusTcpCommunicator",
                                            Settings = settings
                                        });

                                    break;
                                }
                                case "ParameterFormats":
                                {
                                    XmlConfigurationParser.ParseParameterFormats(reader, configurationResult);
                                    break;
                                }
                                case "PropertyCategory":
                                {
                                    configurationResult.InternalParameterGroup.Name = reader.GetAttribute("Title");
                                    configurationResult.InternalParameterGroup.Tag = reader.GetAttribute("Tag");
                                    configurationResult.InternalParameterGroup.GuiPluginName = reader.GetAttribute("GuiNode");
                                    // Enum.Parse ignores case here. A missing TableView or
                                    // SplitColumnsView attribute, or an unknown name, throws,
                                    // which is caught below and stops the rest of the parse.
                                    configurationResult.InternalParameterGroup.TableView =
                                        (ETableView)
                                        Enum.Parse(typeof (ETableView), reader.GetAttribute("TableView"), true);
                                    // SplitColumnsNumber and ColumnWidth become null when blank or
                                    // whitespace. A non-numeric value makes int.Parse throw.
                                    var splitColumnsNumberStr = reader.GetAttribute("SplitColumnsNumber");
                                    configurationResult.InternalParameterGroup.SplitColumnsNumber = !string.IsNullOrWhiteSpace(splitColumnsNumberStr)
                                        ? int.Parse(splitColumnsNumberStr): (int?) null;

                                    var columnWidth = reader.GetAttribute("ColumnWidth");
                                    configurationResult.InternalParameterGroup.ColumnWidth = !string.IsNullOrWhiteSpace(columnWidth)
                                       ? int.Parse(columnWidth) : (int?)null;

                                    configurationResult.InternalParameterGroup.SplitColumnsView = (ESplitColumnsView)Enum.Parse(
                                        typeof(ESplitColumnsView), reader.GetAttribute("SplitColumnsView"), true);

                                    // The FirmWareVisibility attribute is passed to
                                    // AvailabilityChecker as it is, possibly null.
                                    configurationResult.InternalParameterGroup.FirmWareAvailabilityChecker
                                                   = new AvailabilityChecker(reader.GetAttribute("FirmWareVisibility"));
                                    XmlConfigurationParser.ParsePropertyCategory(reader, configurationResult, (XmlParameterGroup)configurationResult.ParametersGroup);
                                    break;
                                }
                                case "ReportLayout":
                                {
                                    XmlConfigurationParser.ParseReportLayout(reader, configurationResult);
                                    break;
                                }
                                case "SavingGroups":
                                {
                                    XmlConfigurationParser.ParseSavingGroups(reader, configurationResult);
                                    break;
                                }
                                case "Version":
                                {
                                    configurationResult.InternalModuleInfo.Version = reader.ReadString();
                                    break;
                                }
                            }
                        }
                    }
                }
                // The order of these passes matters. SetParents comes first because the column
                // split needs each group's parent. The split must come before the refresh, path
                // and counting passes so the groups it creates are covered by them.
                SetParents(configurationResult.InternalParameterGroup);
                SplitColumnTableGuiNodeIfRequired(configurationResult.InternalParameterGroup);
                SetRefreshingForParameters(configurationResult.InternalParameterGroup);
                SetPathForAllObjectsParametersGroup(configurationResult.InternalParameterGroup, null);
                CountCharacters(configurationResult.InternalParameterGroup);
                // Firmware parameters are resolved last, against the finished and split tree.
                SetFirmWareParameters(configurationResult);
            }
            catch (Exception exc)
            {
                // A failure stops further reading, but the partly filled configuration is still
                // returned after the message is shown.
                logger.Error(exc, @"Error purse xml configuration. " + exc.Message);
                visualController.ShowMessageBox(exc.Message, MessageBoxButton.OK, MessageBoxIcon.Error, null);
            }
            // Register joining runs on both the successful and the failed path, over whatever
            // parameters were parsed.
            JoinSameRegisters(configurationResult);
            return configurationResult;
        }

        private string[] GetPathNamesByCurrentUiCulture()
        {
            var dirName = Path.Combine(FullDir, "en-US");
            // Any UI culture other than ru-RU reads from the en-US subfolder when it exists.
            // Otherwise, and always for ru-RU, layouts come from FullDir itself. Only files
            // directly in the folder are taken, not those in subfolders.
            return CultureInfo.CurrentUICulture.Name != "ru-RU" && Directory.Exists(dirName)
                       ? Directory.GetFiles(dirName, "*.xml", SearchOption.TopDirectoryOnly)
                       : Directory.GetFiles(FullDir, "*.xml", SearchOption.TopDirectoryOnly);
        }

        public IEnumerable<IModuleLayoutInfo> GetModuleLayoutInfosWithOld()
        {
            // Once the cache is built it is returned as is, even when empty.
            if (xmlModuleConfigurationInfos != null)
                return xmlModuleConfigurationInfos;

            // The list is assigned before scanning, so a failure to list the folder leaves an
            // empty list cached until FullDir is set again.
            xmlModuleConfigurationInfos = new List<XmlModuleConfigurationInfo>();
            string[] pathNames;
            try
            {
                pathNames = GetPathNamesByCurrentUiCulture();
            }
            catch (Exception e)
            {
                logger.Error(e);
                return xmlModuleConfigurationInfos;
            }
            foreach (var pathName in pathNames)
            {
                try
                {
                    // A plain reader with no schema validation is used here. Only the first
                    // ModuleLayout element's attributes and the first Version and Description
                    // after it are read.
                    using (var reader = XmlReader.Create(pathName))
                    {
                        // Files without a ModuleLayout element are skipped.
                        if (reader.ReadToFollowing("ModuleLayout"))
                        {
                            var name = reader.GetAttribute("Model");
                            var icon = reader.GetAttribute("Icon");
                            var equipmentName = reader.GetAttribute(XmlConstants.EquipmentName);
                            string xmlVersion = null;
                            string description = null;
                            var interfaceValue = reader.GetAttribute(XmlConstants.Interface);
                            var addressValue = reader.GetAttribute(XmlConstants.Address);
                            var addressPartValue = (string.IsNullOrEmpty(addressValue))
                                                       ? (byte)0
                                                       : XmlConfigurationParser.ParseHexOrDecValue(addressValue);
                            uint requestTimeout;
                            uint.TryParse(reader.GetAttribute("RequestTimeout"), out requestTimeout);

                            string settings = "";
                            var maxReadWriteByteLength = reader.GetAttribute("MaxReadWriteByteLength");
                            uint maxReadWriteByteLengthInt;
                            if (maxReadWriteByteLength != null && uint.TryParse(maxReadWriteByteLength, out maxReadWriteByteLengthInt))
                                settings = string.Format("MaxReadWriteByteLength={0}", maxReadWriteByteLengthInt);

                            // The listing entry carries only the ModbusRtuCommunicator option,
                            // unlike the three entries added when the full layout is parsed.
                            var communicationInfo = new List<XmlCommunicationInfo>
                            {
                                new XmlCommunicationInfo
                                {
                                    CommunicatorName = "ModbusRtuCommunicator",
                                    Settings = settings
                                }
                            };
                            try
                            {
                                // ReadToFollowing only moves forward, so Description is found only
                                // if it comes after Version. A missing Version leaves the reader
                                // at the end, which makes Description null too. A read error on
                                // either element just leaves that value null.
                                if (reader.ReadToFollowing("Version"))
                                    xmlVersion = reader.ReadString();
                            }
                            catch
                            {
                                xmlVersion = null;
                            }
                            try
                            {
                                if (reader.ReadToFollowing("Description"))
                                    description = reader.ReadString();
                            }
                            catch
                            {
                                description = null;
                            }
                            // The file path is stored as FileName so
                            // GetFileNameByModuleConfigurationInfo can map the entry back to its
                            // file.
                            xmlModuleConfigurationInfos.Add(
                                new XmlModuleConfigurationInfo(name, description, icon, pathName, xmlVersion, equipmentName)
                                    {
                                        InternalCommunications = communicationInfo
                                    });
                        }
                    }
                }
                catch (Exception e)
                {
                    // A file that fails to read is logged and left out, and scanning continues
                    // with the next file.
                    logger.Error(e);
                }
            }
            return xmlModuleConfigurationInfos;
        }

        /// <summary>
        /// Sets each group's RowNumber to the count of its own reporting parameters, not those of
        /// its descendants, and gives each child a LevelNumber one above its parent. For example, a
        /// root at level 0 with three parameters, two of them reporting, gets RowNumber 2; its
        /// children get level 1 and their children level 2. The root's own level is left as it was.
        /// </summary>
        public static void CountCharacters(XmlParameterGroup parametersGroup)
        {
            parametersGroup.RowNumber = 0;
            foreach (var p in parametersGroup.Parameters.Cast<XmlParameter>())
            {
                if (p.IsReporting)
                    parametersGroup.RowNumber++;
            }
            foreach (var g in parametersGroup.InternalChildGroups)
            {
                g.LevelNumber = parametersGroup.LevelNumber + 1;
                CountCharacters(g);
            }
        }

        /// <summary>
        /// Links every parameter to its group and every child group to its parent, recursively. The
        /// root itself gets no parent here.
        /// </summary>
        private static void SetParents(XmlParameterGroup group)
        {
            group.InternalParameters.ForEach(x => x.ParameterGroup = group);
            foreach (var g in group.InternalChildGroups)
            {
                g.InternalParentGroup = group;
                SetParents(g);
            }
        }

        public void SetVisualController(IVisualController visualController)
        {
            // Both error paths of GetModuleLayout show their messages through the controller
            // stored here.
            this.visualController = visualController;
        }

        private static void SetRefreshingForParameters(XmlParameterGroup group)
        {
            // Only the parameters directly in a refreshing group are marked. A child group's own
            // flag decides for its parameters, so a refreshing parent does not mark the parameters
            // of a non-refreshing child.
            if (group.IsRefreshing)
                group.InternalParameters.ForEach(x => x.IsRefreshing = true);
            foreach (var innerGroup in group.InternalChildGroups)
                SetRefreshingForParameters(innerGroup);
        }

        /// <summary>
        /// Builds dot-separated tag paths from the root down. With parent path "Main" and tag
        /// "Inputs", the group gets "Main.Inputs" and its parameter "T1" gets "Main.Inputs.T1";
        /// commands are handled the same way. A group with no tag inherits its parent's path, and a
        /// group with neither keeps the TagsPath it already had.
        /// </summary>
        private static void SetPathForAllObjectsParametersGroup(XmlParameterGroup group, string path)
        {
            if (!string.IsNullOrEmpty(group.Tag) && string.IsNullOrEmpty(path))
                group.TagsPath = group.Tag;
            else if (string.IsNullOrEmpty(group.Tag) && !string.IsNullOrEmpty(path))
                group.TagsPath = path;
            else if (!string.IsNullOrEmpty(group.Tag) && !string.IsNullOrEmpty(path))
                group.TagsPath = path + '.' + group.Tag;
            group.InternalParameters.ForEach(x => x.TagsPath = group.TagsPath + '.' + x.Tag);
            group.InternalCommands.ForEach(x => x.TagsPath = group.TagsPath + '.' + x.Tag);
            foreach (XmlParameterGroup innerGroup in group.InternalChildGroups)
                SetPathForAllObjectsParametersGroup(innerGroup, group.TagsPath);
        }

        private void ProcessValidationEvent(object sender, ValidationEventArgs e)
        {
            // Validation messages containing "Signature" are ignored. Every other message is
            // shown, and reading goes on because the handler does not throw.
            if (e.Message.Contains("Signature"))
                return;
            visualController.ShowMessageBox(
                                         e.Message, MessageBoxButton.OK, MessageBoxIcon.Error,
                r =>
                {
                }
                );
        }

        private string GetFileNameByModuleConfigurationInfo(IModuleLayoutInfo moduleConfigurationInfo)
        {
            string fileName = null;
            // Contains compares with Equals, which XmlModuleConfigurationInfo does not override,
            // so this branch covers the same instance that was handed out by the scan.
            if (xmlModuleConfigurationInfos != null && xmlModuleConfigurationInfos.Contains(moduleConfigurationInfo))
            {
                fileName = ((XmlModuleConfigurationInfo) moduleConfigurationInfo).FileName;
            }
            else
            {
                GetModuleLayoutInfos();
                var configurationInfo = xmlModuleConfigurationInfos.Find(
                    x =>
                    x.Name == moduleConfigurationInfo.Name &&
                    x.Description == moduleConfigurationInfo.Description &&
                    x.Version == moduleConfigurationInfo.Version);
                if (configurationInfo != null)
                    fileName = configurationInfo.FileName;
            }
            return fileName;
        }

        public static bool EnableTableAsCombobox(IParameterGroup parameterGroup)
        {
            // AsComboBox always gives true, and Auto decides by the child count. Any other view
            // gives false.
            if (parameterGroup.SplitColumnsView == ESplitColumnsView.AsComboBox)
                return true;
            return parameterGroup.SplitColumnsView == ESplitColumnsView.Auto && 
                parameterGroup.ChildGroups.Count() > BuildTableAsNodesMaxGroupsLength;
        }

        /// <summary>
        /// Replaces a NodesAsColumns table group with sibling groups, each holding at most
        /// SplitColumnsNumber of its child groups, inserted where the original stood; the original
        /// is then removed. For example, 10 children with SplitColumnsNumber 4 yield "Name 1-4"
        /// (tag "Tag_1_4"), "Name 5-8" and "Name 9-10". With 9 children the last group is "Name 9"
        /// with tag "Tag_9".
        /// </summary>
        private static void SplitColumnTableGuiNodeIfRequired(XmlParameterGroup parameterGroup)
        {
            if (!string.IsNullOrWhiteSpace(parameterGroup.GuiPluginName) &&
                parameterGroup.GuiPluginName.ToLower() == "table" &&
                parameterGroup.SplitColumnsNumber.HasValue &&
                parameterGroup.IsEnableTable())
            {
                // A qualifying table that is not NodesAsColumns, or that is shown as a combo box,
                // is left whole, and its children are not visited.
                if (parameterGroup.TableView != ETableView.NodesAsColumns || EnableTableAsCombobox(parameterGroup))
                    return;

                var count = parameterGroup.InternalChildGroups.Count;
                // Fewer child groups than the split size throws; for example, 3 children with
                // SplitColumnsNumber 4.
                if (count < parameterGroup.SplitColumnsNumber.Value)
                    throw new InvalidOperationException("Ошибка разбиения столбцов таблицы на группы. " +
                                                        "Количество столбцов меньше числа разбиения (атрибут SplitColumnsNumber)");
                // This relies on the parent link from SetParents. splitPosition advances after
                // each insert, so the new groups keep their order ahead of the original.
                int splitPosition = parameterGroup.InternalParentGroup.InternalChildGroups.IndexOf(parameterGroup);
                for (var i = 0; i < count; i += (parameterGroup.SplitColumnsNumber.Value))
                {
                    var beginIndex = i + 1;
                    var toIndex = i + parameterGroup.SplitColumnsNumber.Value;
                    if (parameterGroup.InternalChildGroups.Count < toIndex)
                        toIndex = parameterGroup.InternalChildGroups.Count;
                    var parameterGroupTmp = new XmlParameterGroup();

                    if (beginIndex == toIndex)
                    {
                        parameterGroupTmp.Name = string.Format("{0} {1}", parameterGroup.Name, beginIndex);
                        parameterGroupTmp.Tag = string.Format("{0}_{1}", parameterGroup.Tag, beginIndex);
                    }
                    else
                    {
                        parameterGroupTmp.Name = string.Format("{0} {1}-{2}", parameterGroup.Name, beginIndex, toIndex);
                        parameterGroupTmp.Tag = string.Format("{0}_{1}_{2}", parameterGroup.Tag, beginIndex, toIndex);
                    }
                    parameterGroupTmp.Description = parameterGroup.Description + ' ' + '(' + parameterGroupTmp.Name + ')';
                    parameterGroupTmp.GuiPluginName = parameterGroup.GuiPluginName;
                    parameterGroupTmp.TableView = parameterGroup.TableView;
                    parameterGroupTmp.InternalParentGroup = parameterGroup.InternalParentGroup;
                    parameterGroupTmp.DisplayMode = parameterGroup.DisplayMode;
                    parameterGroupTmp.IsRefreshing = parameterGroup.IsRefreshing;
                    parameterGroupTmp.IsPrivateWriteAccess = parameterGroup.IsPrivateWriteAccess;
                    parameterGroupTmp.FirmWareAvailabilityChecker = parameterGroup.FirmWareAvailabilityChecker;
                    parameterGroupTmp.Address = parameterGroup.Address;
                    parameterGroupTmp.Length = parameterGroup.Length;
                    parameterGroupTmp.IsPrivateVisibleOnly = parameterGroup.IsPrivateVisibleOnly;
                    parameterGroupTmp.SkipGlobalCommands = parameterGroup.SkipGlobalCommands;
                    // All new groups share the original group's command list instance.
                    parameterGroupTmp.InternalCommands = parameterGroup.InternalCommands;

                    // The Count check clamps the inner loop, so the last chunk takes only the
                    // children that remain.
                    for (var j = i; j < i + parameterGroup.SplitColumnsNumber.Value; j++)
                    {
                        if (parameterGroup.InternalChildGroups.Count > j)
                            parameterGroupTmp.InternalChildGroups.Add(parameterGroup.InternalChildGroups[j]);
                    }
                    parameterGroup.InternalParentGroup.InternalChildGroups.Insert(splitPosition, parameterGroupTmp);

                    splitPosition++;
                }
                // Each insert lands just before the original, so removing it last keeps the
                // insertion positions valid.
                parameterGroup.InternalParentGroup.InternalChildGroups.Remove(parameterGroup);
            }
            else
                parameterGroup.InternalChildGroups.ToList().ForEach(SplitColumnTableGuiNodeIfRequired);
        }

        private static void SetFirmWareParameters(ModuleConfiguration configurationResult)
        {
            if (string.IsNullOrWhiteSpace(configurationResult.InternalFirmwareTagName))
                return;
            // FirmWareTagName may list several tags separated by ';'. For example, " FwVer;
            // FwBuild " gives FwVer and FwBuild, and blank entries are skipped below.
            var firmWareParameters = configurationResult.InternalFirmwareTagName.Trim(' ')
                                                        .Split(';').Select(x => x.Trim(' ')).ToList();
            if (!firmWareParameters.Any())
                return;
            var parameters = configurationResult.ParametersGroup.GetAllParametersFromParameterGroup();
            firmWareParameters.ForEach(versionParameterTag =>
            {
                if (!string.IsNullOrWhiteSpace(versionParameterTag))
                {
                    // Each tag is matched case-insensitively, under the current culture, to the
                    // first parameter with that tag. Tags with no match are ignored, and a
                    // parameter is added only once.
                    var parameter =
                        parameters.FirstOrDefault(x => string.Equals(x.Tag, versionParameterTag, StringComparison.CurrentCultureIgnoreCase));
                    if (parameter != null)
                    {
                        if (configurationResult.InternalFirmwareParameter == null)
                            configurationResult.InternalFirmwareParameter = new List<XmlParameter>();
                        if (!configurationResult.InternalFirmwareParameter.Contains<IParameter>(parameter))
                            configurationResult.InternalFirmwareParameter.Add((XmlParameter)parameter);
                    }
                }
            });
        }

        /// <summary>
        /// Merges parameters that describe the same register. For each parameter, every parameter
        /// not yet processed that has a different register object but equal Address, Content
        /// length, Size and AccessMode is switched to the current register and made dependent on
        /// the current parameter.
        /// </summary>
        private static void JoinSameRegisters(IModuleLayout xmlModuleConfiguration)
        {
            var parameters = xmlModuleConfiguration.ParametersGroup.GetAllParametersFromParameterGroup();
            var parametersTmp = new List<IParameter>(parameters);
            foreach (var curParameter in parameters)
            {
                var curRegister = curParameter.Register;
                var sameRegisters =
                    parametersTmp.FindAll(x => !x.Register.Equals(curRegister) && 
                                            x.Register.Address == curRegister.Address &&
                                            x.Register.Content.Length == curRegister.Content.Length && 
                                            x.Register.Size == curRegister.Size && 
                                            x.Register.AccessMode == curRegister.AccessMode);
                // Removing the current parameter means each parameter is compared only with later
                // ones, and joined parameters then share one register, so Equals excludes them.
                // For example, with A, B and C at one address, processing A moves B and C onto A's
                // register, and B and C then find nothing.
                parametersTmp.Remove(curParameter);
                foreach (var parameter in sameRegisters)
                {
                    ((XmlParameter)parameter).Register = curRegister;
                    ((XmlParameter)parameter).RegisterDependencyParameter((XmlParameter)curParameter);
                }
            }
        }
    }

    public class ConfigurationFileIncludeAggregator
    {
        /// <summary>
        /// Inlines included files. Each Include element in the source text is replaced by the full
        /// text of the file it names, resolved against the source file's folder.
        /// </summary>
        public static string Aggregate(string sourceConfigPath)
        {
            var sourceConfig = File.ReadAllText(sourceConfigPath);
            var result = sourceConfig;
            var fileInfo = new FileInfo(sourceConfigPath);
            // Without RegexOptions.Singleline the dot stops at a line break, so the opening and
            // closing tags must be on one line.
            var includeRegex = new Regex("<\\s*Include\\s*>.*</\\s*Include\\s*>", RegexOptions.IgnoreCase);
            var matches = includeRegex.Matches(sourceConfig);

            foreach (Match match in matches)
            {
                var beginIncludeTagPos = match.Value.IndexOf(">", StringComparison.Ordinal) + 1;
                var includePathLength = match.Value.IndexOf("<", beginIncludeTagPos, StringComparison.Ordinal) - beginIncludeTagPos;
                // The path is the trimmed text between the match's first '>' and the next '<'. For
                // example, "<Include> common/types.xml </Include>" gives "common/types.xml".
                var subpath = match.Value.Substring(beginIncludeTagPos, includePathLength).Trim();
                // GetFullPath resolves ".." segments relative to the source file's folder.
                var path = Path.GetFullPath(Path.Combine(fileInfo.DirectoryName ?? throw new InvalidOperationException(), subpath));
                if (!File.Exists(path))
                    throw new InvalidOperationException("Ошибка в конструкции <Include>. Не найден файл '" + path + @"'");
                var content = File.ReadAllText(path);
                // Replace swaps every identical occurrence of the element text. Included text is
                // inserted as it is: its own Include elements are not expanded, because matches
                // are taken from the source text only.
                result = result.Replace(match.Value, content);
            }
            return result;
        }
    }

    public class XmlModuleConfigurationInfo : IModuleLayoutInfo
    {
        /// <summary>
        /// Backs Communications. During the scan it holds only the single RTU entry.
        /// </summary>
        internal List<XmlCommunicationInfo> InternalCommunications = new List<XmlCommunicationInfo>();

        public XmlModuleConfigurationInfo()
        {
        }

        [Localizable(true)]
        public XmlModuleConfigurationInfo(string name, string description, object icon,
                                          string fileName, string xmlVersion, string equipmentName)
        {
            Name = name;
            Description = description;
            IconName = icon;
            FileName = fileName;
            Version = xmlVersion;
            // An empty or missing equipment name falls back to the localized NoCategory resource.
            EquipmentName = string.IsNullOrEmpty(equipmentName) ? Properties.Resources.NoCategory : equipmentName;
        }

        public string FileName { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }
        public object IconName { get; set; }
        public string Version { get; set; }
        public string EquipmentName { get; set; }
        public ICommunicationInfo SelectedCommunication { get; set; }

        public IEnumerable<ICommunicationInfo> Communications
        {
            get { return InternalCommunications; }
        }
    }

    public class XmlParameterGroup : IParameterGroup
    {
        /// <summary>
        /// Set by SetParents and by the column split. SetParents never assigns it for the root.
        /// </summary>
        internal XmlParameterGroup InternalParentGroup;

        /// <summary>ID таблицы</summary>
        internal int TableId { get; set; }

        /// <summary>Уровень вложенности в отчете</summary>
        internal int LevelNumber { get; set; }

        /// <summary>Количество строк уже подсчитанных</summary>
        internal int RowNumber { get; set; }

        internal Separator LastSeparator { get; set; }

        public bool AddressUseHex { get; set; } = false;

        public bool IsPrivateVisibleOnly { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }
        public string Tag { get; set; }
        public string GuiPluginName { get; set; }
        public int? Address { get; set; }
        public int? Length { get; set; }
        public ETableView TableView { get; set; }
        public int? SplitColumnsNumber { get; set; }
        public int? ColumnWidth { get; set; }
        public ESplitColumnsView SplitColumnsView { get; set; }
        public bool SkipGlobalCommands { get; set; }

        public IParameterGroup ParentGroup
        {
            get { return InternalParentGroup; }
        }

        public EDisplayMode DisplayMode { get; set; }

        public bool IsRefreshing { get; set; }

        public bool IsPrivateWriteAccess { get; set; }

        public IAvailabilityChecker FirmWareAvailabilityChecker { get; set; }

        /// <summary>
        /// ChildGroups, Parameters and Commands return the internal lists themselves, so changes
        /// made by the fix-up passes show through them.
        /// </summary>
        public IEnumerable<IParameterGroup> ChildGroups { get { return InternalChildGroups; } }
        public IEnumerable<IParameter> Parameters { get { return InternalParameters; } }

        public IEnumerable<IModuleCommand> Commands { get { return InternalCommands; } }
        /// <summary>
        /// Filled by SetPathForAllObjectsParametersGroup as a dot-separated chain of group tags.
        /// </summary>
        public string TagsPath { get; set; }

        internal List<XmlParameterGroup> InternalChildGroups = new List<XmlParameterGroup>();
        internal List<XmlModuleCommand> InternalCommands = new List<XmlModuleCommand>();
        internal List<XmlParameter> InternalParameters = new List<XmlParameter>();
    }
}
