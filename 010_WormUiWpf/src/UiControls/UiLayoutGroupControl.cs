/*
 * Turns a UiLayoutGroup description into a DevExpress layout group whose header shows a title,
 * with any @name placeholders filled in from the report filters of the first child's analysis
 * report. The constructor builds the children first, then sets a header template with the title
 * text, an open button and a filter button. When a child view control has a bar manager, only the
 * bar's content goes into the group, and the bar is kept so the filter button can show it in a
 * popup. Filter and header change events parse the title again. The open button loads the matching
 * saved user view through WindowHost.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Popups;
using DevExpress.Xpf.LayoutControl;
using Worm.Ui.Core;
using Worm.Ui.Core.Reports;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Windows.Markup;
using System.Text;
using DevExpress.Xpf.Core;

namespace Worm.Ui.Wpf.UiControls
{
    public class UiLayoutGroupControl : LayoutGroup
    {
        private readonly Views.UiView _uiView;

        private static readonly Regex paramsRegEx = new Regex("@(?<param>\\w*)", RegexOptions.Compiled);

        /// <summary>
        /// Bar manager taken from a child view control. ParamsOnClick reads it and does nothing
        /// while it is null.
        /// </summary>
        private UiBarManager _childBar;
        /// <summary>
        /// Hides the base Template and holds the source layout description. OpenOnClick reads its
        /// children to find the view to open.
        /// </summary>
        public new UiLayoutGroup Template { get; set; }

        public UiLayoutGroupControl(UiLayoutGroup uiLayoutGroup, Views.UiView uiView)
        {
            Template = uiLayoutGroup;
            _uiView = uiView;

            // Fills Header, DisplayText and Children. The header template set next binds its text
            // block to that Header value.
            CreateContent(uiLayoutGroup);

            HeaderTemplate = CreateHeaderTemplate();
            var groupBoxStyle = new Style(typeof(DevExpress.Xpf.LayoutControl.GroupBox));
            groupBoxStyle.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(0)));
            GroupBoxStyle = groupBoxStyle;
            Margin = new Thickness(0, 0, 8, 4);
        }

        public bool IsIsolatedGroup { get; set; }

        public Size RestoreSize { get; set; }

        public string DisplayText { get; set; }

        private void CreateContent(UiLayoutGroup layoutGroup)
        {
            // Needs at least one child, since First throws otherwise. This first child is created
            // only to look for an analysis report for the title. If nothing is created, the group
            // gets no title, settings or children.
            var firstChild = layoutGroup.Children.First();
            var child = _uiView.CreateUserControls(firstChild).FirstOrDefault();
            if (child == null)
                return;
            var analysisReport = child as UiAnalysisReportControl;
            Header = ParseTitle(layoutGroup.DisplayText, analysisReport);
            DisplayText = layoutGroup.DisplayText;
            // Writes the expanded title back to the description, while DisplayText keeps the
            // placeholders.
            layoutGroup.Text = Header?.ToString();

            // The view enum is mapped by name. If that name has no LayoutGroupView counterpart,
            // TryParse leaves the default value.
            Enum.TryParse(layoutGroup.View.ToString(), out LayoutGroupView view);
            View = view;
            IsIsolatedGroup = view == LayoutGroupView.GroupBox;
            HorizontalAlignment = UiControlCore.HAlignment(layoutGroup.HorizontalAlignment);
            VerticalAlignment = UiControlCore.VAlignment(layoutGroup.VerticalAlignment);
            Orientation = layoutGroup.Orientation == UiOrientation.Vertical ? Orientation.Vertical : Orientation.Horizontal;
            Width = WpfProvider.ParseSize(layoutGroup.Width);
            Height = WpfProvider.ParseSize(layoutGroup.Height);


            foreach (var uiElement in layoutGroup.Children)
            {
                uiElement.Container = new UiContainer();
                var child2 = _uiView.CreateUserControls(uiElement).FirstOrDefault();
                if (child2 == null)
                    continue;
                // The first child is created a second time here, and this loop's instance is the
                // one added to Children.
                if (child2 is UiViewUserControl vsc)
                {
                    vsc.FilterChanged += FilterChanged;
                    layoutGroup.HeaderChanged += HeaderChanged;
                  
                    var bar = vsc.GetBarManager();
                    if (bar != null)
                    {

                        // Only the bar's inner content joins the layout. The bar manager is
                        // detached and kept in _childBar, so with several such children the last
                        // one is kept.
                        var childContent = bar.Child;
                        bar.Child = null;
                        Children.Add(childContent);
                        _childBar = bar;
                    }
                    else
                        Children.Add(vsc);

                }
                else
                    Children.Add(child2);
            }
           

        }

        /// <summary>
        /// Parses the stored DisplayText rather than the current header, so the placeholders are
        /// still there to fill. A sender that is not an analysis report gives an empty header.
        /// </summary>
        private void FilterChanged(UiViewUserControl userControl)
        {
            Header =
                ParseTitle(DisplayText,
                    userControl as UiAnalysisReportControl);
        }
        /// <summary>
        /// Creates the first child again, with the extra true argument, to get its analysis report.
        /// It stores the current header in DisplayText, then parses the description's DisplayText.
        /// Text is filled in only when it is empty.
        /// </summary>
        private void HeaderChanged(UiLayoutGroup layoutgroup)
        {
            var firstChild = layoutgroup.Children.First();
            var analysisReport = _uiView.CreateUserControls(firstChild, true).FirstOrDefault() as UiAnalysisReportControl;
            DisplayText = Header.ToString();
            Header = ParseTitle(layoutgroup.DisplayText, analysisReport);
            if (string.IsNullOrEmpty(layoutgroup.Text))
                layoutgroup.Text = Header.ToString();
        }
        private static string ParseTitle(string title, UiAnalysisReportControl analysisReport)
        {
            if (title == null)
                return "";
            var dataSet = analysisReport?.DataSets.FirstOrDefault();
            if (dataSet == null)
                return "";
            StringBuilder stringBuilder = new StringBuilder(title);
            var filters = dataSet.ReportFilters.Select(PreFilterParser.CreateFilter).ToArray();
            foreach (Match ma in paramsRegEx.Matches(title))
            {
                var paramName = ma.Groups["param"].Value;
                var filter = filters.FirstOrDefault(x => x.Text == paramName);
                if (filter != null)
                    stringBuilder.Replace("@" + paramName, filter.DisplayText);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// The header holds a docked title text and a right-aligned panel with the open button and
        /// then the filter button. The popup appended to the filter button becomes its Content
        /// through IAddChild, which is where ParamsOnClick finds it.
        /// </summary>
        private DataTemplate CreateHeaderTemplate()
        {
            var textBlock = new FrameworkElementFactory(typeof(TextBlock));
            // A Binding with no path binds to the header object itself.
            textBlock.SetBinding(TextBlock.TextProperty, new Binding());
            textBlock.SetValue(MarginProperty, new Thickness(5, 0, 5, 0));
            textBlock.SetValue(TextBlock.FontWeightProperty, FontWeights.Medium);
            textBlock.SetValue(TextBlock.FontSizeProperty, 13.0);
            textBlock.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            
            var popup = new FrameworkElementFactory(typeof(BarPopup));
            popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);

            var param = new FrameworkElementFactory(typeof(GroupBoxButtonSet));
            param.SetValue(ToolTipProperty, "Filtry");
            param.SetValue(GroupBoxButtonSet.KindSetterProperty, GroupBoxButtonKind.Minimize);
            param.AddHandler(PreviewMouseDownEvent, new MouseButtonEventHandler(ParamsOnClick));
            param.AppendChild(popup);
            param.SetValue(MarginProperty, new Thickness(4, 0, 4, 0));

            var open = new FrameworkElementFactory(typeof(GroupBoxButtonSet));
            open.SetValue(ToolTipProperty, "Otwórz na nowej karcie");
            open.SetValue(GroupBoxButtonSet.KindSetterProperty, GroupBoxButtonKind.Maximize);
            open.AddHandler(PreviewMouseDownEvent, new MouseButtonEventHandler(OpenOnClick));

            var stackPanel = new FrameworkElementFactory(typeof(StackPanel));
            stackPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            stackPanel.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);

            stackPanel.AppendChild(open);
            stackPanel.AppendChild(param);

            var dock = new FrameworkElementFactory(typeof(DockPanel));
            dock.AppendChild(textBlock);
            dock.AppendChild(stackPanel);
            dock.SetValue(HeightProperty, 24.0);
            return new DataTemplate { VisualTree = dock };
        }
        /// <summary>
        /// Walks up from the clicked button to find its group, because the template shares one
        /// handler. Takes the first UiViewControl in that group's template. It then finds the saved
        /// user view named by its FullViewName, or by Name when FullViewName is empty, and loads
        /// that view's container. It returns without action if either lookup finds nothing.
        /// </summary>
        private void OpenOnClick(object sender, MouseButtonEventArgs e)
        {
            var groupControl = WpfProvider.FindVisualParent<UiLayoutGroupControl>((GroupBoxButtonSet)sender);
            var uiViewControl = groupControl.Template
            .Children.OfType<UiViewControl>()
            .FirstOrDefault();
            if (uiViewControl == null)
                return;
            var newView = UserView.LoadUserViews(null).FirstOrDefault(v => v.ViewName == (string.IsNullOrEmpty(uiViewControl.FullViewName) ? uiViewControl.Name : uiViewControl.FullViewName));
            if (newView == null)
                return;
            WindowHost.Instance.LoadView(newView.Container.ObjectName, newView.Container.Name, false, null, null);
        }
        /// <summary>
        /// Shows the detached child bar manager in the popup of the clicked button. The status bar
        /// with its close button is added only while StatusBar is still null, so later clicks reuse
        /// it.
        /// </summary>
        private void ParamsOnClick(object sender, MouseButtonEventArgs e)
        {
            if (_childBar == null)
                return;
            var button = (GroupBoxButtonSet)sender;
            var pop = (BarPopup)button.Content;
            pop.PopupContent = _childBar;
            if (_childBar.StatusBar == null)
            {
                var statusBar = new Bar { IsStatusBar = true };
                _childBar.Bars.Add(statusBar);
                _childBar.StatusBar = statusBar;

                var closeBtnItem = new BarButtonItem
                {
                    Name = "closeButton",
                    Content = "Zamknij",
                    Glyph = WpfProvider.GetResImage("error")
                };
                closeBtnItem.ItemClick += (senderB, eB) => { pop.IsOpen = false; };
                _childBar.Items.Add(closeBtnItem);

                // The link finds its item by name, so BarItemName must match the Name set on the
                // close button above.
                statusBar.ItemLinks.Add(new BarButtonItemLink()
                {
                    BarItemName = "closeButton",
                    BarItemDisplayMode = BarItemDisplayMode.Default,
                    Alignment = BarItemAlignment.Far
                });
            }

            pop.PlacementTarget = button;
            pop.IsOpen = true;
        }

       
    }
    /// <summary>
    /// Overrides mouse-down and lost-capture handling with empty bodies, so the base editor popup's
    /// handling of these events does not run. The popup is closed by setting IsOpen.
    /// </summary>
    public class BarPopup : EditorPopupBase
    {
        protected override void OnMouseDown(MouseButtonEventArgs e)
        { }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        { }
    }

    /// <summary>
    /// Group box button whose Kind can be set from a FrameworkElementFactory through the KindSetter
    /// dependency property. An appended child becomes its Content.
    /// </summary>
    public class GroupBoxButtonSet : GroupBoxButton, IAddChild
    {
        public static readonly DependencyProperty KindSetterProperty = DependencyProperty.Register("KindSetter",
            typeof(GroupBoxButtonKind), typeof(GroupBoxButtonSet),
            new FrameworkPropertyMetadata(OnKindValueChanged));

        /// <summary>
        /// Copies each new KindSetter value into Kind. The callback runs only on a change, so the
        /// unset default is never copied.
        /// </summary>
        private static void OnKindValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GroupBoxButtonSet)d).Kind = (GroupBoxButtonKind)e.NewValue;
        }

        public GroupBoxButtonKind KindSetter
        {
            get => (GroupBoxButtonKind)GetValue(KindSetterProperty);
            set => SetValue(KindSetterProperty, value);
        }

        public void AddChild(object value)
        {
            Content = value;
        }

        /// <summary>
        /// Text children are ignored.
        /// </summary>
        public void AddText(string text)
        { }
    }
}
