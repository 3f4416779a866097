/*
 * Compares the parameters and commands that a module layout gives for two firmware versions.
 * SetConfiguration must supply the layout before Compare is called. Compare filters the layout for
 * each version and flattens each parameter group into lists. It then records removed, added and
 * changed items in one FirmwareVersionsCompareResult. Parameters are matched by a six-field key,
 * and commands are matched by Equals.
 */
using System;
using System.Collections.Generic;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.ConfigurationFirmwareVersionsComparer
{
    public class FirmwareVersionsComparer
    {
        private IModuleLayout moduleLayout;

        public void SetConfiguration(IModuleLayout configuration)
        {
            // Compare throws InvalidOperationException until this has been called with a non-null
            // layout.
            moduleLayout = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public FirmwareVersionsCompareResult Compare(IVersion oldVersion, IVersion newVersion)
        {
            if (oldVersion == null)
                throw new ArgumentNullException(nameof(oldVersion));
            if (newVersion == null)
                throw new ArgumentNullException(nameof(newVersion));

            if (moduleLayout == null)
                throw new InvalidOperationException("IModuleConfiguration was not set");


            var oldConfigurationVersionParams = moduleLayout.FilterByFirmwareVersion(oldVersion);
            var newConfigurationVersionParams = moduleLayout.FilterByFirmwareVersion(newVersion);

            // A version with no parameter group is treated as having no parameters, so every item
            // of the other version shows up as only in that version.
            var oldParameters = oldConfigurationVersionParams.ParametersGroup?.GetAllParametersFromParameterGroup() ?? new List<IParameter>();
            var newParameters = newConfigurationVersionParams.ParametersGroup?.GetAllParametersFromParameterGroup() ?? new List<IParameter>();


            var compareResult = new FirmwareVersionsCompareResult(oldVersion, newVersion);

            FillParametersChanges(oldParameters, newParameters, compareResult);


            FillCommandsChanges(oldConfigurationVersionParams.ParametersGroup?.GetAllCommandsFromParameterGroup() ?? new List<IModuleCommand>(),
                newConfigurationVersionParams.ParametersGroup?.GetAllCommandsFromParameterGroup() ?? new List<IModuleCommand>(), compareResult);


            return compareResult;
        }

        private static void FillCommandsChanges(List<IModuleCommand> oldVersionCommands, List<IModuleCommand> newVersionCommands,
            FirmwareVersionsCompareResult ret)
        {
            foreach (var oldVersionCommand in oldVersionCommands)
            {
                // Commands matched by Equals are treated as unchanged and go into neither list;
                // only commands missing from the other side are recorded.
                var newVersionCommand = newVersionCommands.Find(x => x.Equals(oldVersionCommand));
                if (newVersionCommand == null)
                    ret.OldCommands.Add(oldVersionCommand);
            }

            foreach (var newVersionCommand in newVersionCommands)
            {
                var oldVersionCommand = oldVersionCommands.Find(x => x.Equals(newVersionCommand));
                if (oldVersionCommand == null)
                    ret.NewCommands.Add(newVersionCommand);
            }
        }

        private static void FillParametersChanges(List<IParameter> oldVersionParameters, List<IParameter> newVersionParameters, FirmwareVersionsCompareResult ret)
        {

            foreach (var oldVersionParameter in oldVersionParameters)
            {
                // A parameter counts as the same in both versions when its tags path, name, tag,
                // register address, register size and base data type all match. Finer data type
                // differences are left to the check below.
                var newVersionParameter = newVersionParameters.Find(x =>
                    x.TagsPath == oldVersionParameter.TagsPath &&
                    x.Name == oldVersionParameter.Name &&
                    x.Tag == oldVersionParameter.Tag &&
                    x.Register.Address == oldVersionParameter.Register.Address &&
                    x.Register.Size == oldVersionParameter.Register.Size &&
                    x.DataType.GetBaseType() == oldVersionParameter.DataType.GetBaseType());
                if (newVersionParameter == null)
                    ret.OldParameters.Add(oldVersionParameter);
                else if (!newVersionParameter.DataType.IsEqualByVersion(ret.OldVersion, ret.NewVersion))
                    ret.ChangedParameters.Add(newVersionParameter);
            }

            // This second pass only finds additions, because changed parameters were already
            // recorded during the first pass.
            foreach (var newVersionParameter in newVersionParameters)
            {
                var oldVersionParameter = oldVersionParameters.Find(x =>
                    x.TagsPath == newVersionParameter.TagsPath &&
                    x.Name == newVersionParameter.Name &&
                    x.Tag == newVersionParameter.Tag &&
                    x.Register.Address == newVersionParameter.Register.Address &&
                    x.Register.Size == newVersionParameter.Register.Size &&
                    x.DataType.GetBaseType() == newVersionParameter.DataType.GetBaseType());
                if (oldVersionParameter == null)
                    ret.NewParameters.Add(newVersionParameter);
            }
        }
    }

    /// <summary>
    /// Lte and Gte include the threshold, while Lt and Gt exclude it.
    /// </summary>
    public enum CompareOperator
    {
        Lte,
        Lt,
        Gte,
        Gt
    }
}
