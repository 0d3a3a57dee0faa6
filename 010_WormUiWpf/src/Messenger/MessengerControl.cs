using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Worm.Authentication;
using Worm.Notification;

namespace Worm.Ui.Wpf.Messenger
{
    /// <summary>
    /// The messenger panel of the main window: short messages to all logged users, kept as
    /// notification rows of type "Messenger" and read every Notifier interval; a message from
    /// another workstation sets HasNewMessage.
    /// </summary>
    public class MessengerControl : UserControl, INotifyPropertyChanged
    {
        public const string MessageType = "Messenger";
        private static MessengerControl _instance;
        private readonly TextBox _text = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Height = 60 };
        private readonly DispatcherTimer _timer;
        private int _lastId;
        private bool _hasNewMessage;

        public static MessengerControl Instance => _instance ?? (_instance = new MessengerControl());

        private MessengerControl()
        {
            var send = new Button { Content = "Wyślij", Margin = new Thickness(0, 4, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            send.Click += (s, e) => Send();
            var bottom = new StackPanel { Margin = new Thickness(4) };
            bottom.Children.Add(_text);
            bottom.Children.Add(send);
            var panel = new DockPanel();
            DockPanel.SetDock(bottom, Dock.Bottom);
            panel.Children.Add(bottom);
            panel.Children.Add(new ListBox { ItemsSource = Messages });
            Content = panel;
            _lastId = DbObject<Notification.Notification>.All().GetScalar<int?>("MAX(Id)") ?? 0;
            _timer = new DispatcherTimer(TimeSpan.FromSeconds(Notifier.IntervalSeconds), DispatcherPriority.Background, (s, e) => Receive(), Dispatcher);
        }

        public ObservableCollection<string> Messages { get; } = new ObservableCollection<string>();

        public bool HasNewMessage
        {
            get => _hasNewMessage;
            set
            {
                _hasNewMessage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasNewMessage)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Send()
        {
            var text = _text.Text.Trim();
            if (text.Length == 0)
                return;
            var message = new Notification.Notification
            {
                ObjectType = MessageType,
                Operation = OperationType.Insert,
                WorkstationId = Factory.WorkstationId,
                Info = (Session.LoggedUser?.Name ?? "") + ": " + text,
                Created = DateTime.Now
            };
            var result = message.Save();
            if (result.Fail)
            {
                Log.Add(result, false, true, false);
                return;
            }
            _text.Clear();
            Receive();
        }

        private void Receive()
        {
            var last = _lastId;
            foreach (var n in DbObject<Notification.Notification>.Where(n => n.Id > last && n.ObjectType == MessageType).OrderBy(n => n.Id).Load())
            {
                _lastId = Math.Max(_lastId, n.Id);
                Messages.Add($"{n.Created:g} {n.Info}");
                if (n.WorkstationId != Factory.WorkstationId)
                    HasNewMessage = true;
            }
        }
    }
}
