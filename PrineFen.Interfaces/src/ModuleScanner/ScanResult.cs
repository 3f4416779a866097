using System.Collections.Generic;

using PrineFen.Interfaces.Configurations;

namespace PrineFen.Interfaces.ModuleScanner
{ 
    /// <summary>
    /// Результат сканирования
    /// </summary>
    public class ScanResult
    {
        /// <param name="prospectiveLayouts">Возможные варианты планировок</param>
        /// <param name="additionalInfo">Любая информация, которая должна быть использована программой</param>
        /// <param name="communicationInfo">Информация о коммуникаторе</param>
        public ScanResult(IEnumerable<IModuleLayoutInfo> prospectiveLayouts, string additionalInfo, ICommunicationInfo communicationInfo)
        {
            ProspectiveLayouts = prospectiveLayouts;
            AdditionalInfo = additionalInfo;
            CommunicationInfo = communicationInfo;
        }

        /// <summary>
        /// Информация о коммуникаторе
        /// </summary>
        public ICommunicationInfo CommunicationInfo { get; }

        /// <summary>
        /// Возможные варианты планировок
        /// </summary>
        public IEnumerable<IModuleLayoutInfo> ProspectiveLayouts { get; }
        
        /// <summary>
        /// Любая информация, которая должна быть использована программой
        /// </summary>
        public string AdditionalInfo { get; }
    }
}
