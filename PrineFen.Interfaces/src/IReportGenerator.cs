/*
 * Builds a report from a layout and parameter groups, returning a trackable state.
 */
namespace PrineFen.Interfaces
{
    using PrineFen.Interfaces.Configurations;
    using System.Collections.Generic;

    public interface IReportGenerator
    {
        IReportGenerateState Generate(IModuleLayout configuration, IEnumerable<IParameterGroup> groups);
    }
}
