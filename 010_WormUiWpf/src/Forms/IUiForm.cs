/*
 * Contract for a WPF form that extends IForm with window state, its grids and bar manager, save
 * and edit flags, and methods to show, reload, close, focus and position it.
 */
using DevExpress.Xpf.Bars;
using System.Windows;
using Worm.Ui.Core;
using System.Collections.Generic;
using Worm.Ui.Wpf.UiControls;
using Worm.Ui.Wpf.Views;
using System;

namespace Worm.Ui.Wpf.Forms
{
    public delegate void UiChoosenFormEventHandler(object sender, object obj);

    public interface IUiForm : IForm
    {
        UiWindowState State { get; }
        bool Cancel { get; set; }

        UiDataGridControlBase GridControl { get; }
        UiFormView UiViewContent { get; set; }
        IEnumerable<UiDataGridControlBase> Grids { get; }

        UiBarManager BarManager { get; }
        bool IsObjectSaved { get; }

        bool IsActive { get; }

        bool AllowEdit { get; set; }

        bool ChangesSaved { get; set; }

        void Show(Action refreshAction = null);

        /// <summary>
        /// Returns a nullable bool, as WPF's Window.ShowDialog does; refreshAction is optional.
        /// </summary>
        Nullable<bool> ShowDialog(Window parentForm, Action refreshAction = null);

        /// <summary>
        /// With the defaults, the object is reloaded and the controls are not created again unless
        /// createControls is true.
        /// </summary>
        void ReloadContent(bool reloadObject = true, bool createControls = false);

        void CloseForm(bool saved);

        void BringToFront();

        void CorrectPostion();

        bool Focus();
    }
}
