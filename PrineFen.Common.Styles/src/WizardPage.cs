using System.Windows;
using System.Windows.Controls;

namespace PrineFen.Common.Styles
{
    /// <summary>
    /// Страница для Wizard
    /// </summary>
    public class WizardPage : ContentControl
    {
        /// <summary>
        /// Зависимое свойство для заголовка страницы
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof (string), typeof (WizardPage));

        /// <summary>
        /// Заголовок страницы
        /// </summary>
        public string Title
        {
            get { return (string) GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }
}
