/*
 * XML-serializable snapshot of a module's settings in which every parameter is a tag, an address
 * and a value, all stored as strings in attributes. The container holds the module model, written
 * as the ModuleType element, a version, a comment, a list of group names and the groups
 * themselves, each group owning its parameter list. The list properties are get-only, so
 * XmlSerializer fills the lists the constructors create rather than replacing them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PrineFen.Storage {
    [Serializable]
    public class SavingContainerForAddress : ISavingContainer {
        private string m_strComment;
        private string m_strModel;

        /// <summary>
        /// Parameterless constructor required by XmlSerializer; it must create the get-only lists
        /// or deserialization has nothing to fill.
        /// </summary>
        public SavingContainerForAddress() {
            m_strModel = "";
            GroupNames = new List<string>();
            SavingGroups = new List<SavingGroupForAddress>();
        }

        public SavingContainerForAddress(string strModuleType) {
            m_strModel = strModuleType;
            GroupNames = new List<string>();
            SavingGroups = new List<SavingGroupForAddress>();
        }

		/// <summary>
		/// Get-only, so callers and the serializer add groups to this list in place.
		/// </summary>
		public List<SavingGroupForAddress> SavingGroups { get; }

        [XmlElement("ModuleType")]
        public string Model
        {
            get { return m_strModel; }
            set { m_strModel = value; }
        }

        [XmlElement("Version")]
        public string Version { get; set; }

        public string Comment
        {
            get { return m_strComment; }
            set { m_strComment = value; }
        }
        /// <summary>
        /// A separate list from SavingGroups; nothing in this class keeps the two in step.
        /// </summary>
        public List<string> GroupNames { get; }

        [Serializable]
        public class TagValuePairForAddress {
            private string address;
            private string m_oValue;
            private string tag;

            /// <summary>
            /// Needed by XmlSerializer, which then sets the three attributes through the
            /// properties.
            /// </summary>
            public TagValuePairForAddress() {}

            public TagValuePairForAddress(string Tag, string Address, string oValue) {
                tag = Tag;
                address = Address;
                m_oValue = oValue;
            }

            [XmlAttribute("Tag")]
            public string Tag {
                get { return tag; }
                set { tag = value; }
            }

            [XmlAttribute("Address")]
            public string Address {
                get { return address; }
                set { address = value; }
            }

            /// <summary>
            /// Holds the value as a string, written as the BinaryValue attribute.
            /// </summary>
            [XmlAttribute("BinaryValue")]
            public string Value {
                get { return m_oValue; }
                set { m_oValue = value; }
            }
        }

        [Serializable]
        public class SavingGroupForAddress {
            private string m_strGroupName;

            public SavingGroupForAddress() {
                m_strGroupName = "";
                Parameters = new List<TagValuePairForAddress>();
            }

            [XmlAttribute]
            public string GroupName {
                get { return m_strGroupName; }
                set { m_strGroupName = value; }
            }

            /// <summary>
            /// Serialized as a Parameters element with one Parameter child per pair.
            /// </summary>
            [XmlArray("Parameters")]
            [XmlArrayItem("Parameter")]
            public List<TagValuePairForAddress> Parameters { get; }
        }
    }
}
