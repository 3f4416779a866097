/*
 * Wraps one module layout info for display. It passes the info's name, equipment name and
 * description straight through and reports each selection change to the callback given by the
 * owner.
 */
using System;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.ViewModel
{
    public class ModuleConfigurationInfoViewModel
    {
        public IModuleLayoutInfo ModuleConfigurationInfo { get; }

        public ModuleConfigurationInfoViewModel(IModuleLayoutInfo info, Action<bool, IModuleLayoutInfo> _isSelectedChanged)
        {
            this.ModuleConfigurationInfo = info ?? throw new ArgumentNullException(nameof(info));
            isSelectedChanged = _isSelectedChanged;
        }

        public string Name => ModuleConfigurationInfo.Name;
        public string EquipmentName => ModuleConfigurationInfo.EquipmentName;

        public string Description => ModuleConfigurationInfo.Description;

        /// <summary>
        /// A new blue brush is made on every read.
        /// </summary>
        public System.Windows.Media.Brush Icon => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue);

        private readonly Action<bool, IModuleLayoutInfo> isSelectedChanged;
        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            // Calls the callback on every set, even when the value does not change, passing the
            // new state and the wrapped info.
            set
            {
                isSelected = value;
                isSelectedChanged(isSelected, ModuleConfigurationInfo);
            }
        }
    }
}
