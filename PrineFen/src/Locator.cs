/*
 * Holds static state shared across the app: the active visual controller (assigned by
 * MainViewModel's constructor), the recent-configurations view model, a lock object and the
 * current user's rights.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using PrineFen.Communicators;
using PrineFen.Communicators.CommunicatorBase;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.Storage;
using PrineFen.View.Tabs;
using PrineFen.ViewModel;
using PrineFen.XmlModuleConfigurationsProvider;

namespace PrineFen
{
    class Locator
    {
        internal static IVisualController VisualController { get; set; }

        public static RecentConfigurationsViewModel RecentConfigurationsStorage { get; internal set; }
        public static void OpenConfigurationWithConfirmIfRequired(Action openConfig)
        {
            // The open action runs at once, with no confirmation step.
            openConfig();
        }

        internal static object _locker = new object();

        internal static List<EUserRight> UserRights = new List<EUserRight>();
    }
}
