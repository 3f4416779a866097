/*
 * Named set of tag paths chosen for saving to and loading from file.
 */
namespace PrineFen.Interfaces
{
    using System.Collections.Generic;

    public interface ISavingGroupInfo
    {
        string Name { get; }

        IEnumerable<string> TagPaths { get; }
    }
}
