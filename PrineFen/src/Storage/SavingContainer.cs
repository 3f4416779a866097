/*
 * XML-serializable snapshot of a module's settings grouped by name, like the address-based
 * container but with each parameter a tag plus a value of any type and no address. The model is
 * written as the ModuleType element, and the get-only lists are created in the constructors so the
 * serializer can fill them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PrineFen.Storage {
    [Serializable] 
    public class SavingContainer : ISavingContainer {
        public SavingContainer(string strModuleType) {
            Model = strModuleType;
            GroupNames = new List<string>();
            SavingGroups = new List<SavingGroup>();
        }

        /// <summary>
        /// Parameterless constructor needed by XmlSerializer; it starts with an empty model and
        /// empty lists.
        /// </summary>
        public SavingContainer() {
            Model = "";
            GroupNames = new List<string>();
            SavingGroups = new List<SavingGroup>();
        }

		public List<SavingGroup> SavingGroups { get; }

        [XmlElement("ModuleType")]
        public string Model { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Kept apart from SavingGroups; this class does not keep the two in step.
        /// </summary>
        public List<string> GroupNames { get; }
        public string Version { get; set; }

        [Serializable]
        public class TagValuePair {
            public TagValuePair() {}

            public TagValuePair(string tag, object value) {
                Tag = tag;
                Value = value;
            }

            [XmlAttribute("Tag")]
            public string Tag { get; set; }
            /// <summary>
            /// Typed as object, so XmlSerializer records the runtime type of each value in the
            /// element it writes.
            /// </summary>
            public object Value { get; set; }
        }

        [Serializable]
        public class SavingGroup {
            public SavingGroup() {
                GroupName = "";
                Parameters = new List<TagValuePair>();
            }

            [XmlAttribute]
            public string GroupName { get; set; }

            /// <summary>
            /// Written as a Parameters element with one Parameter child per pair.
            /// </summary>
            [XmlArray("Parameters")]
            [XmlArrayItem("Parameter")]
            public List<TagValuePair> Parameters { get; }
        }
    }
}
