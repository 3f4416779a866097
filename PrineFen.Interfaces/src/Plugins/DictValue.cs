/*
 * Wraps one value of type T; every assignment raises PropertyChanged for Value and then calls the
 * optional callback, even when the new value equals the old one.
 */
using System;

using PrineFen.Common.MVVM;

namespace PrineFen.Interfaces.Plugins
{
    /// <summary>
    /// Значение в словаре
    /// </summary>
    public class DictValue<T> : ViewModelBase
    {
        private readonly Action valueChanged;
        private T value;

        public DictValue(Action valueChanged)
        {
            this.valueChanged = valueChanged;
        }

        public DictValue() { }

        public T Value
        {
            get { return value; }
            set
            {
                this.value = value;
                RaisePropertyChanged(nameof(Value));
                valueChanged?.Invoke();
            }
        }
    }      
}
