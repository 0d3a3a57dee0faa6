/*
 * Declares the handler signature for login events, which takes the sender and a LoginEventArgs.
 */
namespace Worm.Ui.Usability.Forms
{
    using DevExpress.Xpf.Grid;
    using System.Data.Common;
    using System.Windows;
    using System.Windows.Threading;
    using System.Xml.Serialization;
    using Worm.Authentication;
    using Worm.Ui.Core;
    using Worm.Ui.Wpf;

    public delegate void LoginEventHandler(object sender, LoginEventArgs args);
}
