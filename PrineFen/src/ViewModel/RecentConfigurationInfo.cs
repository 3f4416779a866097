/*
 * Describes one recently opened configuration file for display in a list.
 */
using System;
using System.IO;
using System.Windows.Input;
using PrineFen.Common.MVVM;

namespace PrineFen.ViewModel
{
    public class RecentConfigurationInfo:ViewModelBase
    {
        public RecentConfigurationInfo(Action<RecentConfigurationInfo> delete)
        {
            // Deletion is delegated: the owner's callback receives this instance.
            DeleteCommand = new RelayCommand(() => delete.Invoke(this));
        }

        public ICommand DeleteCommand { get; }

        public string FileName { get; set; }
        public string ModuleName { get; set; }
        public DateTime DateTime { get; set; }

        public string ToolTip
        {
            get { return DateTime.ToShortDateString() + " " + DateTime.ToShortTimeString() + "   " + FileName + "   " + ModuleName; }
        }

        public string FullInfo
        {
            get
            {
                // FileInfo throws on a null or empty path, so FileName must be set before FullInfo
                // is read.
                var info = new FileInfo(FileName);
                return info.Name;
            }
        }
    }
}
