/*
 * Holds a group name with an availability checker, both settable without checks.
 */
using PrineFen.Interfaces;

namespace PrineFen.XmlModuleConfigurationsProvider
{
    public class Separator
    {
        public string GroupName { get; set; }
        public IAvailabilityChecker FirmWareAvailabilityChecker { get; set; }
    }
}
