using System.Windows;
using System.Windows.Controls;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Designer
{
    /// <summary>
    /// The designer's extra settings of a selected grid: its columns, summaries, colours and
    /// filters are edited in the grid's own settings window.
    /// </summary>
    public class GridExtendedProperties : UserControl
    {
        public GridExtendedProperties(UiDataGridControlBase dataGrid, DesignPreview preview)
        {
            var button = new Button { Content = "Kolumny i ustawienia tabeli...", Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Left };
            button.Click += (s, e) =>
            {
                if (dataGrid.TableSettings == null)
                    dataGrid.TableSettings = new Controls.GridColumnChooserControl(dataGrid);
                UiViewUserControl.ShowSettingsWindow(dataGrid.TableSettings, "Właściwości tabeli");
                preview.ReloadTemplate(dataGrid.Name);
            };
            Content = button;
        }
    }
}
