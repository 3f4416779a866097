/*
 * Keeps the open tabs and builds a WPF Grid that shows the content of every checked tab, either
 * stacked or side by side, with GridSplitters between them. AddTab subscribes to each tab's
 * CheckedChanged and queues the tab onto the dispatcher. Check changes, removals and alignment
 * changes all lead to UpdateCheckedTabsEditors, which rebuilds the grid and publishes it through
 * Content. ContentControls are cached in existConfigEditors and matched by tab content, so an
 * editor is moved from the old grid to the new one instead of being recreated. When the last tab
 * closes, the main view model is told to show recent configurations.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using PrineFen.Common.MVVM;
using PrineFen.Interfaces.Configurations;
using PrineFen.View.Tabs;

namespace PrineFen.ViewModel
{
    public class TabsPanelViewModel : ViewModelBase
    {
        private readonly MainViewModel mainViewModel;
        /// <summary>
        /// Each cached control is bound to one tab's Content and is found again by reference
        /// comparison of Content. RemoveTab drops the entry for a closed tab.
        /// </summary>
        private readonly List<ContentControl> existConfigEditors = new List<ContentControl>();
        private Visibility alignmentVisibility;
        private Alignment selectedAlignment;

        public TabsPanelViewModel(MainViewModel _mainViewModel)
        {
            mainViewModel = _mainViewModel;
            Tabs = new ObservableCollection<ITab>();
            AlignmentsSource = new List<Alignment>
                {
                    new Alignment(EAlignment.Vertical),
                    new Alignment(EAlignment.Horizontal)
                };
            // The setter already runs a rebuild here. It sees no tabs, publishes an empty Grid and
            // sets AlignmentVisibility to Visible, because 0 is not 1. AlignmentsSource must
            // therefore be filled first.
            SelectedAlignment = AlignmentsSource[0];
            // Writing the field directly undoes the Visible set by that rebuild, without raising a
            // notification.
            alignmentVisibility = Visibility.Collapsed;
        }

        public List<Alignment> AlignmentsSource { get; set; }

        public Alignment SelectedAlignment 
        { 
            get
            { 
                return selectedAlignment; 
            }
            set
            { 
                selectedAlignment = value;
                RaisePropertyChanged("SelectedAlignment");
                // Every assignment rebuilds the whole grid, even when the value is unchanged.
                UpdateCheckedTabsEditors();
            }
        }

        public Visibility AlignmentVisibility
        {
            get { return alignmentVisibility; }
            set { alignmentVisibility = value;
                RaisePropertyChanged("AlignmentVisibility");
            }
        }

        public ObservableCollection<ITab> Tabs { get; }

        public object Content { get; set; }

        public void RemoveTab(ITab tab)
        {
            Tabs.Remove(tab);
            // If no cached control matches, Find yields null, and List.Remove(null) simply returns
            // false.
            existConfigEditors.Remove(existConfigEditors.Find(x => x.Content == tab.Content));

            // If tabs remain but none is checked, the last one is checked and no rebuild is done
            // here. Otherwise the grid is rebuilt and the selector is forced hidden, overriding
            // what the rebuild set.
            if (Tabs.Count > 0 && Tabs.ToList().FindAll(x => x.IsChecked == true).Count == 0)
            {
                Tabs[Tabs.Count - 1].CheckWithNotification();
            }
            else
            {
                UpdateCheckedTabsEditors();
                AlignmentVisibility = Visibility.Collapsed;
            }
            if (Tabs.Count == 0)
                mainViewModel.RecentConfigurationsVisible = true;
        }

        public void AddTab(ITab tab)
        {
            // The handler is attached before the duplicate check below. A non-null argument
            // unchecks every other tab, so only that tab stays checked. A null argument skips this
            // and only rebuilds.
            tab.CheckedChanged += t =>
                {
                    if (t != null)
                    {
                        foreach (ITab item in Tabs)
                        {
                            if (item != t)
                            {
                                item.IsChecked = false;
                            }
                        }
                    }
                    UpdateCheckedTabsEditors();
                };
            // The same tab instance is never added twice.
            if (Tabs.ToList().Find(x => x == tab) == null)
            {
                // Tabs is changed on the UI thread, so the new tab is not yet in Tabs when AddTab
                // returns.
                Locator.VisualController.Dispatcher.BeginInvoke(
                   new Action( () =>
                    {
                        Tabs.Add(tab);
                        // The count includes the new tab. Example: two tabs already checked gives
                        // a count of 2 or more, so the new tab joins the multi-check. With one
                        // checked tab, the new tab takes the single check.
                        if (Tabs.ToList().FindAll(x => x.IsChecked).Count <= 1)
                        {
                            tab.CheckWithNotification();
                        }
                        else
                        {
                            tab.MultiCheckWithNotification(true);
                        }
                    }
                   ));
            }
        }

        internal int GetCheckedTabs()
        {
            return Tabs.ToList().FindAll(x => x.IsChecked).Count;
        }

        private void UpdateCheckedTabsEditors()
        {
            List<ITab> checkedTabs = Tabs.ToList().FindAll(x => x.IsChecked);

            // The selector is shown with zero or two or more checked tabs, and hidden when exactly
            // one is checked.
            AlignmentVisibility = checkedTabs.Count != 1 ? Visibility.Visible : Visibility.Collapsed;

            // A new Grid is built on each call; the previous one is dropped once Content is
            // replaced.
            Grid grid = new Grid();

            #region horizontal alignment
            if (SelectedAlignment.Type == EAlignment.Horizontal)
            {
                int gridItemIndex = 0;
                foreach (ITab checkedTab in checkedTabs)
                {
                    // With three checked tabs the columns become star, auto, star, auto, star.
                    // Editors go in columns 0, 2 and 4, and splitters in 1 and 3.
                    grid.ColumnDefinitions.Add(new ColumnDefinition());

                    var binding = new Binding();
                    ContentControl existControl = existConfigEditors.Find(x => x.Content == checkedTab.Content);
                    // A cached control is still a child of the previous grid. A WPF element can
                    // have only one logical parent, so it is detached before being added below.
                    if (existControl == null)
                    {
                        existControl = new ContentControl();
                        binding.Source = checkedTab.Content;
                        existControl.SetBinding(ContentControl.ContentProperty, binding);
                        existConfigEditors.Add(existControl);
                    }
                    else
                    {
                        (existControl.Parent as Panel).Children.Remove(existControl);
                    }
                    grid.Children.Add(existControl);
                    Grid.SetColumn(existControl, gridItemIndex);
                    gridItemIndex++;

                    // IndexOf matches by reference, so a splitter follows every editor except the
                    // last.
                    if (checkedTabs.IndexOf(checkedTab) < checkedTabs.Count - 1)
                    {
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
                        var splitter = new GridSplitter { Width = 7, 
                            Margin = new Thickness( 3, 10, 3, 10),
                            VerticalAlignment = VerticalAlignment.Stretch,
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Center
                        };
                        grid.Children.Add(splitter);
                        Grid.SetColumn(splitter, gridItemIndex);
                        gridItemIndex++;
                    }
                }
            }
            #endregion

            #region vertical alignment
            // This mirrors the horizontal layout using rows, with thin DimGray splitters that
            // stretch across the width.
            if (SelectedAlignment.Type == EAlignment.Vertical)
            {
                int gridItemIndex = 0;
                foreach (ITab checkedTab in checkedTabs)
                {
                    grid.RowDefinitions.Add(new RowDefinition());

                    var binding= new Binding();
                    ContentControl existControl = existConfigEditors.Find(x => x.Content == checkedTab.Content);
                    if (existControl == null)
                    {
                        existControl = new ContentControl();
                        binding.Source = checkedTab.Content;
                        existControl.SetBinding(ContentControl.ContentProperty, binding);
                        existConfigEditors.Add(existControl);
                    }
                    else
                    {
                        (existControl.Parent as Panel).Children.Remove(existControl);
                    }
                    grid.Children.Add(existControl);
                    Grid.SetRow(existControl, gridItemIndex);
                    gridItemIndex++;

                    if (checkedTabs.IndexOf(checkedTab) < checkedTabs.Count - 1)
                    {
                        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });
                        var splitter = new GridSplitter { Height = 3,
                            Margin = new Thickness(10, 0, 10, 0),
                            Background = Brushes.DimGray,
                            VerticalAlignment = VerticalAlignment.Center,
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
                        };
                        grid.Children.Add(splitter);
                        Grid.SetRow(splitter, gridItemIndex);
                        gridItemIndex++;
                    }
                }
            }
             #endregion

            // Content is a plain auto-property, so the change notification is raised by hand.
            Content = grid;
            RaisePropertyChanged("Content");
        }

        /// <summary>
        /// Only TabModuleConfigurationViewModel tabs whose module name equals the given name get
        /// accented. Accents that are already set stay set; ClearConfigurationAccents resets them
        /// on every tab.
        /// </summary>
        public void AccentConfigurations(IModuleLayoutInfo configurationInfo)
        {
            foreach (var item in Tabs)
            {
                var editor = item as TabModuleConfigurationViewModel;
                if (editor != null)
                {
                    if (configurationInfo.Name == editor.Model.ModuleConfiguration.ModuleInfo.Name)
                    {
                        editor.IsAccented = true;
                    }
                }
            }
        }

        public void ClearConfigurationAccents()
        {
            foreach (var item in Tabs)
            {
                item.IsAccented = false;
            }
        }

        /// <summary>
        /// Each tab is disposed, but Tabs and the editor cache are left as they are.
        /// </summary>
        public void Dispose()
        {
            foreach (var item in Tabs)
            {
                item.Dispose();
            }
        }
    }
}
