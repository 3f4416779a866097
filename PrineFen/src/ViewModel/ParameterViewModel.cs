/*
 * Wraps one device parameter for display and editing, showing its name, address, bit layout and
 * tooltip texts. The value editor is a plugin that is created the first time ValueEditor is read.
 * Text typed into that editor comes back through ValueEditorValueChanged, which parses it with the
 * parameter's data type, stores it as CurrentValue and hands an undo step to the creator's
 * callback. When the parameter reports a change, empty or read-only parameters take over the
 * module value, and the mismatch flag is computed again. Every path that sets CurrentValue from
 * code calls UpdateValueEditor, so the editor text and the validity flag follow the value.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PrineFen.Common.MVVM;
using PrineFen.DefaultPlugins;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.Interfaces.Plugins;
using PrineFen.Properties;
using PrineFen.XmlModuleConfigurationsProviderDataTypes.DataTypes;
using PrineFen.XmlModuleConfigurationsProvider;
using System.Windows.Controls;

namespace PrineFen.ViewModel
{
	public class ParameterViewModel : ViewModelBase
	{
		public Visibility TextBoxWithTipVisibility
		{
			get
			{
				// Users with the ModuleDebugger right see the text box with the tip. All other
				// users see the one without it, since the next property inverts this one.
				if (Locator.UserRights.Contains(EUserRight.ModuleDebugger))
					return Visibility.Visible;
				return Visibility.Collapsed;
			}
		}

		public Visibility TextBoxWithoutTipVisibility
		{
			get
			{
				if (TextBoxWithTipVisibility == Visibility.Visible)
					return Visibility.Collapsed;
				else
					return Visibility.Visible;
			}
		}

		/// <summary>
		/// Родительская группа параметров
		/// </summary>
		public DefaultNodeEditorViewModel GroupViewModel { get; private set; }

		public IParameter Parameter { get; private set; }

		/// <summary>
		/// Номер первого значащего бита целочисленного параметра
		/// </summary>
		public string BitOffset
		{
			get
			{
				// Bit offset and bit length exist only for enum data types. Any other type, or an
				// unset value, shows a dash.
				if (Parameter.DataType is EnumDataType dataType)
				{
					if (dataType.BitOffset != null)
						return dataType.BitOffset.Value.ToString();
					return "-";
				}
				return "-";
			}
		}

		/// <summary>
		/// Количество значащих бит целочисленного параметра
		/// </summary>
		public string BitLength
		{
			get
			{
				if (Parameter.DataType is EnumDataType dataType)
				{
					if (dataType.BitLength != null)
						return dataType.BitLength.Value.ToString();
					return "-";
				}
				return "-";
			}
		}

		/// <summary>
		/// Обозначает, что значение совпадает с содержимым строки поиска
		/// </summary>
		public bool IsFoundTextMatched
		{
			get
			{
				return isFoundTextMatched;
			}
			set
			{
				isFoundTextMatched = value;
				RaisePropertyChanged("IsFoundTextMatched");

				// Only a match is passed upward: the group is marked and all its parents are
				// expanded. Clearing the flag leaves the group's state as it was.
				if (isFoundTextMatched)
				{
					GroupViewModel.IsContainsParametersWithFoundTextMatched = true;
					GroupViewModel.ExpandAllParentGroups(GroupViewModel, true);
				}
			}
		}

		/// <summary>
		/// Имя параметра
		/// </summary>
		public string Name
		{
			get
			{
				// The unit follows a comma, so a name "Voltage" with the unit "V" is shown as
				// "Voltage, V".
				if (Parameter.Format != null && !string.IsNullOrEmpty(Parameter.Format.UnitMeasure))
					return Parameter.Name + ", " + Parameter.Format.UnitMeasure;
				else
					return Parameter.Name;
			}
		}

		/// <summary>
		/// Адрес регистра параметра как строка
		/// </summary>
		public string Address
		{
			get
			{
				return XmlConfigurationParser.GetAddressAsString(Parameter.Register);
			}
		}

		public Visibility DisableValueEditorBorderVisibility
		{
			get
			{
				if (IsEnabledValueEditor)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		public bool IsEnabledValueEditor
		{
			get
			{
				// The editor is disabled for private-write parameters unless the user holds the
				// matching right. It is also disabled for read-only registers, whatever the user's
				// rights.
				if (Parameter.IsPrivateWriteAccess && !Locator.UserRights.Contains(EUserRight.PrivateWriteAccessParametersWriteToModule))
					return false;
				if (Parameter.Register.AccessMode == ERegisterAccessMode.ReadOnly)
					return false;
				return true;
			}
		}

		/// <summary>
		/// Параметр подсвечен
		/// </summary>
		public bool Accent
		{
			get
			{
				return accent;
			}
			set
			{
				accent = value;
				RaisePropertyChanged("Accent");
			}
		}

		/// <summary>
		/// Текст подсказки для кнопки сброса значения параметра в null
		/// </summary>
		public string ResetBtnToolTip
		{
			get
			{
				// The newline is the first format argument, so a {0} placeholder in the resource
				// text breaks the tooltip into lines.
				return string.Format(Resources.ResetValue, Environment.NewLine);
			}
		}

		/// <summary>
		/// Текущее значение параметра не совпадает с последним запрошенным значением из модуля
		/// </summary>
		public bool CurrentValueIsNotEqualModuleValue { get; private set; }

		#region команды

		public ICommand ClearValueCommand { get; private set; }

		#endregion комманды

		#region детали реализации

		/// <summary>
		/// Receives each ParameterUndoCommand this view model creates, so that it can be undone
		/// later.
		/// </summary>
		readonly Action<ISimpleCommand> addCommandAction;
		readonly ModuleLayoutViewModel configurationViewModel;

		bool accent;

		bool isFoundTextMatched;

		CellValueEditorBase valueEditor;
		public CellValueEditorBase ValueEditor
		{
			get
			{
				// The first read creates the editor, so a view binding to this property is what
				// builds the plugin.
				LoadValueEditor();
				return valueEditor;
			}
		}
		bool valueIsNotValid;
		public bool ValueIsNotValid
		{
			get
			{
				return valueIsNotValid;
			}
			set
			{
				valueIsNotValid = value;
				RaisePropertyChanged("ValueIsNotValid");
			}
		}

		public string GroupName
		{
			get
			{
				return Parameter.SeparatorGroupName;
			}
		}

		/// <summary>
		/// Доступно описание
		/// </summary>
		public bool ToolTipDescriptionEnabled
		{
			get
			{
				if (string.IsNullOrEmpty(Parameter.Description))
					return false;
				return true;
			}
		}

		/// <summary>
		/// Описание
		/// </summary>
		public string ToolTipDescription
		{
			get
			{
				if (string.IsNullOrEmpty(Parameter.Description))
					return "-";
				return Parameter.Description;
			}
		}

		/// <summary>
		/// Текущее значение
		/// </summary>
		public string ToolTipCurrentValue
		{
			get
			{
				if (Parameter.CurrentValue == null) return "null";
				return Parameter.CurrentValue.ToString();
			}
		}

		/// <summary>
		/// Модульное значение
		/// </summary>
		public string ToolTipModuleValue
		{
			get
			{
				if (Parameter.ModuleValue == null) return "null";
				return Parameter.ModuleValue.ToString();
			}
		}

		public string ReportValue
		{
			get
			{
				// Reading ValueEditor loads the editor if it does not exist yet, so the report
				// text normally comes from the editor's own formatting.
				if (ValueEditor == null)
				{
					if (Parameter.CurrentValue == null) return "null";
					return Parameter.CurrentValue.ToString();
				}
				return ValueEditor.ReportValue;
			}
		}

		/// <summary>
		/// Адрес
		/// </summary>
		public string ToolTipAddress
		{
			get
			{
				return XmlConfigurationParser.GetAddressAsString(Parameter.Register);
			}
		}

		/// <summary>
		/// Параметр обновляется
		/// </summary>
		public string ToolTipIsRefreshing
		{
			get
			{
				if (Parameter.IsRefreshing) return "Да";
				return "Нет";
			}
		}

		#endregion детали реализации

		public ParameterViewModel(IParameter parameter, Action<ISimpleCommand> _addCommandAction, DefaultNodeEditorViewModel groupViewModel, ModuleLayoutViewModel _configurationViewModel)
		{
			Parameter = parameter;
			// A module-value change makes an empty or read-only parameter adopt the module value
			// and refreshes the editor. Any change, of either value, runs the comparison again.
			parameter.ModuleValueOrCurrentValueChanged += (s, e) =>
			{
				if (e.IsModuleValueChanged)
				{
					if (Parameter.CurrentValue == null || Parameter.Register.AccessMode == ERegisterAccessMode.ReadOnly)
						Parameter.CurrentValue = Parameter.ModuleValue;
					UpdateValueEditor();
				}
				CompareModuleValueWithCurrentValue();
			};

			addCommandAction = _addCommandAction;
			configurationViewModel = _configurationViewModel;

			GroupViewModel = groupViewModel;

			ClearValueCommand = new RelayCommand(ResetToNullValue);
		}

		public void ResetToNullValue()
		{
			// A value that is already null records no undo step.
			if (Parameter.CurrentValue == null) return;
			// The undo step is recorded before the value changes, so it holds the old value.
			addCommandAction.Invoke(new ParameterUndoCommand(this, Parameter.CurrentValue, null));
			Parameter.CurrentValue = null;
			UpdateValueEditor();
		}

		public void SetDefaultValue()
		{
			// Unlike ResetToNullValue, this records an undo step even when the current value
			// already equals the default.
			var defaultValue = Parameter.DataType.DefaultValue(Parameter.Register.Content.Length, 0);
			addCommandAction.Invoke(new ParameterUndoCommand(this, Parameter.CurrentValue, defaultValue));
			Parameter.CurrentValue = defaultValue;
			UpdateValueEditor();
		}

		/// <summary>
		/// Метод, сравнивающий параметр с тем, который записан в модуле
		/// </summary>
		public void CompareModuleValueWithCurrentValue()
		{
			// True only when a communication view exists, its selected communicator is connected,
			// the data type reports the two values as unequal, a current value is set and no
			// refresh is running. A null current value therefore never shows as differing.
			CurrentValueIsNotEqualModuleValue = GroupViewModel.ConfigurationViewModel.
				CommunicationView != null &&
				GroupViewModel.ConfigurationViewModel.CommunicationView.
				SelectedCommunicator.Communicator.IsConnected == true &&
				Parameter.DataType.IsEqualsValues(Parameter.ModuleValue, Parameter.CurrentValue) == false &&
				Parameter.CurrentValue != null &&
				Parameter.IsRefreshing == false;
			RaisePropertyChanged("CurrentValueIsNotEqualModuleValue");
			// The group then works out again whether any of its parameters still differ from the
			// module.
			GroupViewModel.UpdateIsContainsNotWriteParameters();
		}

		/// <summary>
		/// Скопировать значение из модуля в окно
		/// </summary>
		public void CopyModuleValueToCurrentValue()
		{
			// Write-only registers keep their current value. This copy records no undo step.
			if (Parameter.Register.AccessMode == ERegisterAccessMode.WriteOnly)
				return;

			Parameter.CurrentValue = Parameter.ModuleValue;
			UpdateValueEditor();
		}

		public void CommitCurrentValue()
		{
			if (Parameter.Register.AccessMode == ERegisterAccessMode.ReadOnly)
				return;
			// The data type writes CurrentValue into Register.Content. Read-only registers are
			// skipped, so their content stays as it was.
			Parameter.DataType.CommitValue(Parameter.CurrentValue, Parameter.Register.Content, 0);
		}

		public void ShowAccent()
		{
			// The group's state is read before the group is selected. The accent stays on only
			// when the group was closed and had to be opened here. For an already open group it is
			// set and cleared at once, which still raises two change notifications.
			bool groupIsOpened = GroupViewModel.IsSelected;
			if (GroupViewModel.IsSelected == false)
				GroupViewModel.IsSelected = true;
			Accent = true;

			if (groupIsOpened)
				Accent = false;
		}

		public EventHandler ShowAccentEvent;

		internal void UpdateValueEditor()
		{
			// Before the editor exists there is nothing to refresh. LoadValueEditor calls this
			// method itself once the editor has been created.
			if (valueEditor == null)
				return;

			if (Parameter.CurrentValue == null)
				valueEditor.UpdateValue(null);
			else
				valueEditor.UpdateValue(Parameter.DataType.ConvertToString(Parameter.CurrentValue, Parameter.Format));
			// Any value pushed from the model counts as valid, which clears an earlier parse
			// error.
			ValueIsNotValid = false;
		}

		void LoadValueEditor()
		{
			if (valueEditor != null)
				return;
			// The editor plugin is looked up by the data type's cell type name. When none is
			// found, a simple editor is used, and an error message is shown only if a name was
			// given.
			var newPluginInst = PluginHost.GetNewPluginInstanceByName<CellValueEditorBase>(Parameter.DataType.CellTypeName);
			if (newPluginInst != null)
				valueEditor = newPluginInst;
			else
			{
				if (!string.IsNullOrEmpty(Parameter.DataType.CellTypeName))
					Locator.VisualController.ShowInfoMessage(new InfoMessageData("Плагин ячейки '" + Parameter.DataType.CellTypeName + "' не найден", EInfoMessageType.Error, EDelayType.Medium));
				valueEditor = new SimpleCellEditorViewModel();
			}
			// The parameter and the host are set before the first value is pushed. The
			// ValueChanged handler is attached only after that initial value is in the editor.
			valueEditor.SetParameter(Parameter);
			valueEditor.SetHost(configurationViewModel);
			UpdateValueEditor();
			valueEditor.ValueChanged += ValueEditorValueChanged;
		}

		void ValueEditorValueChanged(object sender, CellValueEditorValueChangedEventArgs e)
		{
			// Clearing the editor sets the value to null without recording an undo step.
			if (e.StringValue == null)
			{
				Parameter.CurrentValue = null;
				UpdateValueEditor();
				return;
			}

			// On a failed parse, CurrentValue stays unchanged and ValueIsNotValid is set until the
			// next UpdateValueEditor.
			if (Parameter.DataType.TryParse(e.StringValue, Parameter.Format, out object result))
			{
				var undoValue = Parameter.CurrentValue;
				Parameter.CurrentValue = result;
				UpdateValueEditor();
				// Values are compared by Equals, so typing the value already held records no undo step.
				if (Equals(undoValue, Parameter.CurrentValue))
					return;

				addCommandAction.Invoke(new ParameterUndoCommand(this, undoValue, Parameter.CurrentValue));

				return;
			}
			else
				ValueIsNotValid = true;
		}
	}
}
