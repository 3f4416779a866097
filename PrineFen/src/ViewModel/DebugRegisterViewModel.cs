using System;
using System.Windows.Input;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces.Configurations;
using PrineFen.XmlModuleConfigurationsProvider;
using PrineFen.XmlModuleConfigurationsProviderDataTypes.DataTypes;

namespace PrineFen.ViewModel
{
    /// <summary>
    /// Строка отладчика: регистр модуля по адресу и его значение в выбранном типе
    /// </summary>
    public class DebugRegisterViewModel : ViewModelBase
    {
        private readonly DataType dataType;
        private object value;

        /// <param name="remove">Удаление строки из списка</param>
        /// <param name="byteAddress">Адрес регистра в байтах</param>
        /// <param name="useHex">Показывать адрес в hex</param>
        /// <param name="baseType">Тип значения</param>
        /// <param name="sendToAnalysis">Передача регистра в анализ параметров</param>
        public DebugRegisterViewModel(Action<DebugRegisterViewModel> remove, int byteAddress, bool useHex, EBaseType baseType,
            Action<int, bool, EBaseType> sendToAnalysis)
        {
            dataType = new DataType(baseType);
            BaseType = baseType;
            Register = new XmlRegister(byteAddress, useHex, dataType.GetByteLength(), ERegisterAccessMode.ReadWrite);
            // Значение берём из регистра после каждого чтения
            Register.ContentChanged += r =>
            {
                this.value = dataType.FetchValue(r.Content, 0);
                RaisePropertyChanged("Value");
            };
            RemoveCommand = new RelayCommand(() => remove(this));
            SendToAnalysisCommand = new RelayCommand(() => sendToAnalysis(byteAddress, useHex, baseType));
        }

        public IRegister Register { get; }

        public string Address => XmlConfigurationParser.GetAddressAsString(Register);

        public EBaseType BaseType { get; }

        /// <summary>
        /// Значение регистра (null, пока не прочитано и не задано). Строка из поля ввода разбирается по типу и пишется в регистр
        /// </summary>
        public object Value
        {
            get => value;
            set
            {
                this.value = value is string text ? dataType.Parse(text, null) : value;
                dataType.CommitValue(this.value, Register.Content, 0);
                RaisePropertyChanged();
            }
        }

        public ICommand RemoveCommand { get; }

        public ICommand SendToAnalysisCommand { get; }
    }
}
