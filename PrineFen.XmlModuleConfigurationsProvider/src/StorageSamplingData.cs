/*
 * Holds a comment, a version string and a list of group names, with no checks.
 */
using System.Collections.Generic;

namespace PrineFen.XmlModuleConfigurationsProvider
{
    public class StorageSamplingData
    {
        public string Comment { get; set; }
        public string Version { get; set; }
        public List<string> GroupNames { get; set; }
    }
}
