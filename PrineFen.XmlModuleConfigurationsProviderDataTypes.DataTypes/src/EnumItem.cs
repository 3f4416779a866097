/*
 * Holds one enumeration entry: the raw register value, its display text and a checker, built from
 * the visibility string, that EnumDataType uses to decide in which firmware versions the entry is
 * offered.
 */
using PrineFen.ConfigurationFirmwareVersionsComparer;
using PrineFen.Interfaces;

namespace PrineFen.XmlModuleConfigurationsProviderDataTypes.DataTypes
{
    /// <summary>
    /// Элемент перечисления: значение в регистре и его текст
    /// </summary>
    public class EnumItem
    {
        public EnumItem(uint valueInRegister, string stringValue, string firmwareVisibility)
        {
            ValueInRegister = valueInRegister;
            StringValue = stringValue;
            FirmWareAvailabilityChecker = new AvailabilityChecker(firmwareVisibility);
        }

        public uint ValueInRegister { get; }

        public string StringValue { get; }

        public IAvailabilityChecker FirmWareAvailabilityChecker { get; }

        public override string ToString()
        {
            // Lets lists show the text.
            return StringValue;
        }
    }
}
