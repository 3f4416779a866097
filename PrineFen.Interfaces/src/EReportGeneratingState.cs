/*
 * Final outcome of generating a report: success, error or cancellation.
 */
namespace PrineFen.Interfaces
{
    public enum EReportGeneratingState
    {
        Success,
        Error,
        Cancel
    }
}
