/*
 * Describes a container with model, version and comment text, plus a getter-only list of group
 * names.
 */
using System.Collections.Generic;

namespace PrineFen.XmlModuleConfigurationsProvider
{
    public interface ISavingContainer
    {
        string Model { get; set; }
        string Version { get; set; }
        string Comment { get; set; }

        List<string> GroupNames { get; }
    }
}
