/*
 * Holds the module debugger view model passed in through the constructor.
 */
namespace PrineFen.ViewModel
{
    public class ParametersDebuggerConnectionTools
    {
        public ParametersDebuggerConnectionTools(ModuleDebuggerViewModel debuggerViewModel)
        {
            DebuggerViewModel = debuggerViewModel;
        }
        public ModuleDebuggerViewModel DebuggerViewModel { get; set; }
    }
}
