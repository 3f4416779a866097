using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using PrineFen.Common.MVVM;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.Interfaces.Plugins
{
    /// <summary>
    /// Имплементация конракта плагина редактора значения параметра в таблице
    /// </summary>
    public abstract class CellValueEditorBase : ViewModelBase, IPlugin
    {
        public event EventHandler<CellValueEditorValueChangedEventArgs> ValueChanged;
       
        /// <summary>
        /// Title плагина
        /// </summary>
        public abstract string Name { get; }

        protected virtual ResourceDictionary GetResourceDictionary()
        {
            return new ResourceDictionary();
        }

        /// <summary>
        /// Обновить значение в контроле. В зависимости от реализации 
        /// контрола/плагина возможен частичный либо полный разбор входного значения.
        /// </summary>
        /// <param name="stringValue">Строковое значение</param>
        public abstract void UpdateValue(string stringValue);
                
        /// <summary>
        /// Параметр который редактируется
        /// </summary>
        protected IParameter Parameter { get; private set; }

        protected IHostSupervisor HostSupervisor { get; private set; }

        public virtual string ReportValue
        {
            get
            {
                return Parameter.ToString();
            }
        }

        /// <summary>
        /// Визуальное представление
        /// </summary>
        public virtual Visual View
        {
            get
            {
                return new ContentControl
                {
                    Focusable = false,
                    Content = this,
                    Resources = { MergedDictionaries = { GetResourceDictionary() } }

                };
            }
        }

        public void SetParameter(IParameter parameter)
        {
            Parameter = parameter;            
        }

        public virtual void SetHost(IHostSupervisor hostSupervisor)
        {
            HostSupervisor = hostSupervisor;
        }

        protected void OnValueChanged(string stringValue)
        {
            ValueChanged?.Invoke(this, new CellValueEditorValueChangedEventArgs(stringValue));
        }
    }
}
