/*
 * Carries the string a cell value editor passes to ValueChanged subscribers; the value is fixed at
 * construction.
 */
using System;

namespace PrineFen.Interfaces.Plugins
{
    public class CellValueEditorValueChangedEventArgs : EventArgs
    {
        public CellValueEditorValueChangedEventArgs(string stringValue)
        {
            StringValue = stringValue;
        }

        /// <summary>
        /// Строковое значение
        /// </summary>
        public string StringValue { get; }
    }
}
