/*
 * A step-by-step wizard that shows each WizardPage added to WizardPages as a tab headed "Step N".
 * The Back, Next and Finish buttons first raise SelectedPageChanged with the current and target
 * index. Any handler can set Canceled to keep the wizard on its page. Otherwise the tab index
 * changes, and _updateButtonsVisibility works out which buttons to show from the new position.
 * Finish and any change of IsWizardEnable both return the wizard to the first tab.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using PrineFen.Common.Styles.Properties;

namespace PrineFen.Common.Styles
{
    /// <summary>
    /// Логика взаимодействия для Wizard.xaml
    /// </summary>
    public partial class Wizard
    {
        /// <summary>
        /// Зависимое свойство для страниц
        /// </summary>
        public static readonly DependencyProperty WizardPagesProperty =
            DependencyProperty.Register("WizardPages", typeof(ObservableCollection<WizardPage>), typeof(Wizard));

        /// <summary>
        /// Зависимое свойство для доступности навигации
        /// </summary>
        public static readonly DependencyProperty IsWizardEnableProperty =
            DependencyProperty.Register( 
                "IsWizardEnable", typeof(bool), typeof(Wizard),
                new FrameworkPropertyMetadata(
                    true,
                    (s, e) =>
                    {
                        ( (Wizard)s ).ButtonsStackPanel.IsEnabled = (bool)e.NewValue;
                        ( (Wizard)s ).TabControl.SelectedIndex = 0;
                        ( (Wizard)s )._updateButtonsVisibility();
                    } ) );

        /// <summary>
        /// страницы
        /// </summary>
        public ObservableCollection<WizardPage> WizardPages
        {
            get { return (ObservableCollection<WizardPage>) GetValue(WizardPagesProperty); }
            set { SetValue(WizardPagesProperty, value); }
        }

        /// <summary>
        /// Доступность навигации
        /// </summary>  
        public bool IsWizardEnable
        {
            get { return (bool)GetValue(IsWizardEnableProperty); }
            set { SetValue(IsWizardEnableProperty, value); }
        }

        /// <summary>
        /// Changing SelectedIndex through this TabControl does not raise SelectedPageChanged and
        /// does not refresh the buttons.
        /// </summary>
        public TabControl GetTab => TabControl;

        /// <summary>
        ///  Событие: выбранный индекс изменен
        /// </summary>
        public event EventHandler<SelectedPageChangedEventArgs> SelectedPageChanged;

        /// <summary>
        /// Генерация события: выбранный индекс изменен
        /// </summary>
        /// <param name="oldVal">Старое значение</param>
        /// <param name="newVal">Новое значение</param>

        private bool _onSelectedPageIndexChangedAndReturnIsCanceled( EMovePageIndexType movePageIndexType, int oldVal, int newVal)
        {
            // Canceled starts false, so the move goes ahead when there are no subscribers.
            var arg = new SelectedPageChangedEventArgs( this, movePageIndexType, oldVal, newVal);
            SelectedPageChanged?.Invoke(this, arg);
            // Handlers run synchronously before this returns, and the value left by the last
            // handler decides the result.
            return arg.Canceled;
        }

        public Wizard()
        {
            InitializeComponent();
            BackButton.Content = Properties.Resources.Back;
            FinishButton.Content = Properties.Resources.Finish;
            // Only this collection instance gets the CollectionChanged handler below, so only
            // pages added to it become tabs.
            WizardPages = new ObservableCollection<WizardPage>();

            TabControl.FontSize = 14;

            WizardPages.CollectionChanged += (s, e) =>
            {
                // Removals, moves and resets are ignored, so tabs that already exist stay as they
                // are.
                if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add ) return;

                foreach (WizardPage item in e.NewItems)
                {
                    // This is set as a local value, so the page keeps the wizard's DataContext as
                    // it was when the page was added and does not follow later changes.
                    item.DataContext = DataContext;

                    var tabItems = TabControl.Items;

                    // Count already includes the new page, so adding a third page gives the header
                    // Step + " 3".
                    tabItems.Add( new TabItem 
                    { 
                        Header = Properties.Resources.Step + " " + WizardPages.Count.ToString(),
                        Content = item,
                        MinWidth = 40
                    } );
                }
                // When a second page is added, the first page switches from showing Finish to
                // showing Next.
                _updateButtonsVisibility();
            };
            // With no pages, SelectedIndex is -1 and Count is 0, so only Next is shown.
            _updateButtonsVisibility();
        }

        /// <summary>
        /// Блокировка/разблокировка кнопок
        /// </summary>
        private void _updateButtonsVisibility()
        {
            // An index of -1 (nothing selected) is treated the same as the first page.
            if ( TabControl.SelectedIndex <= 0 )
            {
                // A single page is both first and last, so Finish is the only button shown.
                if (TabControl.Items.Count == 1)
                {
                    BackButton.Visibility = Visibility.Collapsed;
                    NextButton.Visibility = Visibility.Collapsed;
                    FinishButton.Visibility = Visibility.Visible;
                }
                else
                {
                    BackButton.Visibility    = Visibility.Collapsed;
                    NextButton.Visibility    = Visibility.Visible;
                    FinishButton.Visibility = Visibility.Collapsed;
                }
            }
            else if ( TabControl.SelectedIndex >= TabControl.Items.Count - 1 )
            {
                // On the last of several pages, Back and Finish are shown.
                BackButton.Visibility    = Visibility.Visible;
                NextButton.Visibility    = Visibility.Collapsed;
                FinishButton.Visibility = Visibility.Visible;
            }
            else if ((TabControl.SelectedIndex > 0) && (TabControl.SelectedIndex < TabControl.Items.Count - 1))
            {
                // On a middle page, Back and Next are shown.
                BackButton.Visibility = Visibility.Visible;
                NextButton.Visibility = Visibility.Visible;
                FinishButton.Visibility = Visibility.Collapsed;
            }
        }

        private void BackButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Back is only visible when the index is above 0, so the target index is never below
            // 0; a cancelled move leaves the index and the buttons unchanged.
            if ( this._onSelectedPageIndexChangedAndReturnIsCanceled( EMovePageIndexType.Previous, TabControl.SelectedIndex, TabControl.SelectedIndex - 1 ) ) return;

            // The index change raises SelectionChanged, which relabels the Next button before the
            // buttons are refreshed.
            --TabControl.SelectedIndex;
            _updateButtonsVisibility();
        }

        private void NextButton_OnClick(object sender, RoutedEventArgs e)
        {
            // For example, on the first of three pages the args carry OldIndex 0 and NewIndex 1.
            if (this._onSelectedPageIndexChangedAndReturnIsCanceled(EMovePageIndexType.Next, TabControl.SelectedIndex, TabControl.SelectedIndex + 1)) return;

            ++ TabControl.SelectedIndex;
            _updateButtonsVisibility();
        }

        private void FinishButton_OnClick(object sender, RoutedEventArgs e)
        {
            // NewIndex is 0 because finishing returns the wizard to the first tab.
            if (this._onSelectedPageIndexChangedAndReturnIsCanceled(EMovePageIndexType.Finish, TabControl.SelectedIndex, 0)) return;

            TabControl.SelectedIndex = 0;
            _updateButtonsVisibility();
        }

        private void TabControl_OnSelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            // The Next button reads "Start" on the first tab and "Next" on every other tab.
            NextButtonTextBox.Text = ( TabControl.SelectedIndex == 0 ? Properties.Resources.Start : Properties.Resources.Next );
        }
    }
}
