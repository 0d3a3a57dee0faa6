/*
 * Wraps an editor control in a Grid that puts an optional right-aligned label column before it
 * and, for revisable feature bindings, a history button column after it. Subclasses call
 * CreateUiControl first, which stores the editor in _innerControl and copies font size, colour and
 * name from the labeled template. They then pass that editor to GetLabeledElement to build the
 * layout. GetLabeledElement sizes the columns from the template's TextWidth, Width and
 * HorizontalAlignment, then hands the grid to GetHistoricElement, which looks up the feature
 * definition for the binding and the data context's type.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using Worm.Features;
using Worm.Ui.Core;
using FontFamily = System.Windows.Media.FontFamily;
using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
using FontStretch = System.Windows.FontStretch;
using FontStyle = System.Windows.FontStyle;
using TextAlignment = System.Windows.TextAlignment;

namespace Worm.Ui.Wpf.UiControls
{
    public class LabeledControl : UiUserControl
    {
        /// <summary>
        /// Editor created by CreateUiControl; SetBaseProperties writes to it, so it must be
        /// assigned before that call.
        /// </summary>
        protected Control _innerControl;

        protected LabeledControl()
        {
        }

        protected LabeledControl(UiElement uiElement, object obj) : base(uiElement, obj)
        {
        }

        public UiLabeledControl UiLabeledControl => ControlTemplate as UiLabeledControl;

        public UIElement GetLabeledElement(UIElement element, UiLabeledControl uiControl)
        {
            var grid = new Grid();

            var gridCol = new ColumnDefinition();
            // The editor's own column; a label column is later inserted at index 0 in front of it,
            // so the editor stays in the last column until a history button column is appended.
            grid.ColumnDefinitions.Add(gridCol);

            if (_isDesignMode)
            {
                grid.Background = Brushes.White;
            }

            if (uiControl != null)
            {
                string text = uiControl.Text;
                // For date editors without label text, the binding path is shown as the label
                // instead.
                if (element is DateEdit)
                    text = string.IsNullOrEmpty(uiControl.Text) ? uiControl.Binding : uiControl.Text;

                if (!string.IsNullOrEmpty(text))
                {
                    var label = new TextBlock
                    {
                        Text = text,
                        TextAlignment = TextAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Center,
                        Margin = new Thickness(8, 0, 4, 0)
                    };
                    // The label column is at least TextWidth wide when that is given, otherwise
                    // 150.
                    var len = WpfProvider.ParseLength(uiControl.TextWidth);
                    var labelCol = new ColumnDefinition
                        { MinWidth = !string.IsNullOrEmpty(uiControl.TextWidth) ? len.Value : 150 };
                    var elementWidth = GetColumnDefinitionWidth(uiControl);
                    if (elementWidth.Value >= 0)
                    {
                        gridCol.Width = elementWidth;
                    }
                    else
                    {
                        labelCol.Width = GridLength.Auto;
                    }

                    grid.ColumnDefinitions.Insert(0, labelCol);
                    grid.Children.Add(label);
                }
            }

            grid.Children.Add(element);
            grid.UseLayoutRounding = false;
            // The column count is read after the optional label insertion, so the editor lands in
            // column 0 without a label and in column 1 with one.
            Grid.SetColumn(element, grid.ColumnDefinitions.Count - 1);

            return GetHistoricElement(grid, element, uiControl);
        }
        
        /// <summary>
        /// A parsed Width gets 4 added, so a width of 100 gives a fixed 104-wide editor column; a
        /// Stretch alignment without a usable Width gives an Auto column.
        /// </summary>
        private static GridLength GetColumnDefinitionWidth(UiElement uiControl)
        {
            if (string.IsNullOrEmpty(uiControl.Width))
            {
                return uiControl.HorizontalAlignment != UiHorizontalAlignment.Stretch ? new GridLength(-1) : GridLength.Auto;
            }

            var w = WpfProvider.ParseSize(uiControl.Width);
            if (!double.IsNaN(w))
            {
                return new GridLength(w + 4);
            }

            return uiControl.HorizontalAlignment != UiHorizontalAlignment.Stretch ? new GridLength(-1) : GridLength.Auto;
        }

        /// <summary>
        /// Returns the same grid it was given in every case, adding an Auto column with a history
        /// button only when the binding is a feature binding and the FeatureDef matching its index
        /// and the context's runtime type is revisable.
        /// </summary>
        private static UIElement GetHistoricElement(Grid grid, UIElement element, UiControl uiControl)
        {
            var frameworkElement = element as FrameworkElement;

            if (frameworkElement == null || uiControl == null)
                return grid;

            object dataContext = frameworkElement.DataContext;
            string binding = uiControl.Binding;

            if (dataContext == null || binding == null || !UiHelper.IsFeatureBinding(binding))
                return grid;

            try
            {
                // With Context set, the lookup uses that member of the DataContext; if the member
                // lookup throws, the assignment is skipped and the original DataContext is kept.
                dataContext = string.IsNullOrEmpty(uiControl.Context) ? dataContext : TypeHelper.GetMemberValue(dataContext, uiControl.Context);
            }
            catch
            {
            }

            if (dataContext == null)
                return grid;

            string index = UiHelper.GetFeatureBindingIndex(binding);
            Type type = dataContext.GetType();

            var fDef = DbObject<FeatureDef>.Get(fd => fd.Shortcut == index && fd.ObjectType == type);

            if (fDef != null && fDef.IsRevisable)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});

                var button = new Button
                {
                    Margin = new Thickness(0, 2, 0, 2),
                    Background = Brushes.Transparent,
                    Content = new Image { Source = WpfProvider.GetResImage("revision"), Stretch = Stretch.Uniform },
                    ToolTip = "Historia zmian"
                };
                button.Click += UiControlCore.BtnShowHistoryOnClick;
                if (dataContext is IFeaturable featurable)
                {
                    // Stores the object and its Feature for this definition on the button; a
                    // context that is not IFeaturable leaves the button's DataContext unset.
                    button.DataContext = new Tuple<object, Feature>(dataContext, featurable.Features[fDef]);
                }

                Grid.SetColumn(button, grid.ColumnDefinitions.Count - 1);
                grid.Children.Add(button);
            }

            return grid;
        }

        protected T CreateUiControl<T>(UiControl uiObject, object dataContext)
            where T : Control, new()
        {
            // The editor is stored in _innerControl before SetBaseProperties runs, since that
            // method styles _innerControl.
            _innerControl = UiControlCore.CreateUiControl<T>(uiObject, dataContext);
            SetBaseProperties();
            return (T) _innerControl;
        }

        protected virtual void SetBaseProperties()
        {
            if (!string.IsNullOrEmpty(UiLabeledControl.FontSize))
            {
                _innerControl.FontSize = Convert.ToDouble(UiLabeledControl.FontSize);
            }

            if (!string.IsNullOrEmpty(UiLabeledControl.FontColor))
            {
                _innerControl.Foreground = UiControlCore.UiColor(UiLabeledControl.FontColor);
            }

            if (!string.IsNullOrEmpty(UiLabeledControl.Name))
            {
                _innerControl.Name = UiLabeledControl.Name;
            }
        }
    }
}
