/*
 * Base for field-chooser controls. It forwards grid options to the UiGrid of the Grid that a
 * derived class supplies, and it opens the advanced column settings and the description tab. Each
 * option setter writes to UiGrid and then calls OnViewHasChanged so the view is rebuilt; only
 * AllowFilterAdding also raises PropertyChanged. Grid and SelectedIField return null here, so
 * derived classes must override them before these members are used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Worm.Core;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Controls;

public class FieldChooserControlBase : UserControl, INotifyPropertyChanged
{
    protected bool _firstLoaded;

    protected virtual UiGridControl? Grid { get; }

    protected virtual IField? SelectedIField { get; }

    public bool AllowSubViews
    {
        get => Grid.UiGrid.AllowSubViews;
        set
        {
            Grid.UiGrid.AllowSubViews = value;
            Grid.OnViewHasChanged();
        }
    }

    public bool AllowExportToExcel
    {
        get => Grid.UiGrid.AllowExportToExcel;
        set
        {
            Grid.UiGrid.AllowExportToExcel = value;
            Grid.OnViewHasChanged();
        }
    }

    public bool AllowFilterAdding
    {
        get => Grid.UiGrid.AllowFilterAdding;
        set
        {
            Grid.UiGrid.AllowFilterAdding = value;
            Grid.OnViewHasChanged();
            OnPropertyChanged(nameof(AllowFilterAdding));
        }
    }

    public bool AllowPrint
    {
        get => Grid.UiGrid.AllowPrint;
        set
        {
            Grid.UiGrid.AllowPrint = value;
            Grid.OnViewHasChanged();
        }
    }

    public IEnumerable<string> UnboundTypeNames
    {
        get
        {
            // A null Grid fails this type test too, so it also yields an empty sequence.
            if (!(Grid is IUnboundFildControl unboundFildControl))
                return Enumerable.Empty<string>();

            return unboundFildControl.GetUnboundNames();
        }
    }

    protected void AdvSettingsOnClick(object sender, RoutedEventArgs e)
    {
        // The dialog's owner is null when Parent is not a Window. SelectedIField must be non-null
        // at this point.
        var dlg = new ColumnAdvancedSettingsWindow(Parent as Window, Grid, SelectedIField.FieldTemplate,
            SelectedIField.DataType);
        // ShowDialog returns a nullable bool, so the view is refreshed only on an explicit true; a
        // cancelled or closed dialog leaves it unchanged.
        if (dlg.ShowDialog() == true) Grid.OnViewHasChanged();
    }
    
    protected void TiDescOnLoadContent(object sender, EventArgs eventArgs)
    {
        var tab = (LazyTabItem) sender;
        // The report is null when the grid has no container or the container holds no
        // UiBaseReport.
        var report = Grid.UiGrid.Container
            ?.Items.OfType<UiBaseReport>()
            .FirstOrDefault();
        
        // The parameterless constructor is used here, so the description stays editable.
        var control = new DescriptionEditControl { DataContext = report};
        
        tab.Content = control;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
