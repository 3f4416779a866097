/*
 * Holds one module parameter with two values: ModuleValue, decoded from the register whenever the
 * register reports new content, and CurrentValue, encoded back into the same register bytes when
 * set. Every change to either value raises ModuleValueOrCurrentValueChanged. Parameters sharing a
 * register and data type can be linked, so that a new CurrentValue on one is copied to the other.
 */
using System;
using System.Collections.Generic;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.XmlModuleConfigurationsProvider
{
    public class XmlParameter : IParameter, ICloneable
    {
        /// <summary>
        /// Derived rather than stored: a parameter is reporting exactly when it is not refreshing.
        /// </summary>
        public bool IsReporting => !IsRefreshing;

        public string Name { get; set; }
        public string Tag { get; set; }
        public string Description { get; set; }

        private IRegister register;
        public IRegister Register
        {
            get => register;
            // Moves the content subscription from the old register to the new one, so only the
            // latest register drives ModuleValue; assigning null throws at the subscribe step.
            set
            {
                if (register != null)
                    register.ContentChanged -= RegisterContentChanged;
                register = value;
                register.ContentChanged += RegisterContentChanged;
            }
        }

        public string CurrentValueString { get; set; }

        private object moduleValue;
        public object ModuleValue
        {
            get => moduleValue;
            set
            {
                moduleValue = value;
                OnModuleValueNotEqualCurrentValue("ModuleValue");
            }
        }

        public IFormatMeasure Format { get; set; }
        public bool IsRefreshing { get; set; }
        public IDataType DataType { get; set; }
        public string AdditionalInfo { get; set; }

        public IAvailabilityChecker FirmWareAvailabilityChecker { get; set; }
        public IParameterGroup ParameterGroup { get; set; }

        public string TagsPath { get; set; }

        private object currentValue;

        public object CurrentValue
        {
            get => currentValue;
            set
            {
                currentValue = value;
                // When DataType is set, Register must already be non-null, because the value is
                // encoded into Register.Content at offset 0 before the event is raised.
                DataType?.CommitValue(currentValue, Register.Content, 0);
                OnModuleValueNotEqualCurrentValue("CurrentValue");
            }
        }

        private readonly List<XmlParameter> registeredDependencyParameters = new List<XmlParameter>();

        public object Clone()
        {
            // The copy shares the DataType, Format and register references; members left out, such
            // as IsRefreshing and ParameterGroup, keep their defaults, and no event handlers are
            // carried over.
            return new XmlParameter
                   {
                       Name = Name,
                       Tag = Tag,
                       Description = Description,
                       ModuleValue = ModuleValue,
                       CurrentValueString = CurrentValueString,
                       CurrentValue = CurrentValue,
                       TagsPath = TagsPath,
                       // after CurrentValue, so the copy commits nothing; the register field, so it does not listen to it
                       DataType = DataType,
                       register = register,
                       Format = Format
                   };

        }

        public bool IsPrivateWriteAccess { get; set; }
        
        public event EventHandler<ValueChangedEventArgs> ModuleValueOrCurrentValueChanged;

        public bool ModuleValueIsNotEqualCurrentValue
        {
            get
            {
                // Two nulls count as equal and a single null as different; otherwise DataType
                // decides, so it must be set once both values exist.
                if (ModuleValue == null && CurrentValue == null) return false;
                if (ModuleValue != null && CurrentValue == null) return true;
                return ModuleValue == null || CurrentValue == null || !DataType.IsEqualsValues(ModuleValue, CurrentValue);
            }
        }
        
        public string SeparatorGroupName { get; set; }

        public bool ImmediateWrite { get; set; }

        public void RegisterDependencyParameter(XmlParameter dependencyParameter)
        {
            // This check ends the mutual call below: when A links B, A records B, subscribes to B
            // and calls B.RegisterDependencyParameter(A), and when that call comes back into A, B
            // is already listed.
            if (registeredDependencyParameters.Contains(dependencyParameter)) return;
            
            registeredDependencyParameters.Add(dependencyParameter);
            // Only parameters with the very same DataType and Register instances are linked; any
            // other parameter is recorded but never subscribed.
            if (dependencyParameter.DataType != DataType || dependencyParameter.Register != Register) return;

            dependencyParameter.ModuleValueOrCurrentValueChanged += DependencyModuleValueOrCurrentValueChanged;
            dependencyParameter.RegisterDependencyParameter(this);
        }

        private void DependencyModuleValueOrCurrentValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (!e.IsCurrentValueChanged) return;
        
            // The sender's handler is detached from this parameter's event while the value is
            // copied, so the copy does not echo back to the sender; it is then reattached.
            ModuleValueOrCurrentValueChanged -= ((XmlParameter) sender).DependencyModuleValueOrCurrentValueChanged;
            CurrentValue = e.CurrentValue;
            ModuleValueOrCurrentValueChanged += ((XmlParameter) sender).DependencyModuleValueOrCurrentValueChanged;
        }

        private void RegisterContentChanged(IRegister changedRegister)
        {
            // Reads the register field, which is the same object as changedRegister as long as the
            // Register setter keeps this handler subscribed.
            ModuleValue = DataType.FetchValue(register.Content, 0);
        }

        public override string ToString()
        {
            return DataType.ConvertToString(CurrentValue, Format);
        }

        private void OnModuleValueNotEqualCurrentValue(string changedValueType)
        {
            if (ModuleValueOrCurrentValueChanged == null) return;

            // The string chooses the flag pair: a CurrentValue change sends false then true, a
            // ModuleValue change sends true then false, and any other string raises nothing.
            switch (changedValueType)
            {
                case "CurrentValue":
                    ModuleValueOrCurrentValueChanged(this, new ValueChangedEventArgs(ModuleValue, CurrentValue, false, true));
                    break;
                case "ModuleValue":
                    ModuleValueOrCurrentValueChanged(this, new ValueChangedEventArgs(ModuleValue, CurrentValue, true, false));
                    break;
            }
        }
    }
}
