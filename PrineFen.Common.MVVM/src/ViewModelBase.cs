/*
 * Base for view models. RaisePropertyChanged notifies bindings and takes the calling property's
 * name by default through CallerMemberName. Cleanup is an empty hook that derived models override.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PrineFen.Common.MVVM
{
    /// <summary>
    /// Базовый класс моделей представления
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Освобождение ресурсов модели
        /// </summary>
        public virtual void Cleanup()
        {
        }
    }
}
