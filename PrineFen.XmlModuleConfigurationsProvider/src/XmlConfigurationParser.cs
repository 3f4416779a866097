/*
 * Builds a ModuleConfiguration from module-description XML read forward-only through an XmlReader.
 * It fills in data types, parameter formats, firmware versions, a tree of parameter groups holding
 * parameters and commands, saving groups and a report layout. Each section method reads until it
 * meets a node bearing its section's name, so the reader returns at that section's end. Parameters
 * and commands look up data types and formats by name, so those sections must be parsed first; the
 * report layout searches the finished group tree. Tables and arrays are parsed once as a template,
 * then copied per column or element with shifted addresses and indexed names.
 */
using System;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.XmlModuleConfigurationsProviderDataTypes.DataTypes;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using PrineFen.XmlModuleConfigurationsProvider.Entities;
using PrineFen.ConfigurationFirmwareVersionsComparer;

namespace PrineFen.XmlModuleConfigurationsProvider
{
    /// <summary>
    /// Класс хранит методы парсинга XML-файла и загрузки модели конфигурации
    /// </summary>
    public class XmlConfigurationParser
    {
        /// <summary>
        /// Set by ParseTable to the tag of the column being copied and read back when that column's
        /// parameter tags are prefixed; being static, it is shared by every call.
        /// </summary>
        private static string currentColumn;
        /// <summary>
        /// Парсинг типов данных
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="configuration"></param>
        public static void ParseDataTypes(XmlReader reader, ModuleConfiguration configuration)
        {
            // The loop stops at the first node named DataTypes, normally the section's end tag, so
            // the reader must start on the DataTypes start tag; type elements are told apart by
            // element name, and any element without a Name attribute is skipped.
            while (reader.Read() && reader.Name != "DataTypes")
            {
                if (reader.IsStartElement())
                {
                    string sName = reader.GetAttribute("Name");
                    if (!String.IsNullOrEmpty(sName))
                    {
                        // BaseType is required and must match an EBaseType member exactly, since
                        // this parse is case-sensitive; a missing attribute throws with the type's
                        // name in the message.
                        EBaseType baseType = (EBaseType)Enum.Parse(typeof(EBaseType), reader.GetAttribute("BaseType")
                                                                    ?? throw new InvalidOperationException("BaseType of [" + sName + "] is null."));

                        string sGuiCell = reader.GetAttribute("GuiCell");

                        switch (reader.Name)
                        {
                            case "DataType":

                                // Dictionary.Add throws on a name that is already declared, so
                                // every data type name must be unique across the whole section.
                                configuration.InternalDataTypesDict.Add(sName, new DataType(baseType, sGuiCell));
                                break;

                            case "EnumDataType":

                                // GuiCell is passed to the constructor only when present;
                                // otherwise the one-argument constructor supplies its own default.
                                var type = String.IsNullOrEmpty(sGuiCell) ? new EnumDataType(baseType) : new EnumDataType(baseType, sGuiCell);

                                string sBitOffset = reader.GetAttribute("BitOffset");
                                string sBitLength = reader.GetAttribute("BitLength");

                                // Bit placement is applied only when both attributes are given,
                                // and each must parse as a byte (0 to 255), otherwise byte.Parse
                                // throws.
                                if (!String.IsNullOrEmpty(sBitOffset) && !String.IsNullOrEmpty(sBitLength))
                                {
                                    type.BitOffset = byte.Parse(sBitOffset);
                                    type.BitLength = byte.Parse(sBitLength);
                                }

                                // Enum values are read only when an Enums child exists; ParseEnums
                                // then consumes up to the Enums end tag, so the outer loop resumes
                                // after it instead of treating EnumValue elements as types.
                                if (reader.ReadToDescendant("Enums"))
                                    ParseEnums(reader, type);

                                configuration.InternalDataTypesDict.Add(sName, type);
                                break;

                            case "UnionDataType":

                                var unionType = String.IsNullOrEmpty(sGuiCell) ? new UnionDataType(baseType) : new UnionDataType(baseType, sGuiCell);
                                // ParseFields consumes the union's Field children up to the
                                // UnionDataType end tag, so the outer loop never sees them as
                                // types.
                                ParseFields(reader, unionType);
                                configuration.InternalDataTypesDict.Add(sName, unionType);
                                break;

                            case "ArrayDataType":
                                // Length accepts decimal or 0x-prefixed hex, e.g. "0x10" gives 16,
                                // and is cast to ushort.
                                configuration.InternalDataTypesDict.Add(sName, new ArrayDataType(baseType, (ushort)ParseHexOrDecValue(reader.GetAttribute("Length")), sGuiCell));
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Парсинг списка полей типа данных
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="type"></param>
        public static void ParseFields(XmlReader reader, UnionDataType type)
        {
            // Reads until a node named UnionDataType, the end tag of the union being parsed; every
            // Field becomes an EnumDataType sharing the union's BaseType and is stored under the
            // field's Name.
            while (reader.Read() && reader.Name != "UnionDataType")
            {
                if (reader.IsStartElement("Field"))
                {
                    // Name is required for each field and a missing one throws; Description and
                    // GuiType are optional.
                    string attrName = reader.GetAttribute("Name") ?? throw new InvalidOperationException("Field  is null.");
                    string attrDescription = reader.GetAttribute("Description");
                    string attrGuiType = reader.GetAttribute("GuiType");

                    // The BitsInterp child carries the bit placement and the EnumValue list of the
                    // field, so its attributes are read after this move.
                    reader.ReadToDescendant("BitsInterp");

                    var dataType = new EnumDataType(type.BaseType, attrGuiType);

                    string bitOffset = reader.GetAttribute("BitOffset");
                    string bitLength = reader.GetAttribute("BitLength");

                    if (!String.IsNullOrEmpty(bitOffset) && !String.IsNullOrEmpty(bitLength))
                    {
                        dataType.BitOffset = byte.Parse(bitOffset);
                        dataType.BitLength = byte.Parse(bitLength);
                    }

                    dataType.Description = attrDescription;
                    // Collects EnumValue children until the BitsInterp end tag; ReadString takes
                    // each value's text as its label, and Value may be decimal or 0x hex.
                    while (reader.Read() && reader.Name != "BitsInterp")
                    {
                        if (reader.IsStartElement("EnumValue"))
                        {
                            string firmwareVisibility = reader.GetAttribute("FirmWareVisibility");
                            dataType.Add((UInt32)ParseHexOrDecValue(reader.GetAttribute("Value")), reader.ReadString(), firmwareVisibility);
                        }
                    }
                    // The field type is complete only here, so all of a field's enum values must
                    // sit inside its own BitsInterp.
                    type.Add(attrName, dataType);
                }
            }
        }

        /// <summary>
        /// Парсинг типа данных-перечисления
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="type"></param>
        public static void ParseEnums(XmlReader reader, EnumDataType type)
        {
            // Stops at the Enums end tag; each EnumValue contributes its numeric Value, its text
            // and its optional FirmWareVisibility string, e.g. Value "0x2" with text On adds 2
            // labelled On.
            while (reader.Read() && reader.Name != "Enums")
            {
                if (reader.IsStartElement("EnumValue"))
                {
                    string firmwareVisibility = reader.GetAttribute("FirmWareVisibility");
                    type.Add((UInt32)ParseHexOrDecValue(reader.GetAttribute("Value")), reader.ReadString(), firmwareVisibility);
                }
            }
        }

        /// <summary>
        /// Парсинг списка форматов представления параметров
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="configuration"></param>
        public static void ParseParameterFormats(XmlReader reader, ModuleConfiguration configuration)
        {
            // ParameterFormat elements without a Name are skipped and a repeated Name throws from
            // Dictionary.Add; ParseParameterFormat consumes each element's children so the loop
            // continues after it.
            while (reader.Read() && reader.Name != "ParameterFormats")
            {
                if (reader.IsStartElement("ParameterFormat"))
                {
                    string name = reader.GetAttribute("Name");
                    if (!string.IsNullOrEmpty(name))
                        configuration.InternalFormatMeasuresDict.Add(name, ParseParameterFormat(reader));
                }
            }
        }

        /// <summary>
        /// Парсинг списка версий прошивки
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="configuration"></param>
        public static void ParseFirmWareVersions(XmlReader reader, ModuleConfiguration configuration)
        {
            while (reader.Read() && reader.Name != "FirmWareVersions")
            {
                if (reader.IsStartElement("VersionItem"))
                {
                    // Number is required; ushort.Parse throws when it is missing or not a plain
                    // decimal within 0 to 65535.
                    var number = ushort.Parse(reader.GetAttribute("Number"));
                    var title = reader.GetAttribute("Title");

                    // Entries numbered 0 are dropped.
                    if (number > 0)
                    {

                        // Only an empty Title is replaced; a missing one stays null. The number is
                        // read as hundredths through the "#0.0#" pattern: 123 gives "1.23", 150
                        // gives "1.5", 100 gives "1.0", and the comma swap keeps a dot under
                        // cultures that write decimals with a comma.
                        if (title != null && title.Length == 0)
                            title = (number / (double)100).ToString("#0.0#").Replace(',', '.');

                        configuration.InternalFirmwareVersions.Add(new XmlFirmwareVersion(title, number));
                    }
                }
            }
        }

        /// <summary>
        /// Парсинг описания формата представления (масштабирования) параметра
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static XmlFormatMeasure ParseParameterFormat(XmlReader reader)
        {
            XmlFormatMeasure result = null;

            // Returns null unless the reader is on a ParameterFormat start tag.
            if (reader.IsStartElement("ParameterFormat"))
            {
                var nodeName = reader.Name;
                result = new XmlFormatMeasure();
                // Moves onto the first child; each child element names a property of
                // XmlFormatMeasure and holds its value as text, and the loop ends once the reader
                // reaches the ParameterFormat end tag.
                reader.Read();

                while (reader.Name != nodeName)
                {
                    var name = reader.Name;
                    // ReadElementContentAsObject also moves past the element, which is what
                    // advances this loop.
                    var atrValue = reader.ReadElementContentAsObject();
                    // Every child name must match a public property of XmlFormatMeasure, since
                    // GetProperty returns null otherwise and the next line then fails.
                    var prop = result.GetType().GetProperty(name);
                    var t = prop.PropertyType;
                    var underlyingType = Nullable.GetUnderlyingType(t);
                    var type = underlyingType ?? t;

                    // Nullable properties are set through their underlying type, e.g. text "2" for
                    // an int? property becomes the int 2 via Convert.ChangeType.
                    prop.SetValue(result, Convert.ChangeType(atrValue, type), null);
                }
            }

            return result;
        }

        /// <summary>
        /// Парсинг категории Параметры
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="configuration"></param>
        /// <param name="group"></param>
        public static void ParsePropertyCategory(XmlReader reader, ModuleConfiguration configuration, XmlParameterGroup group)
        {
            // Continues while on any start tag or on a node not named PropertyCategory, so it ends
            // at the end tag of the category being parsed; nested categories are consumed by the
            // recursive call below and never end this loop early.
            while (reader.Read() && (reader.IsStartElement() || reader.Name != "PropertyCategory"))
            {
                if (reader.IsStartElement())
                {
                    switch (reader.Name)
                    {
                        case "PropertyCategory":

                            // SkipGlobalCommands, DisplayMode, TableView, SplitColumnsView,
                            // PCVisible and PrivateVisibleOnly are required, as are
                            // PrivateWriteAccess and Refresh unless the parent already has them
                            // set; Boolean.Parse and Enum.Parse throw on a missing value, and enum
                            // names match ignoring case.
                            var newGroup = new XmlParameterGroup
                            {
                                FirmWareAvailabilityChecker = new AvailabilityChecker(reader.GetAttribute("FirmWareVisibility")),
                                Name = reader.GetAttribute("Title"),
                                Tag = reader.GetAttribute("Tag"),
                                SkipGlobalCommands = Boolean.Parse(reader.GetAttribute("SkipGlobalCommands")),
                                DisplayMode = (EDisplayMode)Enum.Parse(typeof(EDisplayMode), reader.GetAttribute("DisplayMode"), true),
                                GuiPluginName = reader.GetAttribute("GuiNode"),
                                TableView = (ETableView)Enum.Parse(typeof(ETableView), reader.GetAttribute("TableView"), true)
                            };

                            string splitColumnsNumberAttrValue = reader.GetAttribute("SplitColumnsNumber");
                            // An empty or whitespace SplitColumnsNumber or ColumnWidth means no
                            // value (null) rather than zero.
                            newGroup.SplitColumnsNumber = !String.IsNullOrWhiteSpace(splitColumnsNumberAttrValue)
                                                              ? (int?)Int32.Parse(splitColumnsNumberAttrValue)
                                                              : null;

                            string columnWidthAttrValue = reader.GetAttribute("ColumnWidth");
                            newGroup.ColumnWidth = !String.IsNullOrWhiteSpace(columnWidthAttrValue)
                                                              ? (int?)Int32.Parse(columnWidthAttrValue)
                                                              : null;


                            newGroup.SplitColumnsView = (ESplitColumnsView)Enum.Parse(typeof(ESplitColumnsView), reader.GetAttribute("SplitColumnsView"), true);

                            var isVisible = Boolean.Parse(reader.GetAttribute("PCVisible"));

                            // Private write access and refreshing are inherited: a parent with
                            // true forces true without reading the attribute; otherwise the
                            // child's own attribute decides.
                            newGroup.IsPrivateWriteAccess = group.IsPrivateWriteAccess ? group.IsPrivateWriteAccess : Boolean.Parse(reader.GetAttribute("PrivateWriteAccess"));
                            newGroup.IsPrivateVisibleOnly = Boolean.Parse(reader.GetAttribute("PrivateVisibleOnly"));
                            newGroup.IsRefreshing = group.IsRefreshing ? group.IsRefreshing : Boolean.Parse(reader.GetAttribute("Refresh"));

                            if (newGroup.IsPrivateWriteAccess)
                            {
                                foreach (var parameter in newGroup.Parameters.Cast<XmlParameter>())
                                    parameter.IsPrivateWriteAccess = true;
                            }

                            // A category with PCVisible false is still parsed below so the reader
                            // skips its content, but it is never attached to the tree.
                            if (isVisible)
                                group.InternalChildGroups.Add(newGroup);

                            // Recursion fills the new group and returns with the reader on this
                            // category's end tag.
                            ParsePropertyCategory(reader, configuration, newGroup);

                            // Runs after the recursion because only then do the group and its
                            // subgroups hold their parameters.
                            if (newGroup.IsRefreshing)
                                InheritRefreshingParams(newGroup);

                            break;

                        // Tables, structs, arrays and commands directly inside a category add to
                        // this group or to child groups they create.
                        case "PropertyTable":
                            ParseTable(reader, configuration, group);
                            break;

                        case "PropertyStruct":
                            ParseStruct(reader, configuration, group, false);
                            break;

                        case "PropertyArray":
                            ParseArray(reader, configuration, group);
                            break;

                        case "Commands":
                            ParseCommands(reader, configuration, group);
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Marks every parameter of the group and of all nested groups, at any depth, as
        /// refreshing; Cast throws if a parameter is not an XmlParameter.
        /// </summary>
        public static void InheritRefreshingParams(IParameterGroup group)
        {
            foreach (XmlParameter parameter in group.Parameters.Cast<XmlParameter>())
            {
                parameter.IsRefreshing = true;
            }

            foreach (var innerGroup in group.ChildGroups)
                InheritRefreshingParams(innerGroup);
        }

        /// <summary>
        /// Парсинг блока таблицы
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="configuration"></param>
        /// <param name="group"></param>
        public static void ParseTable(XmlReader reader, ModuleConfiguration configuration, XmlParameterGroup group)
        {
            // Does nothing unless the reader is on a PropertyTable start tag.
            if (!reader.IsStartElement("PropertyTable"))
                return;

            var title = reader.GetAttribute("Title");
            var tableTag = reader.GetAttribute("Tag");
            var guiNode = reader.GetAttribute("GuiNode");

            // TableView, SplitColumnsView and Refresh are required attributes; the enums parse
            // ignoring case.
            var tableView = (ETableView)Enum.Parse(typeof(ETableView), reader.GetAttribute("TableView"), true);
            var columnsNumberAttrValue = reader.GetAttribute("SplitColumnsNumber");
            int? splitColumnsNumber = !String.IsNullOrWhiteSpace(columnsNumberAttrValue) ? (int?)Int32.Parse(columnsNumberAttrValue) : null;
            ESplitColumnsView splitColumnsView = (ESplitColumnsView)Enum.Parse(typeof(ESplitColumnsView), reader.GetAttribute("SplitColumnsView"), true);

            var columnWidthAttrValue = reader.GetAttribute("ColumnWidth");
            var columnWidth = !String.IsNullOrWhiteSpace(columnWidthAttrValue) ? (int?)Int32.Parse(columnWidthAttrValue) : null;

            var firmwareVisibility = reader.GetAttribute("FirmWareVisibility");
            var refreshing = Boolean.Parse(reader.GetAttribute("Refresh"));

            XmlParameterGroup tableGroup;

            // A table without a Title adds its column groups straight into the enclosing group;
            // with a Title it gets its own child group that copies the parent's DisplayMode and
            // Address.
            if (String.IsNullOrEmpty(title))
            {
                tableGroup = group;
            }
            else
            {
                tableGroup = new XmlParameterGroup
                {
                    Name = title,
                    FirmWareAvailabilityChecker = new AvailabilityChecker(firmwareVisibility),
                    DisplayMode = group.DisplayMode,
                    Tag = tableTag,
                    IsRefreshing = refreshing,
                    GuiPluginName = guiNode,
                    TableView = tableView,
                    SplitColumnsNumber = splitColumnsNumber,
                    ColumnWidth = columnWidth,
                    SplitColumnsView = splitColumnsView
                };

                if (group.Address != null)
                    tableGroup.Address = group.Address;

                group.InternalChildGroups.Add(tableGroup);
            }

            var columnsNames = new List<string>();
            var columnsTags = new List<string>();
            var columnsOffsets = new List<ushort>();

            //Колонки таблицы
            while (reader.Read() && reader.Name != "StructItem")
            {
                // Every node read before the StructItem is taken as a column, so columns are
                // expected as consecutive empty elements, each with ColumnName, Tag and an Address
                // that becomes the column's offset, e.g. Address "0x20" gives 32.
                columnsNames.Add(reader.GetAttribute("ColumnName"));
                columnsTags.Add(reader.GetAttribute("Tag"));
                columnsOffsets.Add((ushort)ParseHexOrDecValue(reader.GetAttribute(XmlConstants.Address)));
            }

            // Without a StructItem no column groups are made; a titled table keeps its empty child
            // group.
            if (!reader.IsStartElement("StructItem"))
                return;

            // Parsed as a template, so ParseStruct returns the group without attaching it; its
            // Address already includes the enclosing group's Address.
            var groupTemplate = ParseStruct(reader, configuration, group, true);

            // One id per table: every column copy below shares this new NTableLastId value.
            configuration.NTableLastId++;
            for (var i = 0; i < columnsNames.Count; i++)
            {
                // Set before cloning so the tag prefix below uses this column's tag.
                currentColumn = columnsTags[i];
                // Each column is a full copy of the template with the column offset added to its
                // group and register addresses, e.g. a template register at 100 with column offset
                // 32 becomes 132 in the copy.
                var newStruct = CloneStruct(configuration, groupTemplate, columnsOffsets[i]);
                newStruct.Tag = columnsTags[i];
                newStruct.IsRefreshing = refreshing;
                newStruct.Name = columnsNames[i];
                newStruct.TableId = configuration.NTableLastId;
                newStruct.FirmWareAvailabilityChecker = new AvailabilityChecker(firmwareVisibility);
                // Tags are prefixed with the column tag only for plugin-only display or when a
                // GuiNode is given, e.g. column Ch1 and parameter Gain give Ch1.Gain; refreshing
                // then follows the table group for every parameter of the copy at any depth.
                if (tableGroup.DisplayMode == EDisplayMode.PluginOnly || guiNode != null)
                    foreach (var parameter in GetAllParameters(newStruct))
                    {
                        (parameter as XmlParameter).Tag = currentColumn + "." + parameter.Tag;
                        (parameter as XmlParameter).IsRefreshing = tableGroup.IsRefreshing;
                    }

                tableGroup.InternalChildGroups.Add(newStruct);
            }
        }

        /// <summary>
        /// Flattens the group tree depth-first into a new list, each group's own parameters before
        /// those of its children.
        /// </summary>
        private static IEnumerable<IParameter> GetAllParameters(IParameterGroup group)
        {
            var parameters = new List<IParameter>();
            PullParametersFromGroup(group, parameters);

            return parameters;
        }

        /// <summary>
        /// Парсинг разделителя параметров
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="group"></param>
        public static void ParseSeparator(XmlReader reader, XmlParameterGroup group)
        {
            // Only the latest separator is kept on the group; ParseParameter copies its header
            // onto each parameter parsed afterwards in that group.
            var header = reader.GetAttribute("Header");
            var firmwareVisibility = reader.GetAttribute("FirmWareVisibility");
            var separator = new Separator
            {
                GroupName = header,                 
                FirmWareAvailabilityChecker = new AvailabilityChecker(firmwareVisibility)
            };

            group.LastSeparator = separator;
        }

        /// <summary>
        /// Рекурсивный сбор параметров группы, включая вложенные группы
        /// </summary>
        /// <param name="group"></param>
        /// <param name="parameters"></param>
        private static void PullParametersFromGroup(IParameterGroup group, List<IParameter> parameters)
        {
            parameters.AddRange(group.Parameters);

            foreach (var innerGroup in group.ChildGroups)
                PullParametersFromGroup(innerGroup, parameters);
        }

        /// <summary>
        /// Парсинг отдельного параметра
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="configuration"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        public static XmlParameter ParseParameter(XmlReader reader, ModuleConfiguration configuration, XmlParameterGroup group)
        {
            XmlParameter result = null;

            // Visible is required; false returns null at once and leaves the reader on the Item,
            // so the caller's loop passes over its children. Refresh, ImmediateWrite and
            // PrivateWriteAccess are required as well.
            if (reader.IsStartElement() && Boolean.Parse(reader.GetAttribute("Visible")))
            {
                var refreshing = Boolean.Parse(reader.GetAttribute("Refresh"));
                var immediateWrite = Boolean.Parse(reader.GetAttribute("ImmediateWrite"));
                var privateWriteAccess = Boolean.Parse(reader.GetAttribute("PrivateWriteAccess"));
                var firmWareVisibility = reader.GetAttribute("FirmWareVisibility");

                // Формат представления параметра
                IFormatMeasure formatValue = null;

                // A Format reference must name a ParameterFormat parsed earlier, otherwise the
                // method throws.
                if (reader.MoveToAttribute("Format"))
                {
                    var formatName = reader.Value;
                    if (!configuration.InternalFormatMeasuresDict.ContainsKey(formatName))
                        throw new InvalidOperationException("Формат '" + formatName + "' не объявлен");
                    formatValue = configuration.InternalFormatMeasuresDict[formatName];
                }

                // Имя параметра
                reader.ReadToFollowing("Name");
                // Name is required and an optional Tag must follow it directly; the element after
                // these carries the register attributes read next.
                var name = reader.ReadElementString("Name");

                // Тег
                string tag = null;
                if (reader.IsStartElement("Tag"))
                    tag = reader.ReadElementString("Tag");

                // Адрес
                var addressStr = reader.GetAttribute(XmlConstants.Address);

                if (string.IsNullOrEmpty(addressStr))
                    throw new InvalidOperationException("Не задан адрес регистра");

                bool use_Hex;
                // Address may be decimal or 0x hex and use_Hex records which, so
                // GetAddressAsString can later print it in the same base.
                int registerAddress = ParseHexOrDecValue(addressStr, out use_Hex);

                if (group.Address.HasValue)
                {
                    registerAddress += group.Address ?? 0;
                }

                // Значение
                var valueStr = reader.GetAttribute(XmlConstants.Value);

                // AccessMode must name an ERegisterAccessMode member exactly; the parse is
                // case-sensitive.
                var accessMode = (ERegisterAccessMode)Enum.Parse(typeof(ERegisterAccessMode), reader.GetAttribute(XmlConstants.AccessMode));
                var offset = ParseHexOrDecValue(reader.GetAttribute(XmlConstants.Offset));
                // Offset is required. The group Address is added before scaling and Offset after,
                // e.g. Address "0x10" in a group at 4 with Offset "1" gives (16 + 4) ×
                // AddressMultiplicator + 1.
                registerAddress = registerAddress * XmlConstants.AddressMultiplicator + offset;

                // Тип данных
                var dataTypeName = reader.GetAttribute("Type");

                // Type must name a data type declared in the DataTypes section, and its byte
                // length becomes the register size.
                if (!configuration.InternalDataTypesDict.ContainsKey(dataTypeName))
                    throw new InvalidOperationException("Тип данных '" + dataTypeName + "' не объявлен");

                var dataType = configuration.InternalDataTypesDict[dataTypeName];
                var byteLength = dataType.GetByteLength();

                string description = null;
                string additionalInfo = null;

                // Steps to the node after the register element so optional Description and
                // AdditionalInfo can follow; AdditionalInfo is kept as raw inner XML.
                reader.Read();
                if (reader.IsStartElement("Description"))
                    description = reader.ReadElementString("Description");

                if (reader.IsStartElement("AdditionalInfo"))
                    additionalInfo = reader.ReadInnerXml();
                
                result = new XmlParameter
                {
                    Name = name,
                    Tag = tag,
                    Register = new XmlRegister(registerAddress, use_Hex, byteLength, accessMode),
                    Format = formatValue,
                    FirmWareAvailabilityChecker = new AvailabilityChecker(firmWareVisibility),
                    DataType = dataType,
                    AdditionalInfo = additionalInfo,
                    Description = description,
                    IsRefreshing = refreshing,
                    IsPrivateWriteAccess = privateWriteAccess,
                    ImmediateWrite = immediateWrite
                };

                object value;
                // A Value attribute that parses under the data type and format seeds both the
                // module and current value; an empty or unparsable one leaves them unset.
                if (!string.IsNullOrEmpty(valueStr) && result.DataType.TryParse(valueStr, result.Format, out value))
                {
                    result.ModuleValue = value;
                    result.CurrentValue = value;
                }

                // Проверяем, а вдруг, это логический параметр аварий или номер модуля
                var trimmedUppedTag = tag?.Trim(' ').ToUpper();

                // Tags are compared trimmed of spaces and upper-cased, e.g. " alarm " becomes
                // "ALARM"; the alarm-logic tag name is used as is, so it matches only if stored
                // already trimmed and upper-case, while the module-number name is normalised the
                // same way. A later match replaces an earlier one.
                if (trimmedUppedTag == configuration.InternalAlarmLogicTagName)
                    configuration.InternalAlarmLogicParameter = result;

                if (trimmedUppedTag == configuration.InternalModuleNumberTagName.Trim(' ').ToUpper())
                    configuration.InternalModuleNumberParameter = result;

                // Takes the separator recorded on the group at this moment, so a parameter gets
                // the most recent Separator before it.
                if (group.LastSeparator != null)
                    result.SeparatorGroupName = group.LastSeparator.GroupName;
            }

            return result;
        }

        /// <summary>
        /// Реализация клонирования групп в таблице
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="groupTemplate"></param>
        /// <param name="uOffset"></param>
        /// <returns></returns>
        public static XmlParameterGroup CloneStruct(ModuleConfiguration configuration, XmlParameterGroup groupTemplate, ushort uOffset)
        {
            // Copies name, tag, availability checker, Length and refreshing; layout settings such
            // as GuiPluginName, TableView and the column options are not carried over.
            var group = new XmlParameterGroup
            {
                Name = groupTemplate.Name,
                Tag = groupTemplate.Tag,
                SkipGlobalCommands = groupTemplate.SkipGlobalCommands,
                FirmWareAvailabilityChecker = groupTemplate.FirmWareAvailabilityChecker
            };

            if (groupTemplate.Address != null)
            {
                // Convert.ToUInt16 throws OverflowException when the shifted address exceeds
                // 65535.
                group.Address = Convert.ToUInt16(groupTemplate.Address + uOffset);
                group.AddressUseHex = groupTemplate.AddressUseHex;
            }

            if (groupTemplate.Length != null)
                group.Length = groupTemplate.Length;

            group.IsRefreshing = groupTemplate.IsRefreshing;

            // Parameters are new objects with shifted registers, but DataType, Format and the
            // availability checker are the same references the template holds.
            for (var i = 0; i < groupTemplate.InternalParameters.Count; i++)
            {
                var param = groupTemplate.InternalParameters[i];
                var newParam = new XmlParameter
                {
                    Name = param.Name,
                    Tag = param.Tag,
                    Description = param.Description,
                    Register = new XmlRegister(Convert.ToInt32(param.Register.Address + uOffset), param.Register.AddressUseHex, param.Register.Size, param.Register.AccessMode),
                    AdditionalInfo = param.AdditionalInfo,
                    IsRefreshing = param.IsRefreshing,
                    DataType = param.DataType,
                    FirmWareAvailabilityChecker = param.FirmWareAvailabilityChecker,
                    Format = param.Format,
                    SeparatorGroupName = param.SeparatorGroupName,
                    ImmediateWrite = param.ImmediateWrite,
                    IsPrivateWriteAccess = param.IsPrivateWriteAccess
                };
                group.InternalParameters.Add(newParam);
            }

            // Child groups are cloned recursively with the same offset, so the whole subtree moves
            // together.
            foreach (var innerGroup in groupTemplate.InternalChildGroups)
                group.InternalChildGroups.Add(CloneStruct(configuration, innerGroup, uOffset));

            return group;
        }

        /// <summary>
        /// Парсинг структуры параметров
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="configuration"></param>
        /// <param name="groupRoot"></param>
        /// <param name="isTemplate"></param>
        /// <returns>Возвращает разобранную группу параметров</returns>
        public static XmlParameterGroup ParseStruct(XmlReader reader, ModuleConfiguration configuration, XmlParameterGroup groupRoot, bool isTemplate)
        {
            XmlParameterGroup group = null;

            // Returns null when the reader is not on a start tag; otherwise the element's own name
            // marks where reading stops, so PropertyStruct, StructItem and others all work.
            if (reader.IsStartElement())
            {
                var nodeName = reader.Name;
                group = new XmlParameterGroup
                {
                    Name = reader.GetAttribute("Title"), 
                    Tag = reader.GetAttribute("Tag"),
                    FirmWareAvailabilityChecker = new AvailabilityChecker(reader.GetAttribute("FirmWareVisibility"))
                };

                if (reader.MoveToAttribute(XmlConstants.Address))
                {
                    bool use_Hex;
                    // use_Hex keeps whether the Address was written in hex.
                    group.Address = ParseHexOrDecValue(reader.Value, out use_Hex);
                    group.AddressUseHex = use_Hex;
                }

                if (reader.MoveToAttribute("Length"))
                    group.Length = ParseHexOrDecValue(reader.Value);


                // Addresses accumulate down the tree: own Address 0x20 under a root at 100 gives
                // 132; without its own Address the struct takes the root's; with no root Address
                // its own value stays.
                if (groupRoot.Address != null)
                    group.Address = group.Address != null && groupRoot.Address != null ? group.Address + groupRoot.Address : groupRoot.Address;

                group.GuiPluginName = reader.GetAttribute("GuiNode");
                // TableView is required here too; Enum.Parse throws on a missing value.
                group.TableView = (ETableView)Enum.Parse(typeof(ETableView), reader.GetAttribute("TableView"), true);
                
                var columnsNumberAttrValue = reader.GetAttribute("SplitColumnsNumber");
                group.SplitColumnsNumber = String.IsNullOrWhiteSpace(columnsNumberAttrValue) ? (int?) null : Int32.Parse(columnsNumberAttrValue);

                var columnWidthAttrValue = reader.GetAttribute("ColumnWidth");
                group.ColumnWidth = String.IsNullOrWhiteSpace(columnWidthAttrValue) ? (int?) null : Int32.Parse(columnWidthAttrValue);

                // Refreshing, private write access and the current separator are inherited from
                // the root so the parameters inside see them.
                group.IsRefreshing = groupRoot.IsRefreshing;
                group.IsPrivateWriteAccess = groupRoot.IsPrivateWriteAccess;
                group.LastSeparator = groupRoot.LastSeparator;

                // Stops at the end tag named like this struct; a nested StructItem is consumed by
                // its recursive call and never ends this loop early.
                while (reader.Read() && (reader.IsStartElement() || reader.Name != nodeName))
                {
                    if (reader.IsStartElement())
                    {
                        switch (reader.Name)
                        {
                            case "Item":
                                {
                                    var parameter = ParseParameter(reader, configuration, group);

                                    if (parameter != null)
                                    {
                                        group.InternalParameters.Add(parameter);

                                        // The group's private write access overrides the
                                        // parameter's own attribute, but only towards true.
                                        if (group.IsPrivateWriteAccess)
                                            parameter.IsPrivateWriteAccess = true;
                                    }
                                }
                                break;

                            case "ArrayItem":
                                ParseArray(reader, configuration, group);
                                break;

                            case "StructItem":

                                //Баг 28495: сбрасывается значение разделителя после запроса структуры
                                group.LastSeparator = null;
                                // Clearing first keeps both the nested struct and the parameters
                                // that follow it here from inheriting the earlier separator.
                                ParseStruct(reader, configuration, group, false);
                                break;

                            case "Separator":
                                ParseSeparator(reader, group);
                                break;

                            default:
                                break;
                        }
                    }
                }

                // A template stays detached for the caller to copy. Otherwise a titled struct
                // becomes a child group, and an untitled one is dissolved: its parameters and
                // child groups move into the root and its own Tag and other settings are dropped.
                if (!isTemplate)
                {
                    if (!string.IsNullOrEmpty(group.Name))
                    {
                        groupRoot.InternalChildGroups.Add(group);
                    }
                    else
                    {
                        foreach (var param in group.InternalParameters)
                            groupRoot.InternalParameters.Add(param);

                        foreach (var innerGroup in group.InternalChildGroups)
                            groupRoot.InternalChildGroups.Add(innerGroup);
                    }
                }
            }

            return group;
        }

        public static int ParseHexOrDecValue(string sourceValue, out bool use_Hex)
        {
            use_Hex = false;

            try
            {

                // Only a leading 0x or 0X selects hex, e.g. "0x1A" gives 26 with use_Hex true and
                // "26" gives 26 with use_Hex false; null input throws at ToUpper, and any parse
                // error propagates.
                var upperValue = sourceValue.ToUpper();

                if (upperValue.StartsWith("0X"))
                {
                    use_Hex = true;
                    return int.Parse(upperValue.Replace("0X", ""), System.Globalization.NumberStyles.AllowHexSpecifier);
                }
                else
                    return
                        int.Parse(sourceValue);
            }
            catch
            {
                throw;
            }

        }

        public static int ParseHexOrDecValue(string sourceValue)
        {
            try
            {
                // Same rules without reporting the base: "0x10" gives 16, "10" gives 10.
                var upperValue = sourceValue.ToUpper();

                if (upperValue.StartsWith("0X"))
                    return int.Parse(upperValue.Replace("0X", ""), System.Globalization.NumberStyles.AllowHexSpecifier);
                else
                    return
                        int.Parse(sourceValue);
            }
            catch
            {
                throw;
            }

        }
        public static int ParseHexValue(string sourceValue)
        {
            // Always reads hex, with or without a 0x prefix: "10" and "0x10" both give 16; null or
            // empty gives 0.
            if (string.IsNullOrEmpty(sourceValue)) return 0;
            else
                return int.Parse(sourceValue.ToUpper().Replace("0X", ""), System.Globalization.NumberStyles.AllowHexSpecifier);
        }

        public static string GetAddressAsString(int register, bool use_hex = false)
        {
            // Reverses the scaling done in ParseParameter: integer division by
            // AddressMultiplicator drops any Offset smaller than the multiplier, and hex output is
            // upper-case with a 0x prefix, e.g. cell 26 prints as 0x1A.
            int cellAddress =
                register / XmlConstants.AddressMultiplicator;

            if (use_hex)
                return "0x" + cellAddress.ToString("X");
            else
                return cellAddress.ToString();
        }

        public static string GetAddressAsString(IRegister register)
        {
            // Same conversion, taking the base from the register's AddressUseHex flag set when its
            // address was parsed.
            int cellAddress =
                register.Address / XmlConstants.AddressMultiplicator;

            if (register.AddressUseHex)
                return "0x" + cellAddress.ToString("X");
            else
                return cellAddress.ToString();
        }

        /// <summary>
        /// Парсинг массива
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="configuration"></param>
        /// <param name="group"></param>
        public static void ParseArray(XmlReader reader, ModuleConfiguration configuration, XmlParameterGroup group)
        {
            //Генерируем копию со смещённым адресом
            uint length = (uint)ParseHexOrDecValue(reader.GetAttribute("Length"));
            // Length, StartIndex and Step are required; element i is labelled i × Step +
            // StartIndex, e.g. StartIndex 1 and Step 2 give 1, 3, 5.
            var start = ParseHexOrDecValue(reader.GetAttribute("StartIndex"));
            var step = ParseHexOrDecValue(reader.GetAttribute("Step"));
            var title = reader.GetAttribute("Title");
            var tag = reader.GetAttribute("Tag");
            var firmWareVisibility = reader.GetAttribute("FirmWareVisibility");

            XmlParameterGroup newGroup;
            List<XmlParameter> collection;

            // An untitled array adds its items straight to the enclosing group; a titled one gets
            // a child group inheriting the parent's Address and refreshing.
            if (string.IsNullOrEmpty(title))
            {
                newGroup = group;
                collection = group.InternalParameters;
            }
            else
            {
                newGroup = new XmlParameterGroup
                {
                    Name = title, 
                    Tag = tag,
                    FirmWareAvailabilityChecker = new AvailabilityChecker(firmWareVisibility)
                };

                if (group.Address != null)
                    newGroup.Address = group.Address;

                newGroup.IsRefreshing = group.IsRefreshing;

                collection = newGroup.InternalParameters;
                group.InternalChildGroups.Add(newGroup);
            }

            // The node read next must be a single Item or StructItem; anything else adds nothing.
            reader.Read();

            switch (reader.Name)
            {
                case "Item":
                    {
                        // The template parameter is parsed against newGroup so its address
                        // includes that group's Address, but only its copies below are added; an
                        // invisible Item yields null and the array adds nothing.
                        var parameter = ParseParameter(reader, configuration, newGroup);

                        if (parameter == null)
                            break;

                        //Исправление бага 28688: портятся теги дочерних параметров PrivateWriteAccess
                        // Так как если в массив добавить тег PrivateWriteAccess, полученный из родительской группы,
                        // то все параметры будут являтся PrivateWriteAccess, что является неверным
                        // Однако, код не убран, если где то группы имеют тег, а параметры в них PrivateWriteAccess = false, что есть неверно.
                        if (group.IsPrivateWriteAccess && ProgramAccessLevel.IsProtected)
                            parameter.IsPrivateWriteAccess = true;
                        
                        //Размер псевдонима типа данных - размер элементов массива в регистрах
                        int DTypeReg = parameter.DataType.GetByteLength();

                        //Дублируем параметр
                        for (int i = 0; i < length; i++)
                        {
                            // Copy i sits i × the data type's byte length past the template
                            // register and takes that length as its size, e.g. byte length 2 gives
                            // A, A+2, A+4. Name and Tag are format strings filled with the label,
                            // so "Channel {0}" becomes "Channel 1"; a null Tag makes string.Format
                            // throw.
                            var newParam = new XmlParameter
                                {
                                    Name = string.Format(parameter.Name, i * step + start),
                                    Tag = string.Format(parameter.Tag, i * step + start),
                                    Register = new XmlRegister(Convert.ToInt32(parameter.Register.Address + i * DTypeReg),
                                                               parameter.Register.AddressUseHex, DTypeReg,
                                                               parameter.Register.AccessMode),
                                    Format = parameter.Format,
                                    FirmWareAvailabilityChecker = parameter.FirmWareAvailabilityChecker,
                                    DataType = parameter.DataType,
                                    AdditionalInfo = parameter.AdditionalInfo,
                                    Description = parameter.Description,
                                    IsRefreshing = parameter.IsRefreshing,
                                    SeparatorGroupName = parameter.SeparatorGroupName,
                                    ImmediateWrite = parameter.ImmediateWrite,
                                    IsPrivateWriteAccess = parameter.IsPrivateWriteAccess
                                };

                            collection.Add(newParam);
                        }
                    }
                    break;

                case "StructItem":
                    {
                        // The element struct is parsed as a detached template under newGroup, so
                        // its Address includes the array's Address.
                        var templateStruct = ParseStruct(reader, configuration, newGroup, isTemplate: true);

                        // Генерация параметров массива на основе структуры (или кластера LabView)
                        // Если массив без имени, то добавляются параметры массива непосредственно в группу, в которой он был объявлен (без создания ещё одной промежуточной группы).
                        if (string.IsNullOrEmpty(templateStruct.Name))
                        {
                            // Untitled elements flatten into the collection; each element's copies
                            // of the template parameters move on by templateStruct.Length, e.g.
                            // Length 8 gives offsets 0, 8, 16.
                            ushort offset = 0;

                            for (var i = 0; i < length; ++i)
                            {
                                foreach (var param in templateStruct.Parameters.Select(paramTemplate => new XmlParameter
                                    {
                                        Name = string.Format(paramTemplate.Name, i*step + start),
                                        Tag = string.Format(paramTemplate.Tag, i*step + start),
                                        Register = new XmlRegister(Convert.ToInt32(paramTemplate.Register.Address + offset), 
                                                                   paramTemplate.Register.AddressUseHex, 
                                                                   paramTemplate.Register.Size, 
                                                                   paramTemplate.Register.AccessMode),
                                        Format = paramTemplate.Format,
                                        FirmWareAvailabilityChecker = paramTemplate.FirmWareAvailabilityChecker,
                                        DataType = paramTemplate.DataType,
                                        Description = paramTemplate.Description,
                                        AdditionalInfo = paramTemplate.AdditionalInfo,
                                        IsRefreshing = paramTemplate.IsRefreshing,
                                        SeparatorGroupName = paramTemplate.SeparatorGroupName,
                                        ImmediateWrite = paramTemplate.ImmediateWrite,
                                        IsPrivateWriteAccess = paramTemplate.IsPrivateWriteAccess
                                    }))
                                {
                                    collection.Add(param);
                                }

                                offset = Convert.ToUInt16(offset + templateStruct.Length);
                            }
                        }
                        else
                        {
                            // Добавление новой группы
                            ++configuration.NTableLastId;
                            // Titled elements each become a child group, and all of them share one
                            // new TableId from NTableLastId, as table columns do.
                            ushort offset = 0;

                            for (var i = 0; i < length; ++i)
                            {
                                // The struct Title and Tag are format strings too, e.g. "Slot {0}"
                                // with label 3 gives "Slot 3".
                                var childGroup = new XmlParameterGroup { Name = string.Format(templateStruct.Name, i*step + start) };

                                if (!string.IsNullOrEmpty(templateStruct.Tag))
                                    childGroup.Tag = string.Format(templateStruct.Tag, i * step + start);

                                // Размер элементов массива тоже может быть кратен ячейке
                                if (templateStruct.Length != null)
                                    childGroup.Length = templateStruct.Length;

                                // Group address and parameter registers shift by the same offset,
                                // which advances only when the template has a Length; without it
                                // every element keeps offset 0.
                                if (templateStruct.Address != null)
                                    childGroup.Address = Convert.ToUInt16(templateStruct.Address + offset);

                                childGroup.IsRefreshing = templateStruct.IsRefreshing;

                                childGroup.SkipGlobalCommands = templateStruct.SkipGlobalCommands;
                                childGroup.FirmWareAvailabilityChecker = templateStruct.FirmWareAvailabilityChecker;

                                foreach (var paramTemplate in templateStruct.Parameters)
                                {
                                    var param = new XmlParameter
                                    {
                                        Name = string.Format(paramTemplate.Name, i * step + start),
                                        Tag = string.Format(paramTemplate.Tag, i * step + start),
                                        Register = new XmlRegister(Convert.ToInt32(paramTemplate.Register.Address + offset), paramTemplate.Register.AddressUseHex, paramTemplate.Register.Size, paramTemplate.Register.AccessMode),
                                        Format = paramTemplate.Format,
                                        FirmWareAvailabilityChecker = paramTemplate.FirmWareAvailabilityChecker,
                                        DataType = paramTemplate.DataType,
                                        Description = paramTemplate.Description
                                    };
                                    param.AdditionalInfo = paramTemplate.AdditionalInfo;
                                    param.IsRefreshing = paramTemplate.IsRefreshing;
                                    param.SeparatorGroupName = paramTemplate.SeparatorGroupName;
                                    param.ImmediateWrite = paramTemplate.ImmediateWrite;
                                    param.IsPrivateWriteAccess = paramTemplate.IsPrivateWriteAccess;

                                    childGroup.InternalParameters.Add(param);
                                }

                                childGroup.TableId = configuration.NTableLastId;
                                newGroup.InternalChildGroups.Add(childGroup);

                                if (templateStruct.Length != null)
                                    offset = Convert.ToUInt16(offset + templateStruct.Length);                                
                            }

                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Turns a hex code of up to four digits into one UTF-16 character by decoding the ushort's
        /// BitConverter bytes with Encoding.Unicode, so on a little-endian host "41" yields the
        /// character with code 0x41. Null, empty or non-hex input gives null, as does any
        /// exception.
        /// </summary>
        private static string StringToUnicode(string code)
        {
            try
            {
                if (!String.IsNullOrEmpty(code))
                {
                    ushort number;
                    if (UInt16.TryParse(code, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out number))
                    {
                        var bytes = BitConverter.GetBytes(number);
                        return System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length);
                    }
                }
            }
            catch
            {
            }
            return null;

        }
        /// <summary>
        /// Парсинг команд
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="configuration"></param>
        /// <param name="group"></param>
        public static void ParseCommands(XmlReader reader, ModuleConfiguration configuration, XmlParameterGroup group)
        {
            // Reads until the Commands end tag and ignores every node that is not a Command start
            // tag.
            while (reader.Read() && reader.Name != "Commands")
            {
                if (!reader.IsStartElement("Command"))
                    continue;

                // Visible, PrivateVisibleOnly, ResetInterval and Notify are required;
                // IsRequiresConfirmation is optional, and a missing or unparsable value counts as
                // false.
                var visible = Boolean.Parse(reader.GetAttribute("Visible"));
                var privateVisibleOnly = Boolean.Parse(reader.GetAttribute("PrivateVisibleOnly"));
                var resetInterval = ushort.Parse(reader.GetAttribute("ResetInterval"));
                var firmwareVisibility = reader.GetAttribute("FirmWareVisibility");
                var notify = Boolean.Parse(reader.GetAttribute("Notify"));

                bool isRequiresConfirmation;
                if (!Boolean.TryParse(reader.GetAttribute("IsRequiresConfirmation"), out isRequiresConfirmation))
                    isRequiresConfirmation = false;

                // Child order matters: Name, then optional Tag, Symbol and ButtonText in that
                // order, then the element with Address and Type, then Code and an optional
                // NeedAlarmLock.
                reader.ReadToFollowing("Name");
                var name = reader.ReadElementString("Name");

                var tag = reader.IsStartElement("Tag") ? reader.ReadElementString("Tag") : null;
                var symbol = reader.IsStartElement("Symbol") ? reader.ReadElementString("Symbol") : null;
                // Symbol holds a hex character code, converted here to the character itself; an
                // unusable code leaves null.
                symbol = StringToUnicode(symbol);

                var btnText = reader.IsStartElement("ButtonText") ? reader.ReadElementString("ButtonText") : null;

                var addressStr = reader.GetAttribute(XmlConstants.Address);

                bool use_Hex;
                var registerAddress = ParseHexOrDecValue(addressStr, out use_Hex);
                // Commands have no Offset: the address is only scaled by AddressMultiplicator.
                registerAddress = registerAddress*XmlConstants.AddressMultiplicator;

                // Type must be a declared data type; the dictionary indexer throws
                // KeyNotFoundException otherwise.
                IDataType type = configuration.InternalDataTypesDict[reader.GetAttribute("Type")];

                var byteLength = configuration.InternalDataTypesDict[reader.GetAttribute("Type")].GetByteLength();

                reader.ReadToFollowing("Code");
                // Code is always read as hex, e.g. "10" or "0x10" gives 16, and that number is
                // then parsed as text by the command's data type.
                var code = reader.ReadElementString("Code");

                // ReadElementContentAsBoolean expects XML Schema boolean text such as true, false,
                // 1 or 0.
                bool needAlarmLock = reader.IsStartElement("NeedAlarmLock") ? reader.ReadElementContentAsBoolean() : false;
                      
                //При записи значения в регистр не делаем перевод из кода в адрес         
                var register = new XmlRegister(registerAddress, use_Hex, byteLength, ERegisterAccessMode.WriteOnly);

                var command = new XmlModuleCommand
                {
                    Name = name,
                    Tag = tag,
                    Symbol = symbol,
                    ButtonText = btnText,
                    NeedAlarmLock = needAlarmLock,
                    IsVisible = visible,
                    DataType = type,
                    Register = register,                    
                    IsPrivateVisibleOnly = privateVisibleOnly,
                    //Преобразование строкового значения в соответствии с типом данных
                    Code = type.Parse(ParseHexValue(code).ToString(), null),
                    ResetInterval = resetInterval,
                    FirmWareAvailabilityChecker = new AvailabilityChecker(firmwareVisibility)
                };

                // Runs once Code and Register are both set on the command.
                command.CommitCodeToRegister();
                command.IsRequiresConfirmation = isRequiresConfirmation;
                command.Notify = notify;

                group.InternalCommands.Add(command);

                // Every command joins the group, but only tagged ones enter the configuration-wide
                // dictionary, where a repeated tag throws.
                if (!String.IsNullOrEmpty(command.Tag))
                {
                    if (configuration.InternalModuleCommandsDict.ContainsKey(command.Tag))
                        throw new InvalidOperationException("Команда с тегом '" + command.Tag + "' уже существует");

                    configuration.InternalModuleCommandsDict.Add(command.Tag, command);
                }

            }
        }

        /// <summary>
        /// Парсинг описаний групп параметров для сохранения в сеанс
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="configuration"></param>
        public static void ParseSavingGroups(XmlReader reader, ModuleConfiguration configuration)
        {
            while (reader.Read() && reader.Name != "SavingGroups")
            {
                // Each SavingGroup yields its Name and the list of CategoryTag texts inside it;
                // the element's own name serves as the stop marker below.
                if (!reader.IsStartElement("SavingGroup"))
                    continue;

                var saveName = reader.GetAttribute("Name");
                var rootNodeName = reader.Name;

                reader.ReadToFollowing("CategoryTag");

                var groups = new List<string>();

                // ReadElementString moves past each tag, so the loop ends when the reader reaches
                // the SavingGroup end tag; tags are expected as consecutive elements with nothing
                // between them.
                while (reader.Name != rootNodeName)
                {
                    var tag = reader.ReadElementString("CategoryTag");
                    groups.Add(tag);
                }

                configuration.InternalSavingGroups.Add(new XmlSavingGroupInfo(saveName, groups));
            }
        }

        public static void ParseReportLayout(XmlReader reader, ModuleConfiguration configuration)
        {
            // Needs the reader on a ReportLayout start tag with at least one CategoryPath inside,
            // otherwise nothing is added; paths are resolved against
            // configuration.ParametersGroup, so the group tree must already be built.
            if (!reader.IsStartElement("ReportLayout") || !reader.ReadToFollowing("CategoryPath"))
                return;

            while (reader.Name != "ReportLayout")
            {
                try
                {
                    // Each path is a dot-separated chain of group tags, e.g. "Main.Network"
                    // becomes ["Main", "Network"] and is searched from index 0; matching
                    // XmlParameterGroups are appended to the report groups.
                    var groupNamesPath = reader.ReadElementString("CategoryPath").Split('.');
                    var groups = configuration.ParametersGroup.FindParameterGroupsByTagPath(groupNamesPath, 0);

                    if (groups != null)
                    {
                        foreach (var xmlParameterGroup in groups.OfType<XmlParameterGroup>())
                        {
                            configuration.InternalReportGroups.Add(xmlParameterGroup);
                        }
                    }
                }
                catch
                {
                    // Any failure ends the method quietly, keeping the groups added so far.
                    return;
                }
            }
        }
    }
}
