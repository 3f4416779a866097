/*
 * Holds the outcome of one comparison between two versions. Its lists start empty and are filled
 * by FirmwareVersionsComparer. The Old lists hold items found only in the old version, and the New
 * lists hold items found only in the new version.
 */
using System.Collections.Generic;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.ConfigurationFirmwareVersionsComparer
{
    public class FirmwareVersionsCompareResult
    {
        public FirmwareVersionsCompareResult(IVersion oldVersion, IVersion newVersion)
        {
            OldVersion = oldVersion;
            NewVersion = newVersion;
            NewParameters = new List<IParameter>();
            OldParameters = new List<IParameter>();
            ChangedParameters = new List<IParameter>();
            OldCommands = new List<IModuleCommand>();
            NewCommands = new List<IModuleCommand>();
        }

        public IVersion OldVersion { get; }
        public IVersion NewVersion { get; }
        public List<IParameter> NewParameters { get; }
        public List<IParameter> OldParameters { get; }
        /// <summary>
        /// Holds the new-version instance of each parameter that exists in both versions but whose
        /// data type differs between them.
        /// </summary>
        public List<IParameter> ChangedParameters { get; }
        public List<IModuleCommand> NewCommands { get; }
        public List<IModuleCommand> OldCommands { get; }
    }
}
