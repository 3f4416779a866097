/*
 * Keeps the recent-configurations list in one application setting. Entries are joined by '|', and
 * each entry holds the file name, an invariant-culture date and the module name, separated by '#'.
 * Adding an entry puts it at the front. Reload trims the stored history to four readable entries,
 * drops entries whose files no longer exist, keeps only the newest entry per file and publishes
 * the result newest first on the dispatcher. The settings are saved by AddItemLogFileInHistory and
 * by every Reload, which RemoveItem also calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PrineFen.Common.MVVM;
using PrineFen.Properties;
using NLog;

namespace PrineFen.ViewModel
{
    public class RecentConfigurationsViewModel : ViewModelBase
    {
        public ICommand OpenConfigurationFomFileCommand { get; }
        public ICommand OpenConfiguration { get; }
        public ICommand CloseCommand { get; }
        public ObservableCollection<RecentConfigurationInfo> RecentConfigurationInfos { get; }
        public Visibility VisibilityEmptyList { get; private set; }

        /// <summary>
        /// Each read builds a fresh list from the setting, so changes persist only through the
        /// setter. An empty setting reads as a list with one empty entry, which ParseItem rejects.
        /// </summary>
        private static List<string> RecentConfigHistory
        {
            get => Settings.Default.RecentConfigHistory.Split('|').ToList();
            set => Settings.Default.RecentConfigHistory = string.Join("|", value);
        }

        public RecentConfigurationsViewModel(Action selectFromFile, Action<string> openConfigurationFromFile, Action close)
        {
            RecentConfigurationInfos = new ObservableCollection<RecentConfigurationInfo>();
            Reload();
            OpenConfiguration = new RelayCommand(selectFromFile);
            OpenConfigurationFomFileCommand = new RelayCommand<string>(openConfigurationFromFile);
            CloseCommand = new RelayCommand(close);
        }

        public void AddItemLogFileInHistory(RecentConfigurationInfo configurationInfo)
        {
            try
            {
                if (configurationInfo != null && !string.IsNullOrWhiteSpace(configurationInfo.FileName))
                {
                    var stringItem = ConcatString(configurationInfo);
                    var history = RecentConfigHistory;
                    // If the newest stored entry is for the same file, it is replaced, so
                    // reopening a file moves its date forward instead of adding a duplicate. An
                    // unreadable first entry discards the whole history.
                    if (history != null &&
                        history.Count > 0)
                    {
                        var first = ParseItem(history[0]);
                        if (first == null)
                            history = new List<string> { stringItem };
                        else if (first.FileName == configurationInfo.FileName)
                        {
                            history.RemoveAt(0);
                            history.Insert(0, stringItem);
                        }
                        else
                            history.Insert(0, stringItem);
                    }
                    else history = new List<string> { stringItem };
                    RecentConfigHistory = history;
                }
                // A failed save is tried once more; a second failure reaches the outer catch and
                // is only logged.
                try
                {
                    Settings.Default.Save();
                }
                catch
                {
                    Settings.Default.Save();
                }
                Reload();
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e);
            }
        }

        /// <summary>
        /// Must give exactly the stored text of an entry, because RemoveItem finds entries by
        /// string equality. The invariant date format has no fractions of a second, so an entry
        /// that was parsed back reproduces its stored text.
        /// </summary>
        private static string ConcatString(RecentConfigurationInfo info)
        {
            return info.FileName + "#" + info.DateTime.ToString(CultureInfo.InvariantCulture) + "#" + info.ModuleName;
        }

        public void RemoveItem(RecentConfigurationInfo info)
        {
            var history = RecentConfigHistory;
            history.Remove(ConcatString(info));
            RecentConfigHistory = history;
            Reload();
        }
        

        public void Reload()
        {
            ClearNotExistsLogFileInHistory();

            if (RecentConfigHistory == null) return;
            var listInfos = new List<RecentConfigurationInfo>();
            var listRemove = new List<RecentConfigurationInfo>();
            foreach (var information in RecentConfigHistory.Select(ParseItem).
                Where(item => item != null))
            {
                if (File.Exists(information.FileName))
                    listInfos.Add(information);
                else listRemove.Add(information);
            }
            // Each RemoveItem call writes the setting and reloads again, so missing files vanish
            // from the stored history as well as from the list.
            listRemove.ForEach(RemoveItem);
            // Of several entries for one file, only the one with the latest date stays in the
            // displayed list.
            foreach (var group in listInfos.GroupBy(x => x.FileName))
            {
                var maxdate = group.Max(x => x.DateTime);
                foreach (var configurationInfo in group)
                    if (maxdate != configurationInfo.DateTime)
                    {
                        var history = RecentConfigHistory;
                        history.Remove(ConcatString(configurationInfo));
                        RecentConfigHistory = history;
                        listInfos.Remove(configurationInfo);
                    }
            }
            // Reverses DateTime.CompareTo, which gives -1, 0 or 1, so the newest entry comes
            // first.
            listInfos.Sort((x1, x2) =>
            {
                switch (x1.DateTime.CompareTo(x2.DateTime))
                {
                    case -1:
                        return 1;
                    case 0:
                        return 0;
                    case 1:
                        return -1;
                    default:
                        return 0;
                }
            });
            // The bound collection is changed on the dispatcher thread. VisibilityEmptyList
            // becomes Visible when nothing is left to show.
            Locator.VisualController.Dispatcher.BeginInvoke(new Action(() =>
            {
                RecentConfigurationInfos.Clear();
                listInfos.ForEach(x =>
                      {
                          RecentConfigurationInfos.Add(x);
                      });
                VisibilityEmptyList = RecentConfigurationInfos.Count == 0
                ? Visibility.Visible
                : Visibility.Collapsed;
                RaisePropertyChanged(nameof(VisibilityEmptyList));
            }));
        }

        private void ClearNotExistsLogFileInHistory()
        {
            var history = RecentConfigHistory;
            if (history == null || history.Count <= 0) return;
            var i = 0;
            do
            {
                try
                {
                    // Entries are kept from the front while they parse. Once four are kept (i
                    // reaches 4), every later entry is removed, so the stored history holds at
                    // most four readable entries. Example: five valid entries lose the fifth, and
                    // an unreadable second entry is removed without counting.
                    if (i > 3)
                        history.RemoveAt(i);
                    else if (ParseItem(history[i]) != null)
                        i++;
                    else
                        history.RemoveAt(i);
                }
                catch
                {
                    i++;
                }
            } while (history.Count > i);

            RecentConfigHistory = history;
            try
            {
                Settings.Default.Save();
            }
            catch
            {
                Settings.Default.Save();
            }
        }
        private RecentConfigurationInfo ParseItem(string savedItem)
        {
            RecentConfigurationInfo result = null;
            try
            {
                // Empty parts are dropped, so an entry counts only if it splits into exactly three
                // non-empty parts. A date that does not parse is logged and gives null.
                var item = savedItem.Split(new[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
                if (item.Length == 3)
                {
                    result = new RecentConfigurationInfo(RemoveItem)
                    {
                        FileName = item[0],
                        DateTime = DateTime.Parse(item[1], CultureInfo.InvariantCulture),
                        ModuleName = item[2]
                    };
                }
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e);
                result = null;
            }
            return result;
        }
    }
}
