/*
 * Holds the parameter analysis view model passed to the constructor; the public setter lets
 * callers replace it later.
 */
namespace PrineFen.ViewModel
{
    public class ParameterAnalysisConnectionTools
    {
        public ParameterAnalysisConnectionTools(ParameterAnalysisViewModel parameterAnalysisViewModel)
        {
            this.ParameterAnalysisViewModel = parameterAnalysisViewModel;
        }

        public ParameterAnalysisViewModel ParameterAnalysisViewModel { get; set; }
    }
}
