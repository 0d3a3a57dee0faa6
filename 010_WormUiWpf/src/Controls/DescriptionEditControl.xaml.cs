/*
 * Shows and edits the description of the first UiBaseReport in a container, optionally read-only.
 * The rich-text part is built only after its control loads, from the DataContext and the read-only
 * flag.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Controls;

public partial class DescriptionEditControl : UserControl
{
    private readonly bool _readOnly;

    public DescriptionEditControl()
    {
        InitializeComponent();
    }

    public DescriptionEditControl(UiContainer container, bool readOnly = false)
    {
        // With no report, the constructor returns before InitializeComponent, so the control stays
        // empty and the read-only flag stays false.
        if(container.Items.FirstOrDefault(it => it is UiBaseReport) is not UiBaseReport report)
            return;
        
        InitializeComponent();
        DataContext = report;

        teShortDescription.IsReadOnly = _readOnly = readOnly;
    }

    private void RtbDescription_OnLoaded(object sender, RoutedEventArgs e)
    {
        if(sender is not UiRichTextControl richTextControl)
            return;
        
        richTextControl.DataContext = DataContext;
        richTextControl.Content = richTextControl.CreateRichText(_readOnly);
    }
}
