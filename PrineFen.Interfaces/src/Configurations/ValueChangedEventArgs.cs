using System;

namespace PrineFen.Interfaces.Configurations
{
    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(object moduleValue, object currentValue, bool isModuleValueChanged, bool isCurrentValueChanged)
        {
            ModuleValue = moduleValue;
            CurrentValue = currentValue;
            IsModuleValueChanged = isModuleValueChanged;
            IsCurrentValueChanged = isCurrentValueChanged;
        }


        /// <summary>
        /// Было ли изменить значение модуля
        /// </summary>
        public bool IsModuleValueChanged { get; }

        /// <summary>
        /// Было ли изменено установленное значение
        /// </summary>
        public bool IsCurrentValueChanged { get; }

        /// <summary>
        /// Значение считанное из модуля.
        /// </summary>
        public object ModuleValue { get; }

        /// <summary>
        /// Значение, которое будет записываться в модуль
        /// </summary>
        public object CurrentValue { get; }
    }
}
