/*
 * Turns each communication exchange into a coloured paragraph in a RichTextBox that the view model
 * owns. The append is queued onto the UI dispatcher held in Locator.VisualController, so events
 * may arrive from any thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using PrineFen.Interfaces.Communicators;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace PrineFen
{
    public class CommunicationLoggerSettingsViewModel
    {
        public CommunicationLoggerSettingsViewModel()
        {
            RichTextBox = new RichTextBox();
            RichTextBox.Document.Blocks.Clear();
            ShowAlarmLogicRequests = true;
            ShowTestRequests = true;
        }

        public bool ShowAlarmLogicRequests { get; set; }

        public bool ShowTestRequests { get; set; }

        public RichTextBox RichTextBox { get; set; }

        public void SendTheMessageToRichTextBox(CommunicationStateEventArgs stateEventArgs)
        {
            // When ShowTestRequests is off, test requests are dropped before any UI work is
            // queued.
            if (!ShowTestRequests && stateEventArgs.IsTestRequest)
                return;

            Locator.VisualController.Dispatcher.BeginInvoke(new Action(() =>
            {
                var brush = stateEventArgs.IsSuccess
                    ? Brushes.Green
                    : Brushes.Red;
                // Bytes are shown as space-separated two-digit hex, so {0x01, 0xA0} becomes "01
                // A0". A null response prints as empty brackets.
                var message = "Запрос: [" + string.Join(" ", stateEventArgs.Request.Select(x => x.ToString("X2"))) + "]" +
                              "\nОтвет:   [" + string.Join(" ", (stateEventArgs.Response ?? new byte[0]).Select(x => x.ToString("X2"))) + "]" +
                              "\nСостояние: [" + (stateEventArgs.IsSuccess
                                  ? "Успешно"
                                  : "Ошибка") + "]";

                RichTextBox.Document.Blocks.Add(new Paragraph(new Run(message) { })
                {
                    Foreground = brush
                });

                // At most 100 paragraphs are kept: adding the 101st removes the oldest, so memory
                // stays bounded in long sessions.
                if (RichTextBox.Document.Blocks.Count > 100)
                    RichTextBox.Document.Blocks.Remove(RichTextBox.Document.Blocks.FirstBlock);

                // Keeps the newest exchange in view.
                RichTextBox.ScrollToEnd();
            }));
        }
    }
}
