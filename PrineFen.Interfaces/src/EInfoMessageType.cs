/*
 * Three severity levels for an informational message: info, warning, error.
 */
namespace PrineFen.Interfaces
{
    public enum EInfoMessageType
    {
        Info,
        Warning,
        Error
    }
}
