using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.ViewModel
{
    /// <summary>
    /// Параметр, значения которого анализ параметров собирает во времени
    /// </summary>
    public class AnalyzeParameterViewModel : ViewModelBase
    {
        /// <param name="parameterAnalysisViewModel">Анализ параметров, в списке которого параметр</param>
        /// <param name="address">Адрес регистра в байтах</param>
        /// <param name="useHex">Показывать адрес в hex</param>
        /// <param name="baseType">Тип значения</param>
        public AnalyzeParameterViewModel(ParameterAnalysisViewModel parameterAnalysisViewModel, int address, bool useHex, EBaseType baseType)
        {
            ParameterAddress = useHex ? "0x" + address.ToString("X") : address.ToString();
            SelectedParameterDataType = ModuleDebuggerConstants.DataTypeSource.FirstOrDefault(x => x.Item2 == baseType);
            Samples = new ObservableCollection<SampleViewModel>();
            RemoveCommand = new RelayCommand(() => parameterAnalysisViewModel.Parameters.Remove(this));
        }

        /// <summary>
        /// Адрес регистра в байтах (dec или 0x-hex)
        /// </summary>
        public string ParameterAddress { get; set; }

        public string BitOffset { get; set; }

        public string BitLength { get; set; }

        public Tuple<string, EBaseType> SelectedParameterDataType { get; set; }

        /// <summary>
        /// Тип данных и регистр задаются при старте чтения
        /// </summary>
        public IDataType DataType { get; set; }

        public IRegister Register { get; set; }

        public ObservableCollection<SampleViewModel> Samples { get; }

        public double Min { get; private set; }

        public double Max { get; private set; }

        public double Average { get; private set; }

        public ICommand RemoveCommand { get; }

        /// <summary>
        /// Добавляет выборку из текущего содержимого регистра
        /// </summary>
        public void FillValueToSamples()
        {
            Samples.Add(new SampleViewModel
            {
                Number = Samples.Count + 1,
                Value = Convert.ToDouble(DataType.FetchValue(Register.Content, 0)),
                DateTime = DateTime.Now
            });
        }

        /// <summary>
        /// Пересчитывает минимум, максимум и среднее по выборкам
        /// </summary>
        public void CalcResult()
        {
            if (Samples.Count == 0) return;
            Min = Samples.Min(x => x.Value);
            Max = Samples.Max(x => x.Value);
            Average = Samples.Average(x => x.Value);
            RaisePropertyChanged("Min");
            RaisePropertyChanged("Max");
            RaisePropertyChanged("Average");
        }
    }
}
