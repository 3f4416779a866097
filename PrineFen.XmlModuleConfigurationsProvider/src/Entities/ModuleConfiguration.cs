/*
 * Holds one module layout read from XML and exposes it through IModuleLayout as read-only views
 * over internal fields that other code in this assembly fills. FilterByFirmwareVersion builds a
 * new layout for a single firmware version. It shares the dictionaries, lists and module info by
 * reference, and it rebuilds the parameter group tree, the command dictionary and the report
 * groups through the firmware availability checkers. Commands and report groups survive only if
 * their tag path still exists in the filtered parameter tree, so the root group must be filtered
 * first. IsLockedAlarmLogic derives a tri-state flag from the alarm logic parameter's module
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.XmlModuleConfigurationsProvider.Entities
{
    public class ModuleConfiguration : IModuleLayout
    {
        internal int NTableLastId { get; set; } = 0;
        internal readonly string InternalAlarmLogicTagName = "LOGICOFFUSER";
        internal List<ICommunicationInfo> InternalCommunications = new List<ICommunicationInfo>();
        /// <summary>
        /// SortedDictionary keeps entries ordered by key, so DataTypes enumerates in key order.
        /// </summary>
        internal SortedDictionary<string, IDataType> InternalDataTypesDict = new SortedDictionary<string, IDataType>();
        internal List<XmlFirmwareVersion> InternalFirmwareVersions = new List<XmlFirmwareVersion>();
        internal SortedDictionary<string, IFormatMeasure> InternalFormatMeasuresDict = new SortedDictionary<string, IFormatMeasure>();
        /// <summary>
        /// Filtering adds commands keyed by their Tag, so ModuleCommands yields them in tag order,
        /// and Dictionary.Add throws on a duplicate tag.
        /// </summary>
        internal SortedDictionary<string, IModuleCommand> InternalModuleCommandsDict = new SortedDictionary<string, IModuleCommand>();
        internal XmlModuleConfigurationInfo InternalModuleInfo = new XmlModuleConfigurationInfo();
        internal XmlParameterGroup InternalParameterGroup = new XmlParameterGroup();
        internal int InternalRefreshPeriod = 1000;
        internal List<XmlParameterGroup> InternalReportGroups = new List<XmlParameterGroup>();

        internal List<XmlSavingGroupInfo> InternalSavingGroups = new List<XmlSavingGroupInfo>();
        /// <summary>
        /// These five fields have no initializer and stay null until set, so ModuleNumberParameter,
        /// AlarmLogicParameter and FirmwareParameters can return null.
        /// </summary>
        internal XmlParameter InternalAlarmLogicParameter;
        internal List<XmlParameter> InternalFirmwareParameter;
        internal string InternalFirmwareTagName;
        internal XmlParameter InternalModuleNumberParameter;
        internal string InternalModuleNumberTagName;


        public IEnumerable<ICommunicationInfo> Communications => InternalCommunications;
        public IEnumerable<IVersion> FirmwareVersions => InternalFirmwareVersions;
        public IParameterGroup ParametersGroup => InternalParameterGroup;
        public IEnumerable<IParameterGroup> ReportGroups => InternalReportGroups;
        public IEnumerable<ISavingGroupInfo> SavingGroups => InternalSavingGroups;
        public IEnumerable<IModuleCommand> ModuleCommands => InternalModuleCommandsDict.Values;

        public IModuleLayoutInfo ModuleInfo => InternalModuleInfo;

        public IParameter ModuleNumberParameter => InternalModuleNumberParameter;
        public IParameter AlarmLogicParameter => InternalAlarmLogicParameter;

        public IEnumerable<IParameter> FirmwareParameters => InternalFirmwareParameter;

        public int RefreshPeriod => InternalRefreshPeriod;
        /// <summary>
        /// Unlike RefreshPeriod, this can be set publicly; FilterByFirmwareVersion carries it into
        /// the new layout.
        /// </summary>
        public int TestConnectionPeriod { get; set; } = 2000;

        /// <summary>
        /// The result is a new object, but most of its collections and data types are the same
        /// instances as this layout's, so later changes to one are seen through the other.
        /// </summary>
        public IModuleLayout FilterByFirmwareVersion(IVersion version)
        {
            if (version == null) throw new ArgumentNullException(nameof(version));
            // The new instance starts with its own empty parameter group, command dictionary and
            // report group list from the field initializers; only those are filled below.
            var ret = new ModuleConfiguration
            {
                InternalDataTypesDict = InternalDataTypesDict,
                InternalFormatMeasuresDict = InternalFormatMeasuresDict,
                InternalRefreshPeriod = InternalRefreshPeriod,
                TestConnectionPeriod = TestConnectionPeriod,

                InternalModuleInfo = InternalModuleInfo
            };
            ret.InternalFormatMeasuresDict = InternalFormatMeasuresDict;
            // Firmware versions, communications and firmware parameters are shared as the same
            // list objects, without version filtering.
            ret.InternalFirmwareVersions = InternalFirmwareVersions;
            ret.InternalCommunications = InternalCommunications;
            ret.InternalFirmwareParameter = InternalFirmwareParameter;

            // Each of these is null when the source parameter is null or its checker rejects the
            // version.
            ret.InternalAlarmLogicParameter = FilterParameter(version, InternalAlarmLogicParameter);
            ret.InternalModuleNumberParameter = FilterParameter(version, InternalModuleNumberParameter);

            // When the root group fails the version check, ParametersGroup becomes null, and the
            // null checks below then drop every command and every report group.
            if (!FilterByVersionParametersGroup(version, InternalParameterGroup, ret.InternalParameterGroup))
                ret.InternalParameterGroup = null;

            // Every value in the command dictionary must be an XmlModuleCommand, or the cast
            // throws. A command is kept only if it passes the version check and its TagsPath is
            // found in the filtered root group.
            foreach (var command in InternalModuleCommandsDict.Values.Select(command => FilterCommand(version, (XmlModuleCommand)command)).Where(filteredCommand => filteredCommand != null).Where(filteredCommand => ret.ParametersGroup != null && ret.ParametersGroup.ParameterGroupIsContainsObjectWithTag(filteredCommand.TagsPath)))
                ret.InternalModuleCommandsDict.Add(command.Tag, command);


            // Each source report group is copied into a fresh XmlParameterGroup. It is kept only
            // when its TagsPath exists in the filtered root and its own subtree passes the version
            // check.
            foreach (var reportGroup in
                from src in InternalReportGroups
                let dest = new XmlParameterGroup()
                where ret.ParametersGroup != null && ret.ParametersGroup.ParameterGroupIsContainsObjectWithTag(src.TagsPath) &&
                      FilterByVersionParametersGroup(version, src, dest)
                select dest)
            {
                XmlConfigurationsProvider.CountCharacters(reportGroup);
                ret.InternalReportGroups.Add(reportGroup);
            }

            // Saving groups are shared as-is; they are not checked against the version or the
            // filtered tree.
            ret.InternalSavingGroups = InternalSavingGroups;

            return ret;
        }

        /// <summary>
        /// Only the exact strings "1" and "0" map to true and false. For example, "01", an empty
        /// string or a missing parameter all give null.
        /// </summary>
        public bool? IsLockedAlarmLogic
        {
            get
            {
                if (AlarmLogicParameter?.ModuleValue == null) return null;
                switch (AlarmLogicParameter.ModuleValue.ToString())
                {
                    case "1":
                        return true;
                    case "0":
                        return false;
                    default:
                        return null;
                }
            }
        }


        public IDictionary<string, IDataType> DataTypes => InternalDataTypesDict;
        public IDictionary<string, IFormatMeasure> FormatMeasures => InternalFormatMeasuresDict;

        /// <summary>
        /// Returns null when the checker rejects the version. Otherwise it calls FilterByVersion on
        /// the data type and returns the same command instance, not a copy.
        /// </summary>
        private static XmlModuleCommand FilterCommand(IVersion version, XmlModuleCommand command)
        {
            if (!command.FirmWareAvailabilityChecker.Check(version.Version))
                return null;
            command.DataType.FilterByVersion(version);
            return command;
        }

        /// <summary>
        /// A null parameter gives null. A kept parameter is the same instance as the source, with
        /// FilterByVersion already called on its data type.
        /// </summary>
        private static XmlParameter FilterParameter(IVersion version, XmlParameter parameter)
        {
            if (parameter == null || !parameter.FirmWareAvailabilityChecker.Check(version.Version)) return null;
            parameter.DataType.FilterByVersion(version);
            return parameter;
        }


        /// <summary>
        /// Recursively copies sourceGroup into destinationGroup for one version and returns whether
        /// the group is available. On false, destinationGroup is left untouched, and the caller
        /// discards it.
        /// </summary>
        private static bool FilterByVersionParametersGroup(
            IVersion version,
            XmlParameterGroup sourceGroup,
            XmlParameterGroup destinationGroup)
        {
            // A group with no checker counts as unavailable, so it and its whole subtree are
            // dropped.
            if (sourceGroup.FirmWareAvailabilityChecker == null ||
                !sourceGroup.FirmWareAvailabilityChecker.Check(version.Version))
                return false;

            destinationGroup.Address = sourceGroup.Address;
            destinationGroup.Description = sourceGroup.Description;
            destinationGroup.DisplayMode = sourceGroup.DisplayMode;
            destinationGroup.FirmWareAvailabilityChecker = sourceGroup.FirmWareAvailabilityChecker;
            destinationGroup.Tag = sourceGroup.Tag;
            // The parent reference is copied from the source, so a rebuilt child points at the
            // source tree's parent group, not at the new destination group.
            destinationGroup.InternalParentGroup = sourceGroup.InternalParentGroup;
            destinationGroup.Name = sourceGroup.Name;
            destinationGroup.Length = sourceGroup.Length;
            destinationGroup.IsRefreshing = sourceGroup.IsRefreshing;
            destinationGroup.IsPrivateWriteAccess = sourceGroup.IsPrivateWriteAccess;
            destinationGroup.IsPrivateVisibleOnly = sourceGroup.IsPrivateVisibleOnly;
            destinationGroup.GuiPluginName = sourceGroup.GuiPluginName;
            destinationGroup.TableView = sourceGroup.TableView;
            destinationGroup.SplitColumnsNumber = sourceGroup.SplitColumnsNumber;
            destinationGroup.ColumnWidth = sourceGroup.ColumnWidth;
            destinationGroup.SplitColumnsView = sourceGroup.SplitColumnsView;
            destinationGroup.TagsPath = sourceGroup.TagsPath;
            destinationGroup.RowNumber = sourceGroup.RowNumber;
            destinationGroup.TableId = sourceGroup.TableId;
            destinationGroup.LevelNumber = sourceGroup.LevelNumber;
            destinationGroup.SkipGlobalCommands = sourceGroup.SkipGlobalCommands;

            // Parameters and commands that pass their own checks are added by reference, in source
            // order.
            foreach (var param in sourceGroup.InternalParameters
                .Select(sourceParameter => FilterParameter(version, sourceParameter))
                .Where(filteredParam => filteredParam != null))
                destinationGroup.InternalParameters.Add(param);

            foreach (var command in sourceGroup.InternalCommands
                .Select(sourceCommand => FilterCommand(version, sourceCommand))
                .Where(filteredCommand => filteredCommand != null))
                destinationGroup.InternalCommands.Add(command);

            // Each child group is rebuilt through this same method. A child that fails its check
            // drops its entire subtree, even if its descendants would pass on their own.
            foreach (var childGroup in from src in sourceGroup.InternalChildGroups
                let dest = new XmlParameterGroup()
                where FilterByVersionParametersGroup(version, src, dest)
                select dest)
                destinationGroup.InternalChildGroups.Add(childGroup);
            return true;
        }
    }
}
