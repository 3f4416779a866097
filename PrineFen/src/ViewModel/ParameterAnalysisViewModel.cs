/*
 * Drives a live parameter-reading session. The user builds a list of AnalyzeParameterViewModel
 * entries, and Start turns each entry into a typed read-only register and arms a timer. Every tick
 * sends one batched read through the debugger's selected communicator. The result is handled on
 * the UI dispatcher: each parameter appends its value to Samples, and the OxyPlot series are
 * extended in place. Reading stops on cancel, on reaching the selected sample limit, or on
 * disconnect. Start and Stop toggle one shared enable and visibility state, so the settings and
 * CSV export can be used only while no read loop runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces.Communicators;
using PrineFen.Interfaces.Configurations;
using PrineFen.Properties;
using PrineFen.XmlModuleConfigurationsProvider;
using PrineFen.XmlModuleConfigurationsProviderDataTypes.DataTypes;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using MessageBox = System.Windows.MessageBox;

namespace PrineFen.ViewModel
{
   public class ParameterAnalysisViewModel : ViewModelBase
    {
        private readonly ModuleDebuggerViewModel debuggerViewModel;
        /// <summary>
        /// Created stopped, with both times Infinite. StartReadCommand arms it, StopReadCommand
        /// disarms it and Cleanup disposes it. System.Threading.Timer runs its callback on a
        /// thread-pool thread, not the UI thread.
        /// </summary>
        private readonly Timer analysisReadTimer;
        /// <summary>
        /// Fourteen series colours, used in order by BuildLinearGraph; the fifteenth parameter
        /// wraps back to Blue.
        /// </summary>
        private readonly List<OxyColor> availableColors = new List<OxyColor>()
                                                              {
                                                                  OxyColors.Blue, OxyColors.Red, OxyColors.Green, OxyColors.Black, OxyColors.Yellow, OxyColors.Cyan, OxyColors.Purple,
                                                                  OxyColors.Orange, OxyColors.Azure, OxyColors.BlanchedAlmond, OxyColors.DarkCyan, OxyColors.LightGreen, OxyColors.Moccasin, OxyColors.Salmon
                                                              };

        public ParameterAnalysisViewModel(ModuleDebuggerViewModel _debuggerViewModel)
        {
            debuggerViewModel = _debuggerViewModel;
            analysisReadTimer = new Timer(AnalysisReadTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            Parameters = new ObservableCollection<AnalyzeParameterViewModel>();
            // Parameters has no notifying setter, so the empty-list placeholder is refreshed from
            // the collection's change event.
            Parameters.CollectionChanged += (s, e) => RaisePropertyChanged("EmptyParametersVisibility");

            // Refuses to start with an empty list. Otherwise it locks the settings and shows Stop
            // before the registers are built.
            StartReadCommand = new RelayCommand(() =>{
                if (Parameters.Count == 0)
                {
                    Locator.VisualController.ShowMessageBox("Нет  параметров", MessageBoxButton.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, null);
                    return;
                }

                SetEnableControls(false);
                foreach (var p in Parameters)
                {
                    bool useHex;
                    int address = XmlConfigurationParser.ParseHexOrDecValue(p.ParameterAddress, out useHex);
                    // The bit fields are optional: blank text gives null, and any other text must
                    // be a decimal integer, because int.Parse throws on anything else.
                    int? bitOffset = !string.IsNullOrWhiteSpace(p.BitOffset) ? (int?)int.Parse(p.BitOffset) : null;
                    int? bitLength = !string.IsNullOrWhiteSpace(p.BitLength) ? (int?)int.Parse(p.BitLength) : null;
                    // The parameter is read as a bit field (EnumDataType with offset and length)
                    // only when both fields are set. If just one is filled, it is ignored and the
                    // plain type is used.
                    if (bitOffset.HasValue && bitLength.HasValue)
                    {
                        p.DataType = new EnumDataType(p.SelectedParameterDataType.Item2) { BitOffset = bitOffset, BitLength = bitLength };

                    }
                    else
                    {
                        p.DataType = new DataType(p.SelectedParameterDataType.Item2);
                    }
                    // The register length comes from the chosen data type, so DataType must be
                    // assigned first.
                    p.Register = new XmlRegister(address, useHex, p.DataType.GetByteLength(), ERegisterAccessMode.ReadOnly);
                    // Samples from a previous run are dropped, so numbering and the graph restart
                    // at sample 1.
                    p.Samples.Clear();
                }

                // Rebuilds one empty series per parameter; UpdateLinearGraph later finds each
                // series through its Tag.
                BuildLinearGraph(true);
                // The first read fires at once and then every ReadingPeriodSec seconds, for
                // example 1 gives 1000 ms and 0.25 gives 250 ms. A period that casts to 0 ms makes
                // System.Threading.Timer fire only once.
                analysisReadTimer.Change(0,(int)( ReadingPeriodSec*1000));
            }, () => debuggerViewModel.SelectedCommunicator.Communicator.IsConnected);

            StopReadCommand = new RelayCommand(() =>
            {
                // Disarming the timer only stops new requests; a read already sent still reaches
                // the callback and can add samples.
                analysisReadTimer.Change(Timeout.Infinite, Timeout.Infinite);
                SetEnableControls(true);
            },()=>debuggerViewModel.SelectedCommunicator.Communicator.IsConnected);


            // Writes one row per sample for every parameter, with a blank separator row after each
            // parameter. The address and bit fields appear only on a parameter's first row. The
            // bit columns are filled only for parameters that have both bit fields.
            ExportToCSVCommand = new RelayCommand(() =>
            {
                var saveDlg = new System.Windows.Forms.SaveFileDialog() { AddExtension = true, CheckPathExists = true, RestoreDirectory = true, DefaultExt = ".csv" };
                if (saveDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                var exporter = new CsvExport();
                foreach (var item in Parameters)
                {
                    // A single parameter without samples aborts the whole export with a message,
                    // even if other parameters have data, and no file is written.
                    if (item.Samples.Count == 0)
                    {
                        MessageBox.Show("Нет данных для выгрузки");
                        return;
                    }
                    for (int i = 0; i < item.Samples.Count; i++)
                    {
                        exporter.AddRow();
                        var addr = XmlConfigurationParser.ParseHexOrDecValue(item.ParameterAddress, out var hexAddress);
                        // The address is re-formatted in the same hex or decimal form in which it
                        // was entered.
                        exporter["ParameterAddress"] = i == 0 ? XmlConfigurationParser.GetAddressAsString(addr, hexAddress) : "";
                        if (!string.IsNullOrWhiteSpace(item.BitOffset) && !string.IsNullOrWhiteSpace(item.BitLength))
                        {
                            exporter["BitOffset"] = i == 0 ? item.BitOffset : "";
                            exporter["BitLength"] = i == 0 ? item.BitLength : "";
                        }
                        exporter["Number"] = item.Samples[i].Number;
                        exporter["Value"] = item.Samples[i].Value;
                        // Milliseconds are padded to three digits, so 12:03:05 and 7 ms gives
                        // "12:03:05.007". The time and date parts follow the current culture.
                        exporter["Time"] = item.Samples[i].DateTime.ToLongTimeString() + "." + item.Samples[i].DateTime.Millisecond.ToString("D3");
                        exporter["Date"] = item.Samples[i].DateTime.ToShortDateString();
                    }
                    exporter.AddRow();
                    exporter["ParameterAddress"] = "";
                    if (!string.IsNullOrWhiteSpace(item.BitOffset) && !string.IsNullOrWhiteSpace(item.BitLength))
                    {
                        exporter["BitOffset"] = "";
                        exporter["BitLength"] = "";
                    }
                    exporter["Number"] = "";
                    exporter["Value"] = "";
                    exporter["Time"] = "";
                    exporter["Date"] = "";
                }
                try
                {
                    exporter.ExportToFile(saveDlg.FileName);
                    // Opens the written file with its associated program through the shell. A
                    // write or launch failure is shown in a message box instead of propagating.
                    Process.Start(new ProcessStartInfo(saveDlg.FileName) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }

            },()=> IsEnableSettings && Parameters.FirstOrDefault(x => x.Samples.Count > 0) != null);

            AddDataCommand = new RelayCommand(() =>
            {
                // The entered address is scaled by XmlConstants.AddressMultiplicator. Then
                // DataAmount consecutive parameters are created, each offset by the byte length of
                // the selected type: with length 4 and amount 3 they sit at addr, addr+4 and
                // addr+8. An amount of 0 adds nothing.
                var addr = XmlConfigurationParser.ParseHexOrDecValue(DataAddress, out var hexAddress) * XmlConstants.AddressMultiplicator;

                int offsetToNext = new DataType(SelectedDataType.Item2).GetByteLength();
                for (int i = 0; i < DataAmount; i++)
                {
                    Parameters.Add(new AnalyzeParameterViewModel(this, addr + offsetToNext * i, hexAddress, SelectedDataType.Item2));
                }
            });

            ClearDataCommand = new RelayCommand(() =>
            {
                Parameters.Clear();
            });

            // Removed again in Cleanup. Losing the connection stops the read loop.
            debuggerViewModel.SelectedCommunicator.Communicator.ConnectionChanged += Communicator_ConnectionChanged;

            // Defaults the sample limit to the first entry, "10".
            SelectedSamplesCount = SamplesCountSource.FirstOrDefault();
            ReadingPeriodSec = 1;
            // PlotModel must exist before BuildLinearGraph, which clears and fills it. With no
            // parameters yet, that call only sets up the axes.
            PlotModel = new PlotModel();

            BuildLinearGraph(true);
            SetEnableControls(true);

            DataAddress = "0000";
            DataAmount = 1;
            SelectedDataType = DataTypeSource.ElementAt(0);
        }

        public ICommand ExportToCSVCommand { get; }

        #region Properties
        private string dataAddress;
        public string DataAddress
        {
            get { return dataAddress; }
            set
            {
                dataAddress = value;
                RaisePropertyChanged("DataAddress");
            }
        }

        private uint dataAmount;
        public uint DataAmount
        {
            get { return dataAmount; }
            set
            {
                dataAmount = value;
                RaisePropertyChanged("DataAmount");
            }
        }

        public IEnumerable<Tuple<string, EBaseType>> DataTypeSource => ModuleDebuggerConstants.DataTypeSource;

        public Tuple<string, EBaseType> SelectedDataType { get; set; }

        public PlotModel PlotModel { get; }

        /// <summary>
        /// Visible once any parameter has a sample. The value is computed on each get, so the read
        /// callback raises its change explicitly.
        /// </summary>
        public Visibility SamplesVisibility
        {
            get
            {
                var p = Parameters.FirstOrDefault(x => x.Samples.Count > 0);
                return p == null ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public ObservableCollection<AnalyzeParameterViewModel> Parameters { get; set; }
        public Visibility EmptyParametersVisibility
        {
            get
            {
                return Parameters.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public double ReadingPeriodSec { get; set; }
        /// <summary>
        /// The last entry is not an integer, so selecting it means LimitSamplesIsExceeded never
        /// stops reading.
        /// </summary>
        public IEnumerable<string> SamplesCountSource
        {
            get
            {
                yield return "10";
                yield return "30";
                yield return "50";
                yield return "100";
                yield return "200";
                yield return "500";
                yield return "1000";
                yield return "Без ограничений";
            }
        }

        public string SelectedSamplesCount { get; set; }

        #endregion

        #region Commands

        public ICommand AddDataCommand { get; set; }

        public ICommand ClearDataCommand { get; set; }

        public ICommand StartReadCommand { get; set; }

        public ICommand StopReadCommand { get; set; }

        #endregion

        #region ViewProperties

        /// <summary>
        /// These are plain auto-properties; SetEnableControls raises their change notifications.
        /// </summary>
        public Visibility StartReadVisibility { get; set; }
        public Visibility StopReadVisibility { get; set; }
        public bool IsEnableSettings { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Rebuilds every series from the current samples with the axes fitted to the data, then
        /// re-announces PlotModel so bindings refresh.
        /// </summary>
        public void UpdateView()
        {
            BuildLinearGraph(true);
            RaisePropertyChanged("PlotModel");
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Appends only the samples a series does not hold yet, matching series to parameters by
        /// Tag. A parameter added after the last BuildLinearGraph has no series and is skipped. X
        /// is the 1-based sample index, as in BuildLinearGraph.
        /// </summary>
        private void UpdateLinearGraph()
        {
            foreach (var param in Parameters)
            {
                var lineSeries=PlotModel.Series.FirstOrDefault(x => x.Tag == param) as LineSeries;
                if (lineSeries == null) continue;
                // The cast relies on BuildLinearGraph giving every series a List<DataPoint> as its
                // ItemsSource.
                var source = (List<DataPoint>)lineSeries.ItemsSource;
                if(source.Count >= param.Samples.Count) continue;
                for (int i = source.Count; i < param.Samples.Count; i++)
                {
                    source.Add(new DataPoint(i + 1, param.Samples[i].Value));
                }
            }
            PlotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Replaces every series and both axes. With isDefaultScale, the axis limits are the union
        /// of all series ranges: one series with Y from 2 to 5 and another from 1 to 3 give a left
        /// axis of 1 to 5. Without it, or with no data, the limits stay NaN and OxyPlot scales
        /// automatically.
        /// </summary>
        private void BuildLinearGraph(bool isDefaultScale=false)
        {
            PlotModel.Series.Clear();
            var bottomAxis = new LinearAxis { Position = AxisPosition.Bottom, Title = Resources.ModuleDebuggerViewModel_Sample };
            var leftAxis = new LinearAxis { Position = AxisPosition.Left, Title = Resources.ModuleDebuggerViewModel_ValueInModules };
            int curColor = 0;
            foreach (var parameter in Parameters)
            {
                var values = new List<DataPoint>();
                for (int i = 0; i < parameter.Samples.Count; i++)
                {
                    values.Add(new DataPoint(i+1, parameter.Samples[i].Value));
                }
                var graph = new LineSeries { ItemsSource = values, Tag = parameter, StrokeThickness = 0.7 };
                if (availableColors.Count - 1 < curColor) curColor = 0;
                graph.Color = availableColors[curColor];
                curColor++;
                if (values.Count > 0 & isDefaultScale)
                {
                    var minX = values.Min(x => x.X);
                    var maxX = values.Max(x => x.X);
                    var minY = values.Min(x => x.Y);
                    var maxY = values.Max(x => x.Y);
                   
                    if (double.IsNaN(bottomAxis.Minimum) || bottomAxis.Minimum > minX)
                    {
                        bottomAxis.Minimum = minX;
                    }
                    if (double.IsNaN(bottomAxis.Maximum) || bottomAxis.Maximum < maxX)
                    {
                        bottomAxis.Maximum = maxX;
                    }
                    if (double.IsNaN(leftAxis.Minimum) || leftAxis.Minimum > minY)
                    {
                        leftAxis.Minimum = minY;
                    }
                    if (double.IsNaN(leftAxis.Maximum) || leftAxis.Maximum < maxY)
                    {
                        leftAxis.Maximum = maxY;
                    }

                }
                PlotModel.Series.Add(graph);
            }
            PlotModel.Axes.Clear();
            PlotModel.ResetAllAxes();
            PlotModel.Axes.Add(bottomAxis);
            PlotModel.Axes.Add(leftAxis);
            PlotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Returns true once any one parameter has reached the selected count. With "100", reading
        /// stops when the first parameter holds 100 samples. A non-numeric selection means no
        /// limit.
        /// </summary>
        private bool LimitSamplesIsExceeded()
        {
            int maxSamples;
            var ok = int.TryParse(SelectedSamplesCount, out maxSamples);
            if (!ok) return false;
            var p = Parameters.FirstOrDefault(x => x.Samples.Count >= maxSamples);
            return p !=null;
        }

        /// <summary>
        /// Issues one batched read of all registers per tick. InProcess notifications are ignored.
        /// The final state is handled synchronously on the UI thread, since that code touches
        /// Parameters and the plot.
        /// </summary>
        private void AnalysisReadTimerCallback(object o)
        {
            debuggerViewModel.SelectedCommunicator.Communicator.BeginRead(Parameters.Select(x => x.Register),
                ECommunicatorRequestPriority.Normal, s =>
                {
                    if(s.State==ECommunicatorRequestState.InProcess)return;
                    Locator.VisualController.Dispatcher.Invoke(new Action(() =>
                    {
                        // Both success and error fill samples: every parameter gets
                        // FillValueToSamples and CalcResult before the graph is extended.
                        if (s.State == ECommunicatorRequestState.CompletedWithSuccess || s.State == ECommunicatorRequestState.CompleteWithError)
                        {
                            foreach (var param in Parameters)
                            {
                                param.FillValueToSamples();
                                param.CalcResult();
                            }
                        }
                        else if(s.State== ECommunicatorRequestState.Canceled)
                        {
                            // A cancelled request stops the loop, but the graph refresh below
                            // still runs.
                            StopReadCommand.Execute(null);
                        }

                        UpdateLinearGraph();
                        RaisePropertyChanged("SamplesVisibility");

                        // Checked after each completed read, so reading stops as soon as any
                        // parameter reaches the limit.
                        if (LimitSamplesIsExceeded())
                        {
                            StopReadCommand.Execute(null);
                        }
                    }));
                });
        }

        #endregion

        #region Overloads

        /// <summary>
        /// Without removing the handler, the communicator would keep this view model reachable and
        /// keep calling it after cleanup.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            analysisReadTimer.Dispose();
            debuggerViewModel.SelectedCommunicator.Communicator.ConnectionChanged -= Communicator_ConnectionChanged;
        }

        #endregion

        /// <summary>
        /// Replaces the whole list with one parameter for the given address and type; it does not
        /// touch the reading state.
        /// </summary>
        public void SetToAnalysis(int address, bool useHex, EBaseType baseType)
        {
            Parameters.Clear();
            Parameters.Add(new AnalyzeParameterViewModel(this, address, useHex, baseType));
        }

        /// <summary>
        /// Only a disconnect matters here: it disarms the timer and re-enables the settings.
        /// </summary>
        private void Communicator_ConnectionChanged(object sender, CommunicatorConnectionChangedEventArgs e)
        {
            if (e.IsConnected) return;
            StopReadCommand.Execute(null);
        }

        /// <summary>
        /// The Start and Stop buttons are always shown opposite each other. The settings and export
        /// are enabled only when isEnable is true.
        /// </summary>
        private void SetEnableControls(bool isEnable)
        {
            IsEnableSettings = isEnable;
            StartReadVisibility = isEnable ? Visibility.Visible : Visibility.Collapsed;
            StopReadVisibility = isEnable ? Visibility.Collapsed : Visibility.Visible;
            RaisePropertyChanged("StartReadVisibility");
            RaisePropertyChanged("StopReadVisibility");
            RaisePropertyChanged("IsEnableSettings");
        }
    }
}
