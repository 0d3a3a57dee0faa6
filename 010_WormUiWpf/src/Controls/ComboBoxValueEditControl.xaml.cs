/*
 * Lets the user edit a list of UiComboBoxValue entries in a grid. The list comes in through the
 * ItemsSource dependency property, and the new and delete bar buttons change that same list in
 * place and then tell the grid to redraw.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.Controls;

public partial class ComboBoxValueEditControl : UserControl
{
    public ComboBoxValueEditControl()
    {
        InitializeComponent();
    }

    public List<UiComboBoxValue> ItemsSource
    {
        get => (List<UiComboBoxValue>) GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register("ItemsSource", typeof(List<UiComboBoxValue>),
            typeof(ComboBoxValueEditControl));

    public string ValueColumnHeader
    {
        get => (string) GetValue(ValueColumnHeaderProperty);
        set => SetValue(ValueColumnHeaderProperty, value);
    }

    /// <summary>
    /// If no header is set, the column shows the default text given in the metadata.
    /// </summary>
    public static readonly DependencyProperty ValueColumnHeaderProperty =
        DependencyProperty.Register("ValueColumnHeader", typeof(string), typeof(ComboBoxValueEditControl),
            new PropertyMetadata("Wartość"));

    private void BtnNewItemClick(object sender, ItemClickEventArgs e)
    {
        // A plain List raises no change notifications, so the grid is refreshed by hand after each
        // change. ItemsSource must be set before either button is used.
        ItemsSource.Add(new UiComboBoxValue());
        gcAvalValues.RefreshData();
    }

    private void BtnDeleteItemClick(object sender, ItemClickEventArgs e)
    {
        var item = gcAvalValues.CurrentItem as UiComboBoxValue;
        // Nothing is removed when no row is focused.
        if (item == null) return;
        ItemsSource.Remove(item);
        gcAvalValues.RefreshData();
    }
}
