/*
 * Holds the outcome of a successful save: the file name and the list of groups written, kept as
 * the same list reference passed in.
 */
using System.Collections.Generic;
using PrineFen.Interfaces;

namespace PrineFen.Storage
{
    public class SuccessSettingsSavedInfo
    {
        public SuccessSettingsSavedInfo(string fileName, List<ISavingGroupInfo> savedGroupInfos)
        {
            FileName = fileName;
            SavedGroupInfos = savedGroupInfos;
        }

        public string FileName { get; set; }
        public List<ISavingGroupInfo> SavedGroupInfos { get; set; }

    }
}
