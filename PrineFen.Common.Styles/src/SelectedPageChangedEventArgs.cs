/*
 * The enum names the three wizard moves. The event args carry the wizard, the move kind, the
 * current and target tab indices, and a writable Canceled flag that a handler sets to stop the
 * move.
 */
using System;

namespace PrineFen.Common.Styles
{
    public enum EMovePageIndexType
    {
        Previous, Next, Finish
    }

    public class SelectedPageChangedEventArgs : EventArgs
    {
        public SelectedPageChangedEventArgs( Wizard wizard, EMovePageIndexType movePageIndexType, int oldValue, int newValue ) 
        {
            Wizard = wizard;
            NewIndex = newValue;
            OldIndex = oldValue;
            MovePageIndexType = movePageIndexType;
        }

        public Wizard Wizard { get; }

        public int NewIndex { get; }

        public int OldIndex { get; }

        public bool Canceled { get; set; }

        public EMovePageIndexType MovePageIndexType { get; }
    }
}
