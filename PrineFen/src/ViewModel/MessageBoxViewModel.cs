/*
 * Describes a message box that the view draws itself. The WPF button choice is turned into up to
 * three visible buttons, each with a caption and the DialogResult it reports, and every click
 * passes that result to the callback given to the constructor. The icon is a brush picked from
 * MessageBoxIcons by the Windows Forms icon value.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using PrineFen.Common.MVVM;
using PrineFen.Properties;
using PrineFen.Styles;
using NLog;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace PrineFen.ViewModel
{
    public class MessageBoxViewModel
    {
        /// <summary>
        /// Results for hidden buttons stay at DialogResult.None, the default value.
        /// </summary>
        private readonly System.Windows.Forms.DialogResult button1ClickResult;
        private readonly System.Windows.Forms.DialogResult button2ClickResult;
        private readonly System.Windows.Forms.DialogResult button3ClickResult;
        private readonly MessageBoxIcon icon;

        public MessageBoxViewModel(string _caption, string _message, MessageBoxButton _button, MessageBoxIcon _icon, Action<System.Windows.Forms.DialogResult> _result)
        {
            // The callback is required because every button click reports through it.
            if (_result == null) throw new ArgumentNullException(nameof(_result));
            icon = _icon;

            Caption = _caption;
            Message = _message;

            // The lambdas read the result fields when clicked, not now, so they see the values
            // that the switch below assigns.
            Button1Click = new RelayCommand(() => _result(button1ClickResult));
            Button2Click = new RelayCommand(() => _result(button2ClickResult));
            Button3Click = new RelayCommand(() => _result(button3ClickResult));

            Button1Visibility = false;
            Button2Visibility = false;
            Button3Visibility = false;

            // Button 1 is always shown. OK gives one button, OKCancel two, YesNo two and
            // YesNoCancel three, with Cancel always last. The Yes, No and Cancel captions come
            // from the resources, while OK stays fixed text.
            switch (_button)
            {
                case MessageBoxButton.OK:
                    Button1Visibility = true;
                    Button1Caption = "OK";
                    button1ClickResult = System.Windows.Forms.DialogResult.OK;
                    break;
                case MessageBoxButton.OKCancel:
                    Button1Visibility = true;
                    Button1Caption = "OK";
                    button1ClickResult = System.Windows.Forms.DialogResult.OK;
                    Button2Visibility = true;
                    Button2Caption = Resources.Cancel;
                    button2ClickResult = System.Windows.Forms.DialogResult.Cancel;
                    break;
                case MessageBoxButton.YesNoCancel:
                    Button1Visibility = true;
                    Button1Caption = Resources.Yes;
                    button1ClickResult = System.Windows.Forms.DialogResult.Yes;
                    Button2Visibility = true;
                    Button2Caption = Resources.No;
                    button2ClickResult = System.Windows.Forms.DialogResult.No;
                    Button3Visibility = true;
                    Button3Caption = Resources.Cancel;
                    button3ClickResult = System.Windows.Forms.DialogResult.Cancel;
                    break;
                case MessageBoxButton.YesNo:
                    Button1Visibility = true;
                    Button1Caption = Resources.Yes;
                    button1ClickResult = System.Windows.Forms.DialogResult.Yes;
                    Button2Visibility = true;
                    Button2Caption = Resources.No;
                    button2ClickResult = System.Windows.Forms.DialogResult.No;
                    break;
                default:
                    // Any other value, such as an out-of-range cast, is rejected before the view
                    // model exists.
                    throw new ArgumentOutOfRangeException(nameof(_button));
            }
        }

        public string Caption { get; }

        public string Message { get; }

        public bool Button1Visibility { get; }
        public bool Button2Visibility { get; }
        public bool Button3Visibility { get; }

        public string Button1Caption { get; }
        public string Button2Caption { get; }
        public string Button3Caption { get; }

        public ICommand Button1Click { get; }
        public ICommand Button2Click { get; }
        public ICommand Button3Click { get; }
        /// <summary>
        /// A new MessageBoxIcons is made on each read. In the Windows Forms enum, Hand, Exclamation
        /// and Asterisk share values with Error and Stop, Warning, and Information, so those names
        /// map here too.
        /// </summary>
        public Brush Icon
        {
            get
            {
                Brush result;
                try
                {
                    var brushes = new MessageBoxIcons();
                    switch (icon)
                    {
                        case MessageBoxIcon.Hand:
                            result = brushes.Error;
                            break;
                        case MessageBoxIcon.Question:
                            result = brushes.Question;
                            break;
                        case MessageBoxIcon.Exclamation:
                            result = brushes.Warning;
                            break;
                        case MessageBoxIcon.Asterisk:
                            result = brushes.Information;
                            break;
                        // MessageBoxIcon.None and any other value throw here. The catch logs the
                        // value, and the property returns null instead of failing.
                        default:
                            throw new NotSupportedException(icon.ToString());
                    }
                }
                catch (Exception exception)
                {
                    LogManager.GetCurrentClassLogger().Error(exception, $"Brush {icon}");
                    result = null;
                }
                return result;
            }
        }
    }
}
