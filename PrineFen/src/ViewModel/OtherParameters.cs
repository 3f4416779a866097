/*
 * Describes a saving group named from a resource string that lists no tag paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineFen.ViewModel
{
    public class OtherParameters : Interfaces.ISavingGroupInfo
    {
        /// <summary>
        /// Name reads this field on each access, so reassigning it changes Name.
        /// </summary>
        public static String OtherParametersSavingGroupName = Properties.Resources.OtherParameters;


        public string Name
        {
            get { return OtherParametersSavingGroupName; }
        }
        public IEnumerable<String> TagPaths
        {
            get
            {
                return Enumerable.Empty<String>();
            }
        }
    }
}
