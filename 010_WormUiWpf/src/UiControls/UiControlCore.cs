/*
 * Static helpers for the WPF layer. They convert between UI-model and WPF alignment enums, build
 * framework elements from UiControl settings and create drag popups. They also show a
 * revision-history grid and create objects whose properties are filled by reflection from OnAdd
 * and default-value expressions. Object creation runs in a fixed order: instantiate, apply the
 * OnAdd expression against the data context, apply default values, then optionally save a
 * temporary copy. The history window opens from a button click, and the Closed handler saves the
 * revisions once the dialog ends.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;
using Worm.Ui.Core;
using SelectionMode = DevExpress.Xpf.Grid.SelectionMode;

namespace Worm.Ui.Wpf.UiControls
{
    public class UiControlCore
    {
        private static readonly Regex __onAddRegex = new Regex(@"(?<lId>(@DST|@SRC))(\.(?<lProp>([A-z0-9]|[\.])*)|)(\s*=\s*)(?<rId>(@DST|@SRC))(\.(?<rProp>([A-z0-9]|[\.])*)|)", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex __setPropertyRegex = new Regex(@"(?<Left>[.A-z0-9]*)=(@SRC\.(?<Property>\w+)|(?<Value>[.A-z0-9]*))");

        /// <summary>
        /// Drops the first dotted segment and reads the rest of the path from obj. For example,
        /// "Order.Customer.Name" reads "Customer.Name". A null or empty binding yields null.
        /// </summary>
        public static object GetNestedPropertyValue(string binding, object obj)
        {
            if (string.IsNullOrEmpty(binding))
                return null;
            return TypeHelper.GetMemberValue(obj, string.Join(".", binding.Split('.').Skip(1)));
        }

        /// <summary>
        /// A cast type name carried in the binding takes priority over reflection. For arrays the
        /// path is resolved against the element type, and a member that is not a property yields
        /// null.
        /// </summary>
        public static Type GetNestedPropertyType(string binding, Type type, object obj = null)
        {
            if (string.IsNullOrEmpty(binding))
                return null;
            var cast = UiHelper.GetCastTypeName(binding, out _);
            if (cast != null)
                return UiHelper.ResolveType(cast);
            if (type.IsArray)
                type = type.GetElementType();
            var info = TypeHelper.GetMemberByPath(type, binding, obj) as PropertyInfo;
            return info?.PropertyType;
        }

        /// <summary>
        /// Sorting by name gives callers a stable, alphabetical property list.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetProperties(Type objType) =>
            objType.GetProperties(BindingFlags.Public | BindingFlags.Instance).OrderBy(p => p.Name);

        /// <summary>
        /// Lists the property names of the object type that UiHelper derives from the property's
        /// type. The result is empty when the property or that derived type is null.
        /// </summary>
        public static IEnumerable<string> GetPropertyNames(PropertyInfo property)
        {
            if (property == null)
                return Enumerable.Empty<string>();
            var objType = UiHelper.GetGenericObjectType(property.PropertyType);
            if (objType == null)
                return Enumerable.Empty<string>();
            return GetProperties(objType).Select(p => p.Name);
        }

        /// <summary>
        /// The clicked button's DataContext must be a Tuple of a value and a Feature, otherwise
        /// nothing happens. Item1 only appears in the window title. The feature is cast to
        /// IRevisable, so a feature that does not implement it throws here.
        /// </summary>
        internal static void BtnShowHistoryOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            var tuple = (sender as Button)?.DataContext as Tuple<object, Worm.Features.Feature>;
            if (tuple == null) return;
            var feature = tuple.Item2;
            var uiWindow = new UiBaseWindow
            {
                Title = "Historia " + feature.Definition.Shortcut + " '" + tuple.Item1 + "' "
            };
            var view = new TableView
            {
                ShowGroupPanel = false,
                AllowBestFit = true,
                AutoWidth = true,
            };
            var grid = new GridControl
            {
                View = view,
                ShowBorder = false
            };
            // Both date columns use the mask as their display format, so dates render as
            // day-month-year with time.
            var createdDate = new GridColumn { Header = "Data", FieldName = "CreatedDate", 
                EditSettings = new TextEditSettings
                {
                    Mask = "dd-MM-yyyy HH:mm:ss",
                    MaskUseAsDisplayFormat = true,
                    MaskType = MaskType.DateTime
                },
                ReadOnly = true
            };
            // This is the only column not marked ReadOnly, so expiration dates can be edited in
            // the grid before the window closes.
            var dateFrom = new GridColumn { Header = "Data obowiązywania", FieldName = "ExpirationDate", 
                EditSettings = new TextEditSettings
                {
                    Mask = "dd-MM-yyyy HH:mm:ss",
                    MaskUseAsDisplayFormat = true,
                    MaskType = MaskType.DateTime
                },
            };
            grid.Columns.Add(createdDate);
            grid.Columns.Add(dateFrom);
            grid.Columns.Add(new GridColumn { Header = "Użytkownik", FieldName = "CreatedBy", ReadOnly = true });
            grid.Columns.Add(new GridColumn { Header = "Wartość", FieldName = "DbObject.Value", ReadOnly = true });
            // ShowDialog below blocks until the window closes, and only then does
            // HistoryWindowOnClosed run.
            grid.ItemsSource = ((Worm.Revisions.IRevisable)feature).Revisions;
            uiWindow.Content = grid;
            // The handler is attached before ShowDialog, so it fires when the modal window closes.
            uiWindow.Closed += HistoryWindowOnClosed;
            uiWindow.ShowDialog();
        }

        /// <summary>
        /// Recovers the grid's ItemsSource from the closed window. Save runs only when that source
        /// is a DbSet of Revision; any other source is ignored.
        /// </summary>
        private static void HistoryWindowOnClosed(object sender, EventArgs e)
        {
            var revisions = ((sender as UiBaseWindow)?.Content as GridControl)?.ItemsSource as DbSet<Worm.Revisions.Revision>;
            revisions?.Save();
        }

        /// <summary>
        /// Center, Top and Bottom map one-to-one, and every other value, including Stretch, becomes
        /// Stretch.
        /// </summary>
        public static VerticalAlignment VAlignment(UiVerticalAlignment verticalAlignment)
        {
            switch (verticalAlignment)
            {
                case UiVerticalAlignment.Center:
                    return VerticalAlignment.Center;
                case UiVerticalAlignment.Top:
                    return VerticalAlignment.Top;
                case UiVerticalAlignment.Bottom:
                    return VerticalAlignment.Bottom;
                default:
                    return VerticalAlignment.Stretch;
            }
        }

        /// <summary>
        /// This is the reverse of the mapping above, so a round trip keeps Center, Top and Bottom
        /// and collapses anything else to Stretch.
        /// </summary>
        public static UiVerticalAlignment VAlignment(VerticalAlignment verticalAlignment)
        {
            switch (verticalAlignment)
            {
                case VerticalAlignment.Center:
                    return UiVerticalAlignment.Center;
                case VerticalAlignment.Top:
                    return UiVerticalAlignment.Top;
                case VerticalAlignment.Bottom:
                    return UiVerticalAlignment.Bottom;
                default:
                    return UiVerticalAlignment.Stretch;
            }
        }

        /// <summary>
        /// Center, Left and Right map one-to-one, and every other value falls back to Stretch.
        /// </summary>
        public static HorizontalAlignment HAlignment(UiHorizontalAlignment horizontalAlignment)
        {
            switch (horizontalAlignment)
            {
                case UiHorizontalAlignment.Center:
                    return HorizontalAlignment.Center;
                case UiHorizontalAlignment.Left:
                    return HorizontalAlignment.Left;
                case UiHorizontalAlignment.Right:
                    return HorizontalAlignment.Right;
                default:
                    return HorizontalAlignment.Stretch;
            }
        }

        /// <summary>
        /// This is the reverse mapping, with Stretch as the fallback for any unlisted value.
        /// </summary>
        public static UiHorizontalAlignment HAlignment(HorizontalAlignment horizontalAlignment)
        {
            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Center:
                    return UiHorizontalAlignment.Center;
                case HorizontalAlignment.Left:
                    return UiHorizontalAlignment.Left;
                case HorizontalAlignment.Right:
                    return UiHorizontalAlignment.Right;
                default:
                    return UiHorizontalAlignment.Stretch;
            }
        }

        /// <summary>
        /// Builds a T from the model's layout, enabled state, tooltip and name, with Width and
        /// Height parsed by WpfProvider. T must have a parameterless constructor.
        /// </summary>
        public static T CreateUiControl<T>(UiControl control,
            object dataContext) where T : FrameworkElement, new()
        {
            var uiControl = new T
            {
                Margin = WpfProvider.ParseThickness(control.Margin),
                DataContext = dataContext,
                VerticalAlignment = VAlignment(control.VerticalAlignment),
                HorizontalAlignment = HAlignment(control.HorizontalAlignment),
                Width = WpfProvider.ParseSize(control.Width),
                Height = WpfProvider.ParseSize(control.Height),
                ToolTip = control.Hint,
                IsEnabled = control.IsEnabled,
                Name = control.Name,
            };
            // Min/max limits are applied only when positive. A zero or negative model value leaves
            // WPF's defaults in place: 0 for the minimums and infinity for the maximums.
            var minHeight = control.MinHeight;
            if (minHeight > 0)
                uiControl.MinHeight = minHeight;
            var minWith = control.MinWidth;
            if (minWith > 0)
                uiControl.MinWidth = minWith;
            var maxHeight = control.MaxHeight;
            if (maxHeight > 0)
                uiControl.MaxHeight = maxHeight;
            var maxWidth = control.MaxWidth;
            if (maxWidth > 0)
                uiControl.MaxWidth = maxWidth;
            return uiControl;
        }

        /// <summary>
        /// Builds a mouse-positioned popup holding a bold white TextBlock inside a rounded,
        /// semi-opaque border. AllowsTransparency lets the opacity and rounded corners render
        /// without an opaque popup background.
        /// </summary>
        public static Popup CreateDragPopup()
        {
            var result = new Popup
            {
                Placement = PlacementMode.Mouse,
                AllowsTransparency = true
            };

            var border = new Border
            {
                Padding = new Thickness(4),
                Opacity = 0.8,
                CornerRadius = new CornerRadius(4)
            };
            var content = new TextBlock
            {
                Background = Brushes.Transparent,
                Foreground = Brushes.White,
                FontSize = 12,
                FontWeight = FontWeights.Bold
            };

            border.Child = content;
            result.Child = border;
            return result;
        }

        /// <summary>
        /// Positions the popup relative to the drag start point. For example, start (10,20) and
        /// grid location (50,30) give offsets 40 and 10. Under RightToLeft the horizontal offset is
        /// negated, giving -40, because horizontal direction is mirrored.
        /// </summary>
        public static void SetDragInfoOffset(Popup dragInfo, Point startPosition, Point gridLocation, FlowDirection flowDirection)
        {
            double offset = gridLocation.X - startPosition.X;
            if (flowDirection == FlowDirection.RightToLeft)
            {
                offset = -offset;
            }

            dragInfo.HorizontalOffset = offset;
            dragInfo.VerticalOffset = gridLocation.Y - startPosition.Y;
        }

        /// <summary>
        /// onAddExpression is applied first and defaultValues second, so a default wins over an
        /// OnAdd value for the same property. defaultValues must not be null because it is
        /// enumerated directly. The boolean result of the copy step is not checked.
        /// </summary>
        public static object CreateObject(Type objType, List<string> defaultValues, string onAddExpression, object dataContext, bool saveTermporary = true)
        {
            var newObject = Activator.CreateInstance(objType);
            if (!string.IsNullOrEmpty(onAddExpression))
                TryCopyObjectPropertyValue(onAddExpression, newObject, dataContext);
            foreach (var def in defaultValues)
                TrySetMemberValue(def, newObject, dataContext);
            // A failed SaveTemporary is only logged, and the new object is still returned.
            if (saveTermporary)
            {
                var result = (newObject as ITemporary)?.SaveTemporary();
                if (result != null && result.Fail)
                    Log.Add(result);
            }
            return newObject;
        }

        /// <summary>
        /// Each match is applied in turn, so an error on a later match returns false after earlier
        /// assignments have already been written. Each failure shows a message box before
        /// returning.
        /// </summary>
        public static bool TryCopyObjectPropertyValue(string onAddExpression, object dstObject, object srcObject)
        {
            foreach (Match match in __onAddRegex.Matches(onAddExpression))
            {
                var leftDst = dstObject;
                var rightSrc = srcObject;
                var lId = match.Groups["lId"].Value;
                var rId = match.Groups["rId"].Value;
                var rProp = match.Groups["rProp"].Value;
                var lProp = match.Groups["lProp"].Value;
                // When @SRC is on the left, the two property paths swap roles. In "@SRC.Id =
                // @DST.OwnerId", Id is read from the source and OwnerId is written on the
                // destination.
                var swap = lId.Equals("@SRC", StringComparison.InvariantCultureIgnoreCase);
                if (lId.Equals(rId, StringComparison.InvariantCultureIgnoreCase))
                {
                    UiMessageBox.Show($"OnAdd cannot contains two the same objects.\r\n{onAddExpression}", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // When the path yields no property, the whole source object becomes the value
                // further down.
                var rProperty = TypeHelper.GetMemberByPath(rightSrc.GetType(), swap ? lProp : rProp, rightSrc) as PropertyInfo;
                var lst = swap ? rProp : lProp;
                var lProperty = TypeHelper.GetMemberByPath(leftDst.GetType(), lst, leftDst) as PropertyInfo;
                if (lProperty == null)
                {
                    UiMessageBox.Show($"DST property not found.\r\n{onAddExpression}", nameof(TryCopyObjectPropertyValue), MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // Types are compared after unwrapping Nullable, so int and int? count as the same
                // type. When no source property was found, the source object's own type is
                // compared instead.
                if ((rProperty?.PropertyType ?? rightSrc.GetType()).UnwrapNullable() !=
                    lProperty.PropertyType.UnwrapNullable())
                {
                    UiMessageBox.Show($"SRC and DST must be the same Type.", nameof(TryCopyObjectPropertyValue), MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                // For an indexed path, the value is set on the parent object named by everything
                // before the last dot. If that parent is null, the destination object itself is
                // kept.
                if (UiHelper.IsIndexed(lst))
                {
                    var parent = lst.Substring(0, lst.LastIndexOf('.'));
                    var obj = TypeHelper.GetMemberValue(leftDst, parent);
                    if (obj != null)
                        leftDst = obj;
                }

                TypeHelper.SetMemberValue(leftDst, lProperty,rProperty != null ?
                    TypeHelper.GetMemberValue(rightSrc, swap ? lProp : rProp) : rightSrc);
            }
            return true;
        }

        /// <summary>
        /// Unlike TryCopyObjectPropertyValue, this method shows no messages: a missing destination
        /// or source property just skips that match.
        /// </summary>
        public static void TrySetMemberValue(string defaultValue, object dstObject, object srcObject)
        {
            foreach (Match match in __setPropertyRegex.Matches(defaultValue))
            {
                var left = match.Groups["Left"].Value;
                var pValue = match.Groups["Property"].Value;
                var value = match.Groups["Value"].Value;

                var lProperty = TypeHelper.GetMemberByPath(dstObject.GetType(), left, dstObject) as PropertyInfo;
                if (lProperty == null)
                    continue;
                // "@SRC.Property" copies the source's value. Otherwise the literal text is
                // converted to the destination property's type by ChangeTypeOrDefault.
                if (!string.IsNullOrEmpty(pValue))
                {
                    var rProperty = TypeHelper.GetMemberByPath(srcObject.GetType(), pValue, srcObject) as PropertyInfo;
                    if (rProperty == null)
                        continue;
                    TypeHelper.SetMemberValue(dstObject, lProperty, TypeHelper.GetMemberValue(srcObject, rProperty));
                    continue;
                }
                TypeHelper.SetMemberValue(dstObject, lProperty, value.ChangeTypeOrDefault(lProperty.PropertyType));
            }
        }

        /// <summary>
        /// Resolves the binding path against the element's DataContext, which must not be null. A
        /// member that is not a property yields null.
        /// </summary>
        public static PropertyInfo GetPropertyInfo<T>(T uiElement, string binding) where T: FrameworkElement
        {
            return TypeHelper.GetMemberByPath(uiElement.DataContext.GetType(), binding, uiElement.DataContext) as PropertyInfo;
        }

        public static FontWeight UiFontWeight(bool bold)
        {
            return bold ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// Any conversion failure returns a red brush instead of throwing. For example, "#FF00FF00"
        /// gives green, while an unparseable string gives red.
        /// </summary>
        public static Brush UiColor(string color)
        {
            try
            {
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
            }
            catch
            {
                return new SolidColorBrush(Colors.Red);
            }
        }

        /// <summary>
        /// Walks only the base-class chain, not interfaces, so genericType must be an open class
        /// definition such as typeof(List&lt;&gt;). The walk stops with false at object or at a
        /// null base type.
        /// </summary>
        public static bool IsTypeDerivedFromGenericType(Type typeToCheck, Type genericType)
        {
            while (true)
            {
                if (typeToCheck == typeof(object)) return false;
                if (typeToCheck == null) return false;

                if ((typeToCheck.IsGenericType) && (typeToCheck.GetGenericTypeDefinition() == genericType))
                    return true;

                typeToCheck = typeToCheck.BaseType;
            }
        }

        public static bool IsWorkerFactoryType(Type type)
        {
            return type != null && IsTypeDerivedFromGenericType(type, typeof(WorkerFactory<,>));
        }

        /// <summary>
        /// GetInterfaces includes inherited interfaces. The result is true when any implemented
        /// generic interface has IWorker&lt;&gt; as its definition.
        /// </summary>
        public static bool IsWorkerType(Type type)
        {
            if (type == null)
                return false;
            return type.GetInterfaces()
                .Where(i => i.IsGenericType)
                .Any(it => typeof(IWorker<>).IsAssignableFrom(it.GetGenericTypeDefinition()));
        }

        /// <summary>
        /// Returns true only for OK. Cancel, or any other result, gives false.
        /// </summary>
        public static bool Question(string title, string message)
        {
            var result = UiMessageBox.Show(message, title, MessageBoxButton.OKCancel, MessageBoxImage.Question, null, true);
            return result == MessageBoxResult.OK;
        }

    }
}
