/*
 * Carries a communicator name and its settings string as plain settable properties.
 */
using PrineFen.Interfaces.Configurations;

namespace PrineFen.XmlModuleConfigurationsProvider
{
    public class XmlCommunicationInfo : ICommunicationInfo
    {
        public string CommunicatorName { get; set; }
        public string Settings { get; set; }
    }
}
