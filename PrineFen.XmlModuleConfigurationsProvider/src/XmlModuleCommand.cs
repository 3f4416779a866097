/*
 * Settable description of a module command: its labels, visibility and confirmation flags, a
 * target register and a code value that CommitCodeToRegister encodes into that register.
 */
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.XmlModuleConfigurationsProvider
{
    public class XmlModuleCommand : IModuleCommand
    {
        public string Name { get; set; }
        public string Tag { get; set; }
        public string Symbol { get; set; }
        public bool NeedAlarmLock { get; set; }
        public bool IsVisible { get; set; }
        public int ResetInterval { get; set; }
        public IRegister Register { get; set; }
        public object Code { get; set; }
        public IDataType DataType { get; set; }
        public IAvailabilityChecker FirmWareAvailabilityChecker { get; set; }
        public string TagsPath { get; set; }
        public bool IsPrivateVisibleOnly { get; set; }
        public bool IsRequiresConfirmation { get; set; }
        public bool Notify { get; set; }

        public string ButtonText { get; set; }

        internal void CommitCodeToRegister()
        {
            // DataType and Register must both be set before this call, and the code is encoded
            // into the register's content bytes starting at offset 0.
            DataType.CommitValue(Code, Register.Content, 0);
        }

        public override string ToString()
        {
            return string.Format("Tag:{0} Name:{1}", Tag, Name);
        }
    }
}
