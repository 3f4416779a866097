/*
 * Drives a debugger window where the user builds a list of device registers, reads or writes them
 * through a selected communicator, polls them on a timer and plots the values. The constructor
 * picks the communicator, wires every command and seeds a first set of rows. The commands then
 * start asynchronous reads or writes, and their completion callbacks are posted back to the GUI
 * dispatcher. The volatile busy flag is shared by the commands' can-execute checks, the completion
 * callbacks, the stop command and the connection handler, so any path that starts an operation
 * must have a matching path that clears it. Connection events reset the button states and stop
 * cyclic polling, and each read rebuilds the plot from the register values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Communicators;
using PrineFen.Interfaces.Configurations;
using PrineFen.Interfaces.Plugins;
using PrineFen.Properties;
using PrineFen.XmlModuleConfigurationsProvider;
using MessageBox = System.Windows.MessageBox;
using Thickness = System.Windows.Thickness;
using Timer = System.Threading.Timer;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;

namespace PrineFen.ViewModel
{
    public class ModuleDebuggerViewModel : ViewModelBase
    {
        /// <summary>
        /// Either handed in by the caller in partial mode or created fresh from the plugin host in
        /// standalone mode.
        /// </summary>
        private readonly List<CommunicatorWidgetBase> communicators;

        /// <summary>
        /// True when the constructor receives a communicator from outside. The window then hides
        /// its close button and border and locks the communicator settings. It also registers no
        /// logger and does not subscribe to error or state messages.
        /// </summary>
        private readonly bool isPartialDebuggerMode;
        private string dataAddress;
        private uint dataAmount;
        private bool isCyclicRead;
        private bool isGraphView;
        private bool isHistogramPlotChecked;
        private bool isLinearPlotChecked;
        /// <summary>
        /// Флаг запущено ли чтение или запись
        /// </summary>
        private volatile bool isReadOrWriteNow;
        private bool isSelectedParameterAnalysis;
        private int readWriteProgress;
        private double scaleX;
        private CommunicatorWidgetBase selectedCommunicator;
        /// <summary>
        /// Created stopped. The read command starts it with a period derived from
        /// CyclicReadPeriodSec, and the stop command or a lost connection parks it again. Its
        /// callback runs on a thread-pool thread, not the GUI thread.
        /// </summary>
        private readonly Timer cyclicReadTimer;

        public ModuleDebuggerViewModel(Action close,
            CommunicatorWidgetBase selectedCommunicator = null,
            List<CommunicatorWidgetBase> communicatorsSource = null)
        {
            // частный режим != null.
            if (selectedCommunicator != null)
            {
                isPartialDebuggerMode = true;
                communicators = communicatorsSource;
            }
            else
            {
                // Standalone mode creates its own communicator instances and switches each one
                // into Debug display mode.
                communicators = PluginHost.GetNewPluginInstancesByType<CommunicatorWidgetBase>();
                communicators.ForEach(x => x.DisplayMode = ECommunicatorWidgetMode.Debug);
                // Prefers the communicator the user chose last time, matched by title. Otherwise
                // it falls back to the first one; with none available, construction fails below.
                if (!string.IsNullOrEmpty(Settings.Default.LastCommunicatorName))
                {
                    var comm = communicators.Find(x => x.Title == Settings.Default.LastCommunicatorName);
                    if (comm != null) { selectedCommunicator = comm; }
                }
                if (selectedCommunicator == null && communicators.Count > 0)
                {
                    selectedCommunicator = communicators[0];
                }
            }
            if (selectedCommunicator == null)
            {
                // Reached only when no communicator was passed in and none could be found or
                // created.
                throw new Exception("Can't found communicator");
            }
            // Assigning through the property setter subscribes this view model to the
            // communicator's events.
            SelectedCommunicator = selectedCommunicator;

            scaleX = 1;
            CloseButtonVisibility = isPartialDebuggerMode ? Visibility.Collapsed : Visibility.Visible;
            MainBorderThickness = isPartialDebuggerMode ? new Thickness(0) : new Thickness(1);
            CommunicatorSettingsEnable = !isPartialDebuggerMode;

            // With both due time and period set to Infinite, the timer exists but never fires
            // until Change is called.
            cyclicReadTimer = new Timer(CyclicRead, null, Timeout.Infinite, Timeout.Infinite);

            PlotModel = new PlotModel();
            Data = new ObservableCollection<DebugRegisterViewModel>();
            CloseCommand = new RelayCommand(close);
            // Shows the connecting indicator before the asynchronous connect starts. A successful
            // connection is reported through the ConnectionChanged event subscribed in
            // SelectedCommunicator. The completion callback therefore handles only failure, by
            // replaying a disconnected state that hides the indicator again.
            ConnectCommand = new RelayCommand(() =>
            {
                ConnectingProcessVisibility = Visibility.Visible;
                RaisePropertyChanged("ConnectingProcessVisibility");
                SelectedCommunicator.Communicator.BeginConnect(
                    () =>
                    {
                        // Коммуникатору предоставили возможность запуска Коннекта через свой TaskPool, несмотря на то, что все 
                        // делегаты должны выполняться в GUI-потоку (иначе все ломается после того, как в каналах связи реализую
                        // возможность подключатья/и отключаться без прекращения работы программы)
                        if (!SelectedCommunicator.Communicator.IsConnected)
                        {
                            Communicator_ConnectionChanged(null, new CommunicatorConnectionChangedEventArgs(false));
                        }
                    });
            },
                () => SelectedCommunicator != null);
            DisconnectCommand = new RelayCommand(() => SelectedCommunicator.Communicator.Disconnect());
            

            AddDataCommand = new RelayCommand(
                () =>
                {
                    // The address may be typed as hex or decimal, and useHex records which so each
                    // new row shows the same notation. The parsed value is scaled by the address
                    // multiplier, and rows follow at steps of the data type's byte length. For
                    // example, five rows of a two-byte type sit at start+0, 2, 4, 6 and 8.
                    var startAddress = XmlConfigurationParser.ParseHexOrDecValue(DataAddress, out bool useHex);
                    startAddress *= XmlConstants.AddressMultiplicator;
                    var dataType = new XmlModuleConfigurationsProviderDataTypes.DataTypes.DataType(SelectedDataType.Item2);
                    for (var i = 0; i < DataAmount; i++)
                    {
                        var address = startAddress + (dataType.GetByteLength() * i);
                        // Each row gets two callbacks: one removes the row from Data, the other
                        // sends it to parameter analysis.
                        Data.Add(new DebugRegisterViewModel(
                            (r) => Data.Remove(r),
                            address,
                            useHex,
                            SelectedDataType.Item2,
                            SendParameterToAnalysis));
                    }
                });
            ClearDataCommand = new RelayCommand(() => Data.Clear());

            CyclicReadPeriodSec = 1;
      
            StopBtnVisibility = Visibility.Collapsed;
            ReadWriteProgressVisibility = Visibility.Collapsed;

            ReadDataCommand = new RelayCommand(() =>
            {
                // Set before either branch, so the can-execute checks on read, write and export
                // disable those buttons at once.
                isReadOrWriteNow = true;
                
                // In cyclic mode the busy flag stays set for the whole polling run and is cleared
                // only by the stop command or a disconnect. The first read fires immediately, then
                // every CyclicReadPeriodSec*1000 ms; for example, 0.5 s gives 500 ms.
                if (IsCyclicRead)
                {
                    StopBtnVisibility = Visibility.Visible;
                    ReadBtnVisibility = Visibility.Collapsed;
                    RaisePropertyChanged("StopBtnVisibility");
                    RaisePropertyChanged("ReadBtnVisibility");
                    cyclicReadTimer.Change(0, Convert.ToInt32(CyclicReadPeriodSec*1000));
                    return;
                }

                BeginReadOrWriteWithProgress(true);
            }, () => SelectedCommunicator.Communicator.IsConnected && !isReadOrWriteNow);

            StopCyclicReadCommand = new RelayCommand(() =>
            {
                // Parks the timer, swaps Stop back to Read and clears the busy flag so single
                // reads, writes and export are allowed again.
                cyclicReadTimer.Change(Timeout.Infinite, Timeout.Infinite);
                StopBtnVisibility = Visibility.Collapsed;
                ReadBtnVisibility = Visibility.Visible;
                RaisePropertyChanged("StopBtnVisibility");
                RaisePropertyChanged("ReadBtnVisibility");
                isReadOrWriteNow = false;
            });

            WriteDataCommand = new RelayCommand(() =>
            {
                isReadOrWriteNow = true;
                BeginReadOrWriteWithProgress(false);
            }, () => SelectedCommunicator.Communicator.IsConnected && !isReadOrWriteNow);

            // Works like the plain write but passes isCommand as true to the communicator's write.
            WriteCommandDataCommand = new RelayCommand(() =>
            {
                isReadOrWriteNow = true;
                BeginReadOrWriteWithProgress(false, true);
            }, () => SelectedCommunicator.Communicator.IsConnected && !isReadOrWriteNow);

            // Exports the current rows to a user-chosen CSV file, numbering rows from 1 with the
            // formatted register address and current value. It then opens the file with the
            // shell's default handler. An error while writing or opening is shown in a message box
            // instead of propagating.
            Action exportToCSV = () =>
            {
                if (Data == null || Data.Count == 0)
                {
                    MessageBox.Show("Нет данных для выгрузки");
                    return;
                }
                SaveFileDialog sfd = new SaveFileDialog
                {
                    AddExtension = true,
                    CheckPathExists = true,
                    RestoreDirectory = true,
                    DefaultExt = ".csv"
                };
                DialogResult save = sfd.ShowDialog();
                if (save != DialogResult.OK)
                {
                    return;
                }

                CsvExport csvList = new CsvExport();
                for (int i = 0; i < Data.Count; i++)
                {
                    csvList.AddRow();
                    csvList["Address"] = XmlConfigurationParser.GetAddressAsString(Data[i].Register);
                    csvList["Number"] = i + 1;
                    csvList["Value"] = Data[i].Value;
                }

                try
                {
                    csvList.ExportToFile(sfd.FileName);
                    Process.Start(new ProcessStartInfo(sfd.FileName) { UseShellExecute = true });
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            };
            // Disabled while a single operation or cyclic polling is running.
            ExportToCSVCommand = new RelayCommand(exportToCSV, () => !isReadOrWriteNow);

            // default values
            ConnectVisibility = Visibility.Visible;
            DisconnectVisibility = Visibility.Collapsed;
            ConnectingProcessVisibility = Visibility.Collapsed;

            // These defaults must be set before AddDataCommand runs below, because it reads the
            // address, amount and data type. The result is five rows starting at address 0000.
            DataAddress = "0000";
            DataAmount = 5;
            SelectedDataType = DataTypeSource.ElementAt(0);
            IsCyclicRead = false;
            // Its setter calls BuildGraph, which needs PlotModel and Data to exist already.
            IsLinearPlotChecked = true;

            AddDataCommand.Execute(null);

            // In partial mode the communicator may already be connected, and no event will report
            // that. The button state is therefore synchronised with its current status here.
            if (isPartialDebuggerMode)
            {
                Communicator_ConnectionChanged(null,
                    new CommunicatorConnectionChangedEventArgs(selectedCommunicator != null &&
                                                               selectedCommunicator.Communicator.IsConnected));
            }

            // Init Parameter Analysis
            ParameterAnalysisViewModel = new ParameterAnalysisViewModel(this);
            // Setting this builds the debugger connection tools; ConnectionTools is null until
            // this line runs.
            IsSelectedParameterAnalysis = false;   // By default in Debugger window
        }

        public string Title => "Отладчик";

        public object ConnectionTools { get; set; }

        public bool IsSelectedParameterAnalysis
        {
            get => isSelectedParameterAnalysis;
            set
            {
                isSelectedParameterAnalysis = value;
                // Each switch creates a fresh tools object for the active tab. Analysis tools wrap
                // ParameterAnalysisViewModel, and debugger tools wrap this view model.
                ConnectionTools = isSelectedParameterAnalysis ? 
					(object)new ParameterAnalysisConnectionTools(ParameterAnalysisViewModel) : 
					new ParametersDebuggerConnectionTools(this);
                RaisePropertyChanged("ConnectionTools");
                RaisePropertyChanged("IsSelectedParameterAnalysis");
            }
        }
        public ParameterAnalysisViewModel ParameterAnalysisViewModel { get; set; }
        public Thickness MainBorderThickness { get; set; }

        public int ReadWriteProgress
        {
            get => readWriteProgress;
            set
            {
                readWriteProgress = value;
                RaisePropertyChanged("ReadWriteProgress");
            }
        }

        public IEnumerable<CommunicatorWidgetBase> Communicators => communicators;

        public CommunicatorWidgetBase SelectedCommunicator
        {
            get => selectedCommunicator;
            set
            {
                // Detaches handlers from the old communicator before attaching to the new one, so
                // events from a replaced communicator no longer reach this window. The log
                // unregistration runs while SelectedCommunicator still returns the old instance.
                // In partial mode only ConnectionChanged is handled.
                if (selectedCommunicator != null)
                {
                    selectedCommunicator.Communicator.ConnectionChanged -= Communicator_ConnectionChanged;
                    selectedCommunicator.Communicator.ErrorEvent -= Communicator_ErrorEvent;
                    selectedCommunicator.Communicator.StateMessageChanged -= Communicator_StateMessageChanged;
                    if (!isPartialDebuggerMode) 
						LogWindow.UnregisterCommunicationLogger(SelectedCommunicator.Communicator);

				}
                selectedCommunicator = value;

                selectedCommunicator.Communicator.ConnectionChanged += Communicator_ConnectionChanged;
	            if (!isPartialDebuggerMode)
	            {
					LogWindow.RegisterCommunicationLogger(Title, SelectedCommunicator.Communicator);
					selectedCommunicator.Communicator.ErrorEvent += Communicator_ErrorEvent;
		            selectedCommunicator.Communicator.StateMessageChanged += Communicator_StateMessageChanged;
	            }

				RaisePropertyChanged("SelectedCommunicator");
                RaisePropertyChanged("SelectedCommunicatorTitle");
            }
        }

        public Visibility DisconnectVisibility { get; private set; }
        public Visibility ConnectVisibility { get; private set; }

        public Visibility ConnectingProcessVisibility { get; private set; }

        /// <summary>
        /// Label text built from a resource format string and the communicator's title. The
        /// SelectedCommunicator setter raises it so the label follows a communicator switch.
        /// </summary>
        public string SelectedCommunicatorTitle => string.Format(Resources.ModuleDebuggerViewModel_Settings,
            selectedCommunicator.Title);

        public bool CommunicatorSettingsEnable { get; private set; }

        public ICommand CloseCommand { get; }
        public ICommand ConnectCommand { get; }
        public ICommand DisconnectCommand { get; }
        public ICommand ExportToCSVCommand { get; }

        public Visibility CloseButtonVisibility { get; set; }
        public string DataAddress
        {
            get => dataAddress;
            set
            {
                dataAddress = value;
                RaisePropertyChanged("DataAddress");
            }
        }

        public uint DataAmount
        {
            get => dataAmount;
            set
            {
                dataAmount = value;
                RaisePropertyChanged("DataAmount");
            }
        }

        public IEnumerable<Tuple<string, EBaseType>> DataTypeSource => ModuleDebuggerConstants.DataTypeSource;
        public Tuple<string, EBaseType> SelectedDataType { get; set; }

        public ObservableCollection<DebugRegisterViewModel> Data { get; }

        public ICommand AddDataCommand { get; set; }

        public ICommand ClearDataCommand { get; set; }

        public ICommand ReadDataCommand { get; set; }

        public ICommand WriteDataCommand { get; set; }

        public ICommand WriteCommandDataCommand { get; set; }

        public ICommand StopCyclicReadCommand { get; set; }

        
        public Visibility ReadBtnVisibility { get; set; }
        public Visibility StopBtnVisibility { get; set; }

        /// <summary>
        /// Turned on and off by IsCyclicRead, so the period field is editable only while cyclic
        /// reading is checked.
        /// </summary>
        public bool CyclicReadPeriodMsIsEnable { get; set; }
        public Visibility GraphViewVisibility { get; set; }
        public Visibility ReadWriteProgressVisibility { get; set; }

        public PlotModel PlotModel { get; }

        /// <summary>
        /// Redraws with axes fitted to the data. BuildGraph picks the chart type from this flag
        /// alone.
        /// </summary>
        public bool IsLinearPlotChecked
        {
            get => isLinearPlotChecked;
            set
            {
                isLinearPlotChecked = value;
                BuildGraph(true);
                RaisePropertyChanged("IsLinearPlotChecked");
            }
        }

        /// <summary>
        /// Only redraws the graph; the histogram is shown whenever the linear flag is cleared.
        /// </summary>
        public bool IsHistogramPlotChecked
        {
            get => isHistogramPlotChecked;
            set
            {
                isHistogramPlotChecked = value;
                BuildGraph(true);
                RaisePropertyChanged("IsHistogramPlotChecked");
            }
        }

        /// <summary>
        /// Horizontal step between samples on the linear chart; changing it redraws with axes
        /// fitted to the data.
        /// </summary>
        public double ScaleX
        {
            get => scaleX;
            set
            {
                scaleX = value;
                BuildGraph(true);
                RaisePropertyChanged("ScaleX");
            }
        }

        /// <summary>
        /// Only toggles the plot's visibility; the graph itself is rebuilt by reads and by plot
        /// option changes.
        /// </summary>
        public bool IsGraphView
        {
            get => isGraphView;
            set
            {
                isGraphView = value;
                GraphViewVisibility = isGraphView ? Visibility.Visible : Visibility.Collapsed;
                RaisePropertyChanged("GraphViewVisibility");
            }
        }

        public double CyclicReadPeriodSec { get; set; }
        public bool IsCyclicRead
        {
            get => isCyclicRead;
            set
            {
                isCyclicRead = value;
                CyclicReadPeriodMsIsEnable = isCyclicRead;
                RaisePropertyChanged("IsCyclicRead");
                RaisePropertyChanged("CyclicReadPeriodMsIsEnable");
            }
        }

        /// <summary>
        /// Passed to every register row. It hands the row's address, notation and type to the
        /// analysis view model and switches the window to the analysis tab.
        /// </summary>
        private void SendParameterToAnalysis(int address, bool useHex, EBaseType baseType)
        {
            ParameterAnalysisViewModel.SetToAnalysis(address, useHex, baseType);
            IsSelectedParameterAnalysis = true;
        }

        /// <summary>
        /// Used when the communicator is swapped from outside. After the swap, the UI is brought in
        /// line with the new communicator's current connection state, because no ConnectionChanged
        /// event reports a state that already exists.
        /// </summary>
        public void UpdateCommunicator(CommunicatorWidgetBase selectedCommunicatorWidgetBase)
        {
            SelectedCommunicator = selectedCommunicatorWidgetBase;
            SelectedCommunicator.UpdateView();
            RaisePropertyChanged("SelectedCommunicator");
            Communicator_ConnectionChanged(null, new CommunicatorConnectionChangedEventArgs(selectedCommunicatorWidgetBase.Communicator.IsConnected));
        }

        /// <summary>
        /// Snapshots the register objects from Data, shows the progress bar and starts a
        /// high-priority asynchronous read or write. Progress percentages are stored as they
        /// arrive. On success or error, resetting the progress and the busy flag is posted to the
        /// GUI dispatcher. InvalidateRequerySuggested then makes WPF re-query can-execute so the
        /// buttons enable again.
        /// </summary>
        private void BeginReadOrWriteWithProgress(bool isRead, bool isCommand = false)
        {
            var registers = new List<IRegister>();

            foreach (var parameter in Data)
            {
                registers.Add(parameter.Register);
            }
            /*** Progress setting **/
            ReadWriteProgressVisibility = Visibility.Visible;
            RaisePropertyChanged("ReadWriteProgressVisibility");
            if (isRead)
            {
                selectedCommunicator.Communicator.BeginRead(
                    registers,
                    ECommunicatorRequestPriority.High,
                    feedBack =>
                    {
                        // Нотифицируем о прогрессе
                        ReadWriteProgress = feedBack.PercentageProgress;
                        if (feedBack.State == ECommunicatorRequestState.CompletedWithSuccess || 
							feedBack.State == ECommunicatorRequestState.CompleteWithError) // Обработка ошибки передается проивдателю
						{
							// Вызов события Завершения обработки
                            Locator.VisualController.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ReadWriteProgress = 0;
                                ReadWriteProgressVisibility = Visibility.Collapsed;
                                RaisePropertyChanged("ReadWriteProgressVisibility");
                                isReadOrWriteNow = false;
                                CommandManager.InvalidateRequerySuggested();
                            }));

                            // After a read, the graph is redrawn with axes fitted to the new
                            // values; writes leave the graph unchanged.
                            Locator.VisualController.Dispatcher.BeginInvoke(() => BuildGraph(true));
                        }
                    });
                
            }
            else
            {
                selectedCommunicator.Communicator.BeginWrite(
                    registers,
                    ECommunicatorRequestPriority.High,
                    isCommand,
                    feedBack =>
                    {
                        // Нотифицируем о прогрессе
                        ReadWriteProgress = feedBack.PercentageProgress;
                        if (feedBack.State == ECommunicatorRequestState.CompletedWithSuccess ||
						    feedBack.State == ECommunicatorRequestState.CompleteWithError) // Обработка ошибки передается проивдателю
                        {
	                        // Вызов события Завершения обработки
							Locator.VisualController.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ReadWriteProgress = 0;
                                ReadWriteProgressVisibility = Visibility.Collapsed;
                                RaisePropertyChanged("ReadWriteProgressVisibility");
                                isReadOrWriteNow = false;
							    CommandManager.InvalidateRequerySuggested();
                            }));

						}
                    });
            }
        }

        /// <summary>
        /// Timer callback running on a thread-pool thread. It waits for the GUI thread to collect
        /// the registers, then issues a read.
        /// </summary>
        private void CyclicRead(object o)
        {
            var registers = new List<IRegister>();

            // Строки меняются в GUI-потоке, поэтому и перебираются в нём
            Locator.VisualController.Dispatcher.Invoke(() =>
            {
                foreach (var parameter in Data)
                {
                    registers.Add(parameter.Register);
                }
            });

            selectedCommunicator.Communicator.BeginRead(
                registers,
                ECommunicatorRequestPriority.High,
                feedBack =>
                {
                    // Only a successful read redraws, without fitted axes, so OxyPlot ranges them
                    // itself. Failed or in-progress reports leave the old graph, and the timer
                    // keeps running.
                    if (feedBack.State != ECommunicatorRequestState.CompletedWithSuccess) return;
                    Locator.VisualController.Dispatcher.BeginInvoke(() => BuildGraph());
                });
        }

		private void Communicator_ErrorEvent(object sender, CommunicatorErrorEventArgs e)
		{
			// Error and state messages appear as short info toasts; both handlers are subscribed
			// only outside partial mode.
			Locator.VisualController.ShowInfoMessage(new InfoMessageData(e.ErrorMessage,
				EInfoMessageType.Error, EDelayType.Short));
		}

		private void Communicator_StateMessageChanged(object sender, CommunicatorStateChangedEventArgs e)
		{
			Locator.VisualController.ShowInfoMessage(new InfoMessageData(e.StateMessage,
				EInfoMessageType.Info, EDelayType.Short));
		}

		/// <summary>
		/// Maps the connection state onto the buttons. On connect, settings lock. On disconnect,
		/// settings unlock except in partial mode, where they stay locked. Disconnecting also
		/// restores the Read button, stops polling and clears the busy flag so nothing stays
		/// disabled. All affected properties are raised after either branch.
		/// </summary>
		private void Communicator_ConnectionChanged(object sender, CommunicatorConnectionChangedEventArgs e)
		{
			if(e.IsConnected)
			{
				CommunicatorSettingsEnable = false;
				DisconnectVisibility = Visibility.Visible;
				ConnectVisibility = Visibility.Collapsed;
                ConnectingProcessVisibility = Visibility.Collapsed;
			}
			else
			{
				if(!isPartialDebuggerMode)
					CommunicatorSettingsEnable = true;
				DisconnectVisibility = Visibility.Collapsed;
				ConnectVisibility = Visibility.Visible;
                ConnectingProcessVisibility = Visibility.Collapsed;
                StopBtnVisibility = Visibility.Collapsed;
                ReadBtnVisibility = Visibility.Visible;
                // Без связи циклическое чтение останавливается, как по кнопке Стоп
                cyclicReadTimer.Change(Timeout.Infinite, Timeout.Infinite);
                isReadOrWriteNow = false;
            }
            RaisePropertyChanged("DisconnectVisibility");
            RaisePropertyChanged("ConnectVisibility");
            RaisePropertyChanged("ConnectingProcessVisibility");
            RaisePropertyChanged("CommunicatorSettingsEnable");
            RaisePropertyChanged("StopBtnVisibility");
            RaisePropertyChanged("ReadBtnVisibility");
        }

		/// <summary>
		/// Only rows with a value become columns, and each category index is the number of columns
		/// added so far, so columns are packed without gaps. For example, values at rows 0, 1 and 3
		/// become categories 0, 1 and 2.
		/// </summary>
		private void BuildHistogramGraph(bool isDefaultScale = false)
        {
            var data = new List<ColumnItem>();

            foreach (var debugReg in Data)
            {
                if (debugReg.Value != null)
                {
                    data.Add(new ColumnItem(Convert.ToDouble(debugReg.Value), data.Count));
                }
            }

            var columnSeries = new ColumnSeries
            {
                ItemsSource = data
            };

            // The category axis is required for a ColumnSeries; the value axis carries the numeric
            // scale.
            var categoryAxis = new CategoryAxis
            {
                Position = AxisPosition.Bottom,
                Title = Resources.ModuleDebuggerViewModel_Sample
            };
            var valueAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                Title = Resources.ModuleDebuggerViewModel_ValueInModules
            };

            // Установка границ по диапазону значений данных;
            if (data.Count > 0 & isDefaultScale)
            {
                // Для столбчатой диаграммы ось X категоризирована, границы необходимо устанавливать через categoryAxis; 
                categoryAxis.Minimum = data.Min(x => x.CategoryIndex);
                // With isDefaultScale set, the limits are fixed to the smallest and largest
                // category and value; otherwise they stay unset and OxyPlot picks them.
                categoryAxis.Maximum = data.Max(x => x.CategoryIndex);

                valueAxis.Minimum = data.Min(x => x.Value);
                valueAxis.Maximum = data.Max(x => x.Value);
            }

            // Axes and series are replaced rather than updated, so every rebuild discards earlier
            // zoom or pan. InvalidatePlot(true) makes OxyPlot re-read the ItemsSource.
            PlotModel.Axes.Clear();
            PlotModel.ResetAllAxes();
            PlotModel.Axes.Add(categoryAxis);
            PlotModel.Axes.Add(valueAxis);
            PlotModel.Series.Clear();
            PlotModel.Series.Add(columnSeries);
            PlotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Keeps each row's position: X is the row index times scaleX. A row without a value, or
        /// one whose value fails conversion and is skipped, leaves a gap. For example, with scaleX
        /// 0.5 and row 2 empty, points sit at X 0, 0.5 and 1.5.
        /// </summary>
        private void BuildLinearGraph(bool isDefaultScale = false)
        {
            var data = new List<DataPoint>();

            for (var i = 0; i < Data.Count; i++)
            {
                if (Data[i].Value != null)
                {
                    try
                    {
                        data.Add(new DataPoint(i * scaleX, Convert.ToDouble(Data[i].Value)));
                    }
                    catch { }
                }
            }

            var lineSeries = new LineSeries
            {
                ItemsSource = data,
                Color = OxyColors.Blue,
                StrokeThickness = 0.7
            };
            var xAxis = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                Title = Resources.ModuleDebuggerViewModel_Sample
            };
            var yAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                Title = Resources.ModuleDebuggerViewModel_ValueInModules
            };

            // Установка границ по диапазону значений данных;
            // Применяесться только при считывании значений параметров;
            if (data.Count > 0 & isDefaultScale)
            {
                // Здесь также можно установить минимальное и максимальное значения  осей:
                xAxis.Minimum = data.Min(x => x.X);
                // The fitted X range follows scaleX, so a scale of 2 over five rows spans 0 to 8.
                xAxis.Maximum = data.Max(x => x.X);

                yAxis.Minimum = data.Min(x => x.Y);
                yAxis.Maximum = data.Max(x => x.Y);
            }

            PlotModel.Axes.Clear();
            PlotModel.ResetAllAxes();
            PlotModel.Axes.Add(xAxis);
            PlotModel.Axes.Add(yAxis);
            PlotModel.Series.Clear();
            PlotModel.Series.Add(lineSeries);
            PlotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Chooses the chart type from isLinearPlotChecked. isDefaultScale true fits the axes to
        /// the data, as after a single read or a plot option change; false lets OxyPlot range them,
        /// as in cyclic reads.
        /// </summary>
        private void BuildGraph(bool isDefaultScale = false)
        {
            if (isLinearPlotChecked)
            {
                BuildLinearGraph(isDefaultScale);  // Построение линейного графика
            }
            else
            {
                BuildHistogramGraph(isDefaultScale); // Построение гистограммы
            }
        }
    }
}
