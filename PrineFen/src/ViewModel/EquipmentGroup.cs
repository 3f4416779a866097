using System.Collections.Generic;

namespace PrineFen.ViewModel
{
    /// <summary>
    /// Группа конфигураций модулей одного оборудования
    /// </summary>
    public class EquipmentGroup
    {
        public string GroupName { get; set; }

        public List<ModuleConfigurationInfoViewModel> ConfigurationInfos { get; set; }
    }
}
