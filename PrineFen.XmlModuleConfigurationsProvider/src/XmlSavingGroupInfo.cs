/*
 * Names a saving group and its tag paths; with no list, TagPaths stays null, and a list that is
 * given is held by reference.
 */
using System.Collections.Generic;
using PrineFen.Interfaces;

namespace PrineFen.XmlModuleConfigurationsProvider
{
    public class XmlSavingGroupInfo : ISavingGroupInfo
    {
        public XmlSavingGroupInfo(string name, List<string> groupTags = null)
        {
            Name = name;
            if (groupTags == null) return;

            TagPaths = groupTags;
        }
        
        public string Name { get; }
        public IEnumerable<string> TagPaths { get; }
    }
}
