/*
 * Bundles several per-parameter undo commands into one ISimpleCommand. Undo and Redo both run the
 * stored commands in the same list order. The list passed in is kept by reference, not copied.
 */
using System.Collections.Generic;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.ViewModel
{
    public class ParametersUndoCommand : ISimpleCommand
    {
        private readonly List<ParameterUndoCommand> parameterCommands;

        public ParametersUndoCommand(List<ParameterUndoCommand> parameter)
        {
            parameterCommands = parameter;
        }

        public void Undo()
        {
            parameterCommands.ForEach(x=>x.Undo());
        }

        public void Redo()
        {
            parameterCommands.ForEach(x => x.Redo());
        }
    }
}
