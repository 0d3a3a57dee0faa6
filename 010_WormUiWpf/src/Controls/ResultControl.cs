/*
 * Shows the shared Log's result messages. Each change to the message collection is queued on the
 * control's dispatcher, scrolls the list to its last row, and opens the log panel while the
 * control is hidden if warnings or errors arrived.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Worm.Ui.Wpf.Controls
{
    public partial class ResultControl
    {
        public ResultControl()
        {
            InitializeComponent();
            DataContext = Log.Instance;
            Log.Instance.Result.MessagesCollectionChanged += OnMessagesOnCollectionChanged;
        }

        private static readonly ResultMessageType[] importantMessageType =
        {
            ResultMessageType.Warning,
            ResultMessageType.Error
        };

        private void OnMessagesOnCollectionChanged(object se, System.Collections.Specialized.NotifyCollectionChangedEventArgs a)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                // Changes without NewItems, such as a reset, never open the panel, but the scroll
                // still happens.
                if (!IsVisible && a.NewItems != null)
                {
                    if (a.NewItems.OfType<ResultMessage>().Any(r=> importantMessageType.Contains(r.Type)))
                    {
                        WindowHost.DispatcherInvoke(() =>
                        {
                            WindowHost.Instance.TogglePanel(WindowHost.Instance.logPanel);
                        });
                    }
                }
                resultList.MoveLastRow();
            }));
        }
    }
}
