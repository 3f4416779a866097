/*
 * Base for communicator widget plugins that expose a communicator object and a WPF view. The
 * static initializer reads a semicolon-separated list of Name=Value pairs from the communication
 * info. It sets each matching public property on the widget's Communicator through reflection,
 * then calls UpdateView so a derived widget can refresh from the new values. View wraps the widget
 * in a ContentControl with the derived class's resource dictionary merged in.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using PrineFen.Common.MVVM;
using PrineFen.Interfaces.Communicators;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.Interfaces.Plugins
{
    /// <summary>
    /// Имплементация контракта плагина виджета коммуникации
    /// </summary>
    public abstract class CommunicatorWidgetBase : ViewModelBase, IPlugin
    {
        public abstract ICommunicator Communicator { get; }

        /// <summary>
        /// Title плагина
        /// </summary>
        public abstract string Title { get; }

        /// <summary>
        /// Имя 
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Получить словарь ресурсов
        /// </summary>
        protected abstract ResourceDictionary GetResourceDictionary();

        /// <summary>
        /// Визуальное представление
        /// </summary>
        public virtual Visual View
        {
            // A new ContentControl is built on every read, so a caller that needs one control
            // should keep the returned instance.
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

        public virtual ECommunicatorWidgetMode DisplayMode { get; set; }

        /// <summary>
        /// communicationInfo must not be null; a null or empty Settings string applies nothing, but
        /// UpdateView still runs.
        /// </summary>
        public static void InitializeCommunicatorWidget(CommunicatorWidgetBase communicatorWidget, ICommunicationInfo communicationInfo)
        {
            if (!string.IsNullOrEmpty(communicationInfo.Settings))
            {
                // For example "Timeout=500;Mode=Fast;" gives three entries, and the trailing empty
                // one is skipped below.
                var settingsList = communicationInfo.Settings.Split(new[] { ';' });
                foreach (var setting in settingsList)
                {
                    if (!string.IsNullOrEmpty(setting))
                    {
                        try
                        {
                            // An entry with no '=' makes the index 1 lookup throw, and the outer
                            // catch skips that entry; spaces around name and value are trimmed.
                            string propertyName = setting.Split('=')[0].Trim(' ');
                            string stringPropertyValue = setting.Split('=')[1].Trim(' ');

                            // Lookup is by exact, case-sensitive name on the runtime type of
                            // Communicator; unknown names are ignored.
                            PropertyInfo propertyInfo = communicatorWidget.Communicator.GetType().GetProperty(propertyName);
                            if (propertyInfo != null)
                            {
                                bool isValueCasted = false;
                                object propertyValue = null;

                                // Enum properties are parsed by name first; if that fails,
                                // Convert.ChangeType is tried, so "500" into an int property
                                // becomes 500.
                                if (propertyInfo.PropertyType.IsEnum)
                                {
                                    try
                                    {
                                        propertyValue = Enum.Parse(propertyInfo.PropertyType, stringPropertyValue);
                                        isValueCasted = true;
                                    }
                                    catch { }
                                }
                                
                                if (!isValueCasted)
                                {
                                    try
                                    {
                                        propertyValue = Convert.ChangeType(stringPropertyValue, propertyInfo.PropertyType);
                                        isValueCasted = true;
                                    }
                                    catch { }
                                }

                                // The property is written only when a conversion succeeded; an
                                // exception from the setter is swallowed by the outer catch.
                                if (isValueCasted)
                                {
                                    propertyInfo.SetValue(communicatorWidget.Communicator, propertyValue, null);
                                }
                            }
                        }
                        catch { }
                    }
                }
            }

            communicatorWidget.UpdateView();
        }

        public virtual void UpdateView()
        {
        }
    }
}
