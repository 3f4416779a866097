/*
 * Check takes a numeric firmware version, such as IVersion.Version, and answers availability.
 */
namespace PrineFen.Interfaces
{
    public interface IAvailabilityChecker
    {
        bool Check(double version);
    }
}
