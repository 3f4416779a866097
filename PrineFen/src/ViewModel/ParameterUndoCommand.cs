/*
 * Records one change of a parameter's value as an undo step that holds the old and new values.
 * Undo and Redo both select the owning group, write their stored value back and refresh the
 * editor.
 */
namespace PrineFen.ViewModel
{
	public class ParameterUndoCommand : ISimpleCommand
	{
		readonly ParameterViewModel _parameter;
		readonly object _undoValue;
		readonly object _redoValue;

		public ParameterUndoCommand(ParameterViewModel parameter, object undoValue, object redoValue)
		{
			_parameter = parameter;
			_undoValue = undoValue;
			_redoValue = redoValue;
		}

		public void Undo()
		{ 
			_parameter.GroupViewModel.IsSelected = true;
			_parameter.Parameter.CurrentValue = _undoValue;
			_parameter.UpdateValueEditor();
		}

		public void Redo()
		{
			_parameter.GroupViewModel.IsSelected = true;
			_parameter.Parameter.CurrentValue = _redoValue;
			_parameter.UpdateValueEditor();
		}
	}
}
