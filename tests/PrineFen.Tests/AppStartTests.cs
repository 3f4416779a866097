using System;
using PrineFen.Interfaces.Configurations;
using PrineFen.Interfaces.ModuleScanner;
using PrineFen.Interfaces.Plugins;
using Xunit;

namespace PrineFen.Tests
{
    public class AppStartTests
    {
        // The program finds its configuration provider by scanning its own folder (ModuleLayoutsProvidersViewModel.cs:43);
        // the instances must be of the types the program already uses (XmlConfigurationsStorage.cs:205 casts, ReportGenerator.cs:28 tests with "is"),
        // not of a second copy of the same assembly.
        [Fact]
        public void ScanOfTheProgramFolderGivesInstancesOfTheLoadedTypes()
        {
            var found = InstanceFromDllCreator<ICommunicationInfo>.GetInstancesFromFile(AppContext.BaseDirectory);

            Assert.Contains(found, x => x.GetType() == typeof(CommunicationInfo));
        }
    }
}
