using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using PrineFen.Common.MVVM;
using PrineFen.Interfaces.Communicators;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.Interfaces.Plugins
{
    public abstract class NodeEditorBase : ViewModelBase, IPlugin
    {
        /// <summary>
        /// Имя плагина
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Хост-супервайзер плагина
        /// </summary>
        protected IHostSupervisor Host { get; set; }

        /// <summary>
        /// Параметры текущей ноды
        /// </summary>
        protected List<IParameter> Parameters { get; set; }

        /// <summary>
        /// Визуальное представление плагина
        /// </summary>
        public virtual Visual View
        {
            get
            {
                if (contentControl == null)
                {
                    contentControl = new ContentControl { Focusable = true, Content = this };
                    contentControl.Resources.MergedDictionaries.Add(GetResourceDictionary());
                }

                return contentControl;
            }
        }

        /// <summary>
        /// Установить хост-супервизор
        /// </summary>
        /// <param name="host">Хост-супервайзер</param>
        public virtual void SetHost(IHostSupervisor host)
        {
            Host = host;
            Host.Communicator.ConnectionChanged += (s, e) => ConnectionChanged(e.IsConnected);
            if (host.ModuleConfiguration.AlarmLogicParameter == null)
            {
                return;
            }

            host.ModuleConfiguration.AlarmLogicParameter.ModuleValueOrCurrentValueChanged += (s, e) =>
            {
                if (!e.IsModuleValueChanged)
                {
                    return;
                }

                if (previousIsLockedAlarmLogic != Host.ModuleConfiguration.IsLockedAlarmLogic)
                {
                    AlarmLogicChanged(host.ModuleConfiguration.IsLockedAlarmLogic);
                }

                previousIsLockedAlarmLogic = Host.ModuleConfiguration.IsLockedAlarmLogic;
            };
        }

        /// <summary>
        /// Изменился статус подключения модуля 
        /// </summary>
        /// <param name="isConnected"></param>
        protected virtual void ConnectionChanged(bool isConnected)
        {
        }

        /// <summary>
        /// Изменилась настройка "Кодировка логики оповещения"
        /// </summary>
        protected virtual void AlarmLogicChanged(bool? isLocked)
        {
        }

        /// <summary>
        /// Установить параметры
        /// </summary>
        /// <param name="parameter">Параметры</param>
        public virtual void SetParameters(IEnumerable<IParameter> parameter)
        {
            Parameters = new List<IParameter>();
            Parameters.AddRange(parameter);
        }

        /// <summary>
        /// Обновить параметры
        /// </summary>
        /// <remarks>Параметры получают значения из кэша</remarks>
        public virtual void Refresh()
        {
        }

        /// <summary>
        /// Обновить обновляемые параметры
        /// </summary>
        /// <remarks>Параметры получают значения модуля, проводится опрос модуля</remarks>
        public virtual void RefreshRefreshingParameters()
        {
            Refresh();
        }

        /// <summary>
        /// Получить группу ресурсов
        /// </summary>
        /// <returns>Группа ресурсов</returns>
        protected virtual ResourceDictionary GetResourceDictionary()
        {
            return new ResourceDictionary();
        }

        /// <summary>
        /// Кэшированный контрол
        /// </summary>
        private ContentControl contentControl;

        /// <summary>
        /// Значение логики оповещений на предыдущем шаге
        /// </summary>
        private bool? previousIsLockedAlarmLogic;
    }
}
