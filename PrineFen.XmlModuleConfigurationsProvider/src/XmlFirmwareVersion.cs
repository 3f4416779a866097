/*
 * Immutable title and version pair; the ushort argument widens to double, so Version is always a
 * whole number from 0 to 65535.
 */
using PrineFen.Interfaces.Configurations;

namespace PrineFen.XmlModuleConfigurationsProvider
{
    public class XmlFirmwareVersion : IVersion
    {
        public string Title { get; }
        public double Version { get; }

        public XmlFirmwareVersion(string title, ushort version)
        {
            Title = title;
            Version = version;
        }
    }
}
