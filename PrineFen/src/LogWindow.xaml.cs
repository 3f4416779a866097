/*
 * Collects communicator traffic into one shared log window, with one tab per registered
 * communicator. Register and unregister run on the UI dispatcher, so the static map and the tabs
 * are only touched on that thread. Each tab keeps its event handler in Tag so the same delegate
 * can later be detached. Closing only hides the window, so the single lazily created instance
 * stays valid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PrineFen.Interfaces.Communicators;

namespace PrineFen
{
    /// <summary>
    /// Окно журнала обмена: по вкладке на каждый зарегистрированный коммуникатор.
    /// </summary>
    public partial class LogWindow : Window
    {
        private static LogWindow instance;
        private static readonly Dictionary<ICommunicator, TabItem> loggers = new Dictionary<ICommunicator, TabItem>();

        private LogWindow()
        {
            InitializeComponent();
        }

        private static LogWindow Instance => instance ?? (instance = new LogWindow());

        public static void RegisterCommunicationLogger(string title, ICommunicator communicator)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A null or already registered communicator is ignored, so repeat calls never add
                // a second tab or handler.
                if (communicator == null || loggers.ContainsKey(communicator))
                    return;

                var settings = new CommunicationLoggerSettingsViewModel();
                EventHandler<CommunicationStateEventArgs> handler = (s, e) => settings.SendTheMessageToRichTextBox(e);
                communicator.CommunicationStateEvent += handler;

                // The handler is stored in Tag because unsubscribing needs this exact delegate
                // instance; a new lambda would not match it.
                var tab = new TabItem { Header = title, Content = settings, Tag = handler };
                loggers.Add(communicator, tab);
                Instance.tabs.Items.Add(tab);
            }));
        }

        public static void UnregisterCommunicationLogger(ICommunicator communicator)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (communicator == null || !loggers.TryGetValue(communicator, out TabItem tab))
                    return;

                // Detaches before removing the tab so the log view stops receiving events.
                communicator.CommunicationStateEvent -= (EventHandler<CommunicationStateEventArgs>)tab.Tag;
                loggers.Remove(communicator);
                Instance.tabs.Items.Remove(tab);
            }));
        }

        public static void ShowLogs()
        {
            Instance.Show();
            Instance.Activate();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // окно только скрывается: журналы продолжают накапливаться
            e.Cancel = true;
            // Hides instead of closing so Instance is never a closed window that cannot be shown
            // again.
            Hide();
        }
    }
}
