/*
 * A WPF splash window that implements ISplashScreen. Callers push progress values and the
 * indeterminate flag to the progress bar. CloseSplashScreen starts the storyboard instead of
 * closing, and the window closes itself when the animation completes.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Core;
using Worm;

namespace Lorvirix.Manufacture.ManufactureSplash
{
    public partial class ManufactureSplash : Window, ISplashScreen
    {
        public ManufactureSplash()
        {
            InitializeComponent();
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            // Only Major.Minor.Build are shown. The revision number is left out.
            txtInfo.Text = "Uruchamianie systemu" + Environment.NewLine + System.Windows.Forms.Application.ProductName + " " + version.Major + "." + version.Minor + "." + version.Build;
            teCopyRights.Text = string.Format("© 2011-{0} Lorvirix s.c. Wszystkie prawa zastrzeżone.", DateTime.Now.Year);
            board.Completed += OnAnimationCompleted;
        }

        public void Progress(double value)
        {
            progressBar.Value = value;
        }

        public void CloseSplashScreen()
        {
            board.Begin(this);
        }

        public void SetProgressState(bool isIndeterminate)
        {
            progressBar.IsIndeterminate = isIndeterminate;
        }

        private void OnAnimationCompleted(object sender, EventArgs e)
        {
            // The handler unsubscribes before closing, so it runs only once.
            board.Completed -= OnAnimationCompleted;
            this.Close();
        }
    }
}
