/*
 * Shows the fields of an owner's item type, or the columns of its DataTable, as a tree, so the
 * user can add a field to the owner by double-click or drag and drop. Nodes below the first level
 * are built lazily: an expandable node gets a placeholder string child, and an Expanded handler
 * replaces it with real nodes when the node opens. Each node's Binding accumulates a path such as
 * "Customer.Address" or "Features[X].Value", which is what the owner receives. Init must run
 * before any mouse handler, because they all use the owner it stores. During a drag, this control
 * temporarily swaps the owner's own drop handlers for its own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using DevExpress.Xpf.Core.Native;
using Worm.Features;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Helpers;
using Worm.Ui.Wpf.Properties;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Controls
{

  public partial class FieldChooserControl
  {
    #region dependency props

    /// <summary>
    /// Read only while headers are built, so changing it after Init leaves existing headers without
    /// or with checkboxes.
    /// </summary>
    public static readonly DependencyProperty ShowCheckBoxProperty = DependencyProperty.Register("ShowCheckBox", typeof(bool), typeof(FieldChooserControl));
    public bool ShowCheckBox
    {
      get { return (bool)GetValue(ShowCheckBoxProperty); }
      set { SetValue(ShowCheckBoxProperty, value); }
    }

    /// <summary>
    /// When true, only expandable properties are listed, the system group is omitted, IDbSet
    /// properties become expandable, and feature sets show only definitions whose value type is
    /// IGuidObject.
    /// </summary>
    public static readonly DependencyProperty ShowClassOnlyProperty = DependencyProperty.Register("ShowClassOnly", typeof(bool), typeof(FieldChooserControl));
    public bool ShowClassOnly
    {
      get { return (bool)GetValue(ShowClassOnlyProperty); }
      set { SetValue(ShowClassOnlyProperty, value); }
    }

    /// <summary>
    /// Read only inside Init, so it must be set before Init for the mouse handlers to be attached.
    /// </summary>
    public static readonly DependencyProperty UseDragDropProperty = DependencyProperty.Register("UseDragDrop", typeof(bool), typeof(FieldChooserControl));
    public bool UseDragDrop { get { return (bool)GetValue(UseDragDropProperty); }
      set { SetValue(UseDragDropProperty, value); } 
    }
    #endregion

    #region drag drop fields

    /// <summary>
    /// True only while the owner's drag is running from this control; the owner event handlers
    /// ignore drags that did not start here.
    /// </summary>
    private bool _isFieldDrag;
    /// <summary>
    /// Armed by a press on header text or an icon, and consumed by the first mouse move, so each
    /// press starts at most one drag.
    /// </summary>
    private bool _dragStarted;
    private readonly Popup _dragInfo;
    /// <summary>
    /// Recorded on DragEnter and used by DragOver as the origin for moving the popup.
    /// </summary>
    private Point _startPosition;
    /// <summary>
    /// Set by Init; every mouse and drag handler dereferences it.
    /// </summary>
    private IPropertyDropalbeControl _owner;

    private string DragInfoText
    {
      // Assumes the popup from CreateDragPopup holds a Border whose child is a TextBlock; any
      // other shape throws InvalidCastException.
      get { return ((TextBlock)((Border)_dragInfo.Child).Child).Text; }
      set { ((TextBlock)((Border)_dragInfo.Child).Child).Text = value; }
    }

    #endregion

    public FieldChooserControl()
    {
      InitializeComponent();
      _dragInfo = UiControlCore.CreateDragPopup();
    }

    public void Init(IPropertyDropalbeControl owner)
    {
      // A source DataTable takes precedence over ItemType, giving a flat column list instead of a
      // property tree.
      _owner = owner;
      tvObjTree.Items.Clear();

      var td = _owner.SourceDataTable != null ? CreateTreeView(_owner.SourceDataTable) : CreateTreeView(_owner.ItemType);
      tvObjTree.Items.Add(td);

      if (UseDragDrop)
      {
    
        // Detaching first keeps repeated Init calls from attaching each handler more than once.
        tvObjTree.PreviewMouseDown -= TvObjTreeOnPreviewMouseDown;
        tvObjTree.PreviewMouseMove -= TvObjTreeOnPreviewMouseMove;
        tvObjTree.MouseDoubleClick -= TvObjTreeMouseDoubleClick;

        tvObjTree.PreviewMouseDown += TvObjTreeOnPreviewMouseDown;
        tvObjTree.PreviewMouseMove += TvObjTreeOnPreviewMouseMove;
        tvObjTree.MouseDoubleClick += TvObjTreeMouseDoubleClick;
      }

      TreeViewItemEx mainItem = tvObjTree.Items.Cast<TreeViewItemEx>().FirstOrDefault();
      if (mainItem != null)
      {
        mainItem.IsExpanded = true;
      }
    }

    //mem: tworzenie drzewa na podstawie pol obiektu
    public TreeViewItem CreateTreeView(Type objType)
    {
      if (objType == null)
      {
        return null;
      }

      var mainItem = new TreeViewItemEx
      {
        Type = objType,
        FullName = objType.Name,
        ItemType = TreeViewItemType.Main,
        Level = 0
      };
      // The root header is a plain string, unlike the StackPanel headers of every other node.
      mainItem.Header = GetFieldDescription(mainItem);

      var items = CreateTreeViewItemsFromProperties(
        typeof(DbObject),
        objType,
        1,
        mainItem);

      // The system group and any expandable DbObject properties are sorted into the same list as
      // ordinary properties by their header text.
      foreach (var item in items.OrderBy(pi => TreeViewHelper.GetHeaderText((StackPanel)pi.Header)))
      {
        mainItem.Items.Add(item);
      }

      return mainItem;
    }

    private StackPanel CreateHeader(TreeViewItemEx item, Type type)
    {
      // Rights are looked up by declaring type and property name; anything other than Reader adds
      // a coloured dot to the header.
      var rights = PropertyPermission.Get(item.ParentType, item.FullName);

      return CreateHeader(GetFieldDescription(item), type, rights, item);
    }

    private StackPanel CreateHeader(string name, Type type, 
      PropertyRights propertyHights = PropertyRights.Reader, TreeViewItem item = null)
    {
      // Children are added in a fixed order: optional checkbox, icon, dot or empty Canvas, then
      // the TextBlocks named textL, textM and textR.
      var sp = new StackPanel { Margin = new Thickness(0, 2, 0, 0),
        SnapsToDevicePixels = true
      };
      ImageSource imageSource;
      // The first matching test chooses the icon, so a type that is both IDbObject and enumerable
      // gets the class icon; string is excluded from the collection test and gets the properties
      // icon.
      if (typeof(IDbObject).IsAssignableFrom(type))
      {
        imageSource = WpfProvider.GetResImage("_class");
      }
      else if (typeof(IFeatureSet).IsAssignableFrom(type))
      {
        imageSource = WpfProvider.GetResImage("featureDefs");
      }
      else if (type == typeof(ExtendedObjectSet))
      {
        imageSource = WpfProvider.GetResImage("uit");
      }
      else if (typeof(System.Collections.IEnumerable).IsAssignableFrom(type) && !typeof (string).IsAssignableFrom(type))
      {
        imageSource = WpfProvider.GetResImage("collection");
      }
      else
      {
        imageSource = WpfProvider.GetResImage("properties");
      }

      sp.Orientation = Orientation.Horizontal;
      if (ShowCheckBox)
      {
        var checkBox = new CheckBox
        {
          Margin = new Thickness(2, 0, 2, 0)
        };
        // The Checked and Unchecked handlers recover the tree item through this binding's
        // DataItem, not through the visual tree.
        checkBox.SetBinding(ToggleButton.IsCheckedProperty,
          new Binding("IsChecked")
          {
            Source = item
          });
        checkBox.Checked += CheckBoxOnChecked;
        checkBox.Unchecked += CheckBoxOnUnchecked;
        sp.Children.Add(checkBox);
      }

      sp.Children.Add(new System.Windows.Controls.Image { 
        Source = imageSource, 
        MaxHeight = 16,
        Margin = new Thickness(0, 0, 4, 0)
      });

      if (propertyHights != PropertyRights.Reader)
      {
        sp.Children.Add(CreatePropetyDot(propertyHights));
      }
      else
      {
        // The empty Canvas takes the dot's slot, so the text blocks keep the same child index
        // whether or not a dot is shown.
        sp.Children.Add(new Canvas());
      }

      sp.Children.Add(new TextBlock { Text = name, Name = "textL" });
      sp.Children.Add(new TextBlock { Text = "", 
        Name = "textM", 
        Foreground = Brushes.OrangeRed,
        FontWeight = FontWeights.Bold
      });
      sp.Children.Add(new TextBlock { Text = "", Name = "textR" });

      return sp;
    }

    private void CheckBoxOnUnchecked(object sender, RoutedEventArgs routedEventArgs)
    {
      var bindingExpression = ((CheckBox)sender).GetBindingExpression(ToggleButton.IsCheckedProperty);
      if (bindingExpression == null)
      {
        return;
      }

      // Unchecking cascades down to every descendant, while checking cascades up, so a checked
      // item always has checked ancestors.
      UncheckedChilds((TreeViewItemEx)bindingExpression.DataItem);
    }

    private static void UncheckedChilds(TreeViewItemEx treeViewItem)
    {
      // OfType skips the placeholder strings of nodes that were never expanded.
      foreach (var o in treeViewItem.Items.OfType<TreeViewItemEx>())
      {
        o.IsChecked = false;
        if(o.Items.Count > 0)
        {
          UncheckedChilds(o);
        }
      }
    }

    private static void CheckBoxOnChecked(object sender, RoutedEventArgs e)
    {
      var bindingExpression = ((CheckBox)sender).GetBindingExpression(ToggleButton.IsCheckedProperty);
      if (bindingExpression == null)
      {
        return;
      }

      var source = (TreeViewItemEx)bindingExpression.DataItem;
      // Walks up through parent items, checking each one, and stops at the TreeView itself.
      while (source.Parent != null 
        && source.Parent.GetType() != typeof(TreeView))
      {
        var newSource = (TreeViewItemEx)source.Parent;
        newSource.IsChecked = true;
        source = newSource;
      }
    }

    private static Canvas CreatePropetyDot(PropertyRights propertyHights)
    {
      // None gives OrangeRed, ReadWrite gives Gold, and any other non-Reader value gives
      // DodgerBlue.
      var color = propertyHights == PropertyRights.None
        ? Colors.OrangeRed
        : (propertyHights == PropertyRights.ReadWrite ? Colors.Gold : Colors.DodgerBlue);

      return new Canvas
      {
        Margin = new Thickness(1, 0, 1, 0),
        Width = 8,
        Height = 8,
        Children =
        {
          new Ellipse 
          { 
            Width = 8, 
            Height = 8, 
            Fill = new SolidColorBrush(color)
          }
        }
      };
    }

    public TreeViewItem CreateTreeView(DataTable table)
    {
      var mainItem = new TreeViewItemEx
      {
        Type = typeof (DataTable),
        FullName = typeof (DataTable).FullName,
        ItemType = TreeViewItemType.Main,
        Level = 0,
        Header = table.TableName
      };

      // Columns are sorted by name and become leaf nodes one level deep; nothing below them is
      // expandable.
      var columns = table.Columns
        .OfType<DataColumn>()
        .OrderBy(col => col.ColumnName);

      var items = columns
        .Select(column =>
        {
          var tviColumn = new TreeViewItemEx
          {
            Type = column.DataType,
            FullName = column.ColumnName,
            ItemType = TreeViewItemType.Item,
            ParentType = typeof(DataTable),
            Binding = column.ColumnName,
            Level = 1
          };
          // Passing typeof(string) gives every column the properties icon, whatever its DataType.
          tviColumn.Header = CreateHeader(column.ColumnName, typeof(string), PropertyRights.Reader, tviColumn);
          return tviColumn;
        });

      foreach (var item in items)
      {
        mainItem.Items.Add(item);
      }

      return mainItem;
    }

    private TreeViewItemEx CreateTreeItem(Type objType, PropertyInfo propertyInfo, int level, string binding = null)
    {
      var item = new TreeViewItemEx
      {
        Type = propertyInfo.PropertyType,
        Binding = (binding == null ? propertyInfo.Name : binding + "." + propertyInfo.Name),
        FullName = propertyInfo.Name,
        ItemType = TreeViewItemType.Item,
        ParentType = objType,
        Level = level
      };

      item.Header = CreateHeader(item, propertyInfo.PropertyType);

      return item;
    }

    private TreeViewItemEx CreateSystemTreeItem(Type objType, string binding, 
      string caption, int level)
    {
      // The system group node points ParentType at its own type and sets IsSystem, which the
      // Expanded handler uses to fill it with DbObject properties.
      var item = new TreeViewItemEx
      {
        Type = objType,
        Binding = binding,
        FullName = objType.FullName,
        ItemType = TreeViewItemType.Item,
        ParentType = objType,
        IsSystem = true, 
        Level = level
      };

      item.Header = CreateHeader(caption, objType, PropertyRights.Reader, item);

      return item;
    }

    private TreeViewItemEx CreateTreeItemWithSubItems(Type objType, PropertyInfo propertyInfo, int level)
    {
      var item = CreateTreeItem(objType, propertyInfo, level);
      // The placeholder child makes the expander arrow appear before any children exist.
      item.Items.Add("Brak danych");
      // Expanded is a bubbling routed event, so this handler also receives expansions of
      // descendant nodes that have no handler of their own; that is why it works on OriginalSource
      // rather than on item.
      item.Expanded += (se, a) =>
      {
        var oldItem = a.OriginalSource as TreeViewItemEx;
        if(oldItem == null)
        {
          return;
        }

        var type = oldItem.Type;
        if(!IsExpandableType(type, oldItem.ParentType))
        {
          return;
        }

        // Children are cleared before rebuilding, so each expansion replaces the placeholder or
        // the earlier result instead of adding duplicates.
        oldItem.Items.Clear();
        if(typeof (IFeatureSet).IsAssignableFrom(type))
        {
          CreateFeatureSet(oldItem);
          return;
        }

        if(type == typeof (ExtendedObjectSet))
        {
          CreateExtendedObjectSet(oldItem);
          return;
        }

        if(UiControlCore.IsWorkerFactoryType(type))
        {
          CreateIWorkerTree(oldItem);
          return;
        }

        if(UiControlCore.IsWorkerType(type))
        {
          // Worker types list only properties carrying DescriptionAttribute.
          CreateClassTree(type, oldItem, typeof(System.ComponentModel.DescriptionAttribute));
          return;
        }

        if(!oldItem.IsSystem)
        {
          CreateClassTree(type, oldItem);
        }
        else
        {
          var items = UiHelper.GetPublicProperties(typeof(DbObject));
          foreach(var pi in items)
          {
            // System properties stay at the group's own level and prefix the group's binding,
            // which equals its parent's binding.
            oldItem.Items.Add(CreateTreeItem(type, pi, oldItem.Level, oldItem.Binding));
          }
        }

        oldItem.UpdateLayout();
      };

      return item;
    }

    private void CreateClassTree(Type type, TreeViewItemEx item, Type attribute = null)
    {
      // A set such as an IDbSet of orders is unwrapped to its first generic argument, so the
      // order's properties are listed.
      type = typeof (IDbSet).IsAssignableFrom(type) ? type.GetGenericArguments()[0] : type;

      var items = CreateTreeViewItemsFromProperties(typeof (DbObject), type, item.Level + 1, 
        item, attribute);
      foreach (var pi in items.OrderBy(pi => TreeViewHelper.GetHeaderText((StackPanel)pi.Header)))
      {
        if (!pi.IsSystem)
        {
          // Nodes from CreateTreeViewItems carry only the property name as Binding; here it is
          // prefixed, for example "Customer" + "." + "Address".
          var newBinding = item.Binding + "." + pi.Binding;
          var newItem = new TreeViewItemEx
          {
            Type = pi.Type,
            Binding = newBinding,
            FullName = pi.FullName,
            ItemType = TreeViewItemType.Item,
            ParentType = type,
            Level = item.Level + 1
          };
          newItem.Header = CreateHeader(newItem, pi.Type);

          // Rebuilt nodes get no Expanded handler; their expansion is served by an ancestor's
          // handler through bubbling.
          if (IsExpandableType(pi.Type, pi.ParentType))
          {
            newItem.Items.Add("Brak danych");
          }
          item.Items.Add(newItem);
        }
        else
        {
          item.Items.Add(pi);
        }
      }
    }

    private void CreateIWorkerTree(TreeViewItemEx item)
    {
      var workerFactoryType = item.Type;
      // The factory is created through its parameterless constructor to read its keys; if the cast
      // fails the node is left empty.
      var obj = Activator.CreateInstance(workerFactoryType) as IWorkerFactory;
      if (obj != null)
      {
        foreach (var key in obj.Keys)
        {
          var newItem = new TreeViewItemEx
          {
            Type = obj.WorkerType,
            Binding = item.Binding + string.Format("[{0}]", key.Key),
            FullName = key.Value,
            ItemType = TreeViewItemType.Extended,
            ParentType = workerFactoryType
          };
          newItem.Header = CreateHeader(key.Value, workerFactoryType, PropertyRights.Reader, newItem);
          newItem.Items.Add("Brak danych");
          item.Items.Add(newItem);
        }
      }

      item.UpdateLayout();
    }

    private IEnumerable<TreeViewItemEx> CreateTreeViewItemsFromProperties(Type baseType, Type type, 
      int level, TreeViewItemEx item, Type attribute = null)
    {
      // The method is an iterator, so nothing is built until the caller enumerates it, and the
      // system group fills as a side effect of that enumeration.
      IEnumerable<PropertyInfo> rPropertyInfos = UiHelper.GetPublicProperties(type, attribute);
      var sysProps = UiHelper.GetPublicProperties(baseType);
      if (ShowClassOnly)
      {
        rPropertyInfos = rPropertyInfos.Where(pi => IsExpandableType(pi.PropertyType, pi.DeclaringType));
      }

      // ExceptComparer removes properties that DbObject also exposes; those appear only in the
      // system part below.
      var propInfos = rPropertyInfos.Except(sysProps, new ExceptComparer());
      var tviItems = CreateTreeViewItems(propInfos, type, level);
      foreach (var tvi in tviItems)
      {
        yield return tvi;
      }

      if (item == null)
      {
        yield break;
      }

      if (ShowClassOnly)
      {
        yield break;
      }

      // Non-expandable system properties go into this group's Items, while expandable ones are
      // yielded alongside the class properties.
      var systemItemEx = CreateSystemTreeItem(type, item.Binding, "Systemowe", level);

      var systemItems = CreateTreeViewItems(sysProps, type, level, systemItemEx.Items);
      foreach (var tvi in systemItems)
      {
        yield return tvi;
      }

      // With an attribute filter the group itself is not returned, though expandable system
      // properties already were.
      if (attribute == null)
      {
        yield return systemItemEx;
      }
    }

    private IEnumerable<TreeViewItemEx> CreateTreeViewItems(IEnumerable<PropertyInfo> props, Type type, 
      int level, ItemCollection collection = null)
    {

      foreach (var pi in props)
      {
        // Expandable properties are always returned; leaf properties go into collection when one
        // is given, otherwise they are returned.
        if (IsExpandableType(pi.PropertyType, pi.DeclaringType))
        {
          var newItem = CreateTreeItemWithSubItems(type, pi, level);
          yield return newItem;
        }
        else
        {
          var newItem = CreateTreeItem(type, pi, level);
          if (collection == null)
          {
            yield return newItem;
          }
          else
          {
            collection.Add(newItem);
          }
        }
      }
    }

    private bool IsExpandableType(Type type, Type declaringType = null)
    {
      // IDbSet counts only in ShowClassOnly mode, and any class-typed property declared on an
      // IExtendedObject type is expandable.
      if (typeof (IDbObject).IsAssignableFrom(type) ||
          typeof (IFeatureSet).IsAssignableFrom(type) || 
          typeof (ExtendedObjectSet).IsAssignableFrom(type) ||
          typeof (IExtendedObject).IsAssignableFrom(type) ||
          UiControlCore.IsWorkerFactoryType(type) ||
          (UiControlCore.IsWorkerFactoryType(declaringType) && UiControlCore.IsWorkerType(type)) ||
          (ShowClassOnly && typeof (IDbSet).IsAssignableFrom(type)) ||
          (typeof (IExtendedObject).IsAssignableFrom(declaringType) && type.IsClass))
      {
        return true;
      }

      return false;
    }


    private void CreateFeatureSet(TreeViewItemEx parentItem)
    {
      // The owning object is created from the parent node's Type with a parameterless constructor,
      // and the feature set is read from it by this node's FullName.
      var obj = Activator.CreateInstance(((TreeViewItemEx)parentItem.Parent).Type) as IFeaturable;
      var fs = (obj == null ? null : TypeHelper.GetMemberValue(obj, parentItem.FullName)) as IFeatureSet;
      if(fs == null)
      {
        return;
      }

      var defs = fs.GetDefinitions().ToList();
      // With no definitions the node stays empty, since its placeholder was already cleared.
      if(!defs.Any())
      {
        return;
      }

      if(ShowClassOnly)
      {
        var definitionsItem = new TreeViewItemEx
        {
          Type = typeof(FeatureDef),
          FullName = "Definicje",
          ItemType = TreeViewItemType.Definition,
          Level = parentItem.Level + 1,
          Binding = "Definitions"
        };

        definitionsItem.Header = CreateHeader(definitionsItem.FullName, typeof(FeatureDef), PropertyRights.Reader, definitionsItem);

        parentItem.Items.Add(definitionsItem);
        // The filtered list is a copy, so the ordering below sees only definitions with
        // IGuidObject value types.
        defs = new List<IFeatureDef>(defs.Where(fd => typeof(IGuidObject).IsAssignableFrom(fd.ValueType)));
      }

      foreach(var fd in defs.OrderBy(fd => fd.Shortcut))
      {
        var fsItem = new TreeViewItemEx
        {
          Type = fd.ValueType,
          Binding = parentItem.Binding + "[" + fd.Shortcut + "].Value",
          FullName = fd.Shortcut,
          ItemType = TreeViewItemType.Definition,
          Level = parentItem.Level + 1
        };
        fsItem.Header = CreateHeader(fd.Shortcut, fd.ValueType, PropertyRights.Reader, fsItem);

        if(typeof(IDbObject).IsAssignableFrom(fd.ValueType))
        {
          fsItem.Items.Add("Brak danych");
        }

        parentItem.Items.Add(fsItem);
      }

      parentItem.UpdateLayout();
    }

    private void CreateExtendedObjectSet(TreeViewItemEx item)
    {
      // Each extended object type registered for the parent type becomes a node indexed by its
      // type name.
      var extObjTypes = PluginModule.GetExtendedObjects(item.ParentType);
      foreach (var type in extObjTypes)
      {
        var newItem = new TreeViewItemEx
        {
          Type = type,
          Binding = item.Binding + "[" + type.Name + "]",
          FullName = type.Name,
          ItemType = TreeViewItemType.Extended
        };
        newItem.Header = CreateHeader(type.Name, type, PropertyRights.Reader, newItem);
        newItem.Items.Add("Brak danych");
        item.Items.Add(newItem);
      }

      item.UpdateLayout();
    }

    public static string GetFieldDescription(TreeViewItemEx node, bool isFieldHeader = true)
    {
      string fDesc = "";

      switch (node.ItemType)
      {
        // Main nodes use the XML summary of the type; Item nodes use the member's XML summary,
        // then its DescriptionAttribute; other kinds fall back to FullName.
        case TreeViewItemType.Main:
          {
            var t = node.Type;
            fDesc = XmlSummary.Instance.Get(t);
          }
          break;

        case TreeViewItemType.Item:
          // DataTable columns normally find no member here and fall back to their column name.
          var member = node.ParentType.GetMember(node.FullName).FirstOrDefault();
          if (member == null)
          {
            break;
          }
          
          fDesc = XmlSummary.Instance.Get(member);
          if (!string.IsNullOrEmpty(fDesc))
          {
            break;
          }

          var de = (System.ComponentModel.DescriptionAttribute) Attribute
            .GetCustomAttributes(member, typeof(System.ComponentModel.DescriptionAttribute), true)
            .FirstOrDefault();

          if (de != null)
            fDesc = de.Description;
          break;
      }

      if (string.IsNullOrEmpty(fDesc))
      {
        return node.FullName;
      }

      var lines = fDesc.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
      if (isFieldHeader)
      {
        // Headers use only the first line plus the member name, for example "Customer name
        // [Name]".
        return (string.IsNullOrEmpty(fDesc) ? node.FullName : lines.First()) + " [" + node.FullName + "]";
      }

      if (lines.Length < 2)
      {
        return lines.First();
      }

      // Details show at most the first two lines, each trimmed.
      return lines[0].Trim() + Environment.NewLine + lines[1].Trim();
      
    }
    #region events


    private void TvObjTree_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      var tree = (TreeView)sender;
      var node = tree.SelectedItem as TreeViewItemEx;
      if (node == null)
      {
        return;
      }

      // The details box shows a type line followed by the one- or two-line description.
      var fDesc = TreeViewHelper.GetTreeViewElementTypeName(
          node.Type, "Typ: ") +
        Environment.NewLine + GetFieldDescription(node, false);

      teFieldDesc.Text = fDesc;
    }


    private void SearchBoxControlSearch(object sender, SearchBoxControlEventArgs args)
    {
      //мем: использование диспетчера необходимо для того чтобы работал обобщенный поиск
      Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
      {
        // Only the root's direct TreeViewItemEx children are handed to the filter.
        TreeViewItemEx root = tvObjTree.Items.OfType<TreeViewItemEx>().FirstOrDefault();
        if (root == null)
        {
          return;
        }

        var items = root.Items.OfType<TreeViewItemEx>();
        TreeViewHelper.FilterProperties(root, items, args.SearchText);
      }));
    }

    private void TvObjTreeOnPreviewMouseDown(object sender, MouseButtonEventArgs mouseEventArgs)
    {
      var type = mouseEventArgs.MouseDevice.DirectlyOver.GetType();
      // Exact type comparison means only presses on header text or icons arm a drag, not on the
      // expander or checkbox.
      if (type != typeof(TextBlock) && type != typeof(System.Windows.Controls.Image))
      {
        return;
      }

      _dragStarted = true;
      _isFieldDrag = false;
    }

    private void TvObjTreeMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      var tree = sender as TreeView;
      var item = tree?.SelectedItem as TreeViewItemEx;
      if(item == null || item.ItemType == TreeViewItemType.Main)
      {
        return;
      }

      // The pointer must be over the selected item, so a double-click elsewhere does not add the
      // selected field.
      if(!item.IsMouseOver)
      {
        return;
      }

      var dr = _owner.AddField(item);
      if(dr.Succeed)
      {
        (_owner as UiViewUserControl)?.OnViewHasChanged();
        NotifyColumnChooser();
      }
      else
      {
        // On failure the result is logged and the view is not notified.
        Log.Add(dr, true, false, true);
      }
    }

    private void NotifyColumnChooser()
    {
      // If no GridColumnChooserControl encloses this control, nothing is flagged.
      var ctrl = LayoutHelper.FindParentObject<GridColumnChooserControl>(this);
      if(ctrl == null)
      {
        return;
      }

      ctrl.ColumnAdded = true;
    }

    private void TvObjTreeOnPreviewMouseMove(object sender, MouseEventArgs mouseEventArgs)
    {
      if (!_dragStarted)
      {
        return;
      }

      // Cleared before anything else so further moves during the same press do not start another
      // drag.
      _dragStarted = false;

      var item = tvObjTree.SelectedItem as TreeViewItemEx;
      if (item == null || item.ItemType == TreeViewItemType.Main)
      {
        return;
      }

      var dr = _owner.CanAdd(item);
      var headerPanel = item.Header as StackPanel;
      // The popup shows the field's header text if the owner accepts it, otherwise the owner's
      // reason as text.
      DragInfoText = dr.Succeed && headerPanel != null ? 
        TreeViewHelper.GetHeaderText(headerPanel) : dr.ToString();

      // The flag and the owner subscriptions bracket the drag call and are reset as soon as it
      // returns.
      _isFieldDrag = true;
      SubscribeEvents();

      _owner.FieldChooserDoDragDrop(tvObjTree);
      
      _isFieldDrag = false;
      UnsubscribeEvents();
    }

    private void SubscribeEvents()
    {
      // The owner's own drop handlers are detached while this control's are active;
      // UnsubscribeEvents restores them, so the two calls must stay paired.
      _owner.UnsubscribeDropEvents();
      _owner.AllowFieldDrop = true;

      _owner.Drop += OwnerOnDrop;
      _owner.DragOver += OwnerOnDragOver;
      _owner.MouseUp += OwnerMouseUp;
      _owner.DragLeave += OwnerDragLeave;
      _owner.DragEnter += OwnerOnDragEnter;
    }

    private void UnsubscribeEvents()
    {
      _owner.SubscribeDropEvents();
      _owner.AllowFieldDrop = false;

      _owner.Drop -= OwnerOnDrop;
      _owner.DragOver -= OwnerOnDragOver;
      _owner.MouseUp -= OwnerMouseUp;
      _owner.DragLeave -= OwnerDragLeave;
      _owner.DragEnter -= OwnerOnDragEnter;
    }


    private void OwnerMouseUp(object sender, MouseButtonEventArgs e)
    {
      _dragInfo.IsOpen = false;
    }

    private void OwnerOnDragEnter(object sender, DragEventArgs e)
    {
      if (!_isFieldDrag)
      {
        return;
      }
       
      _startPosition = _owner.GetPosition(e);
      _dragInfo.IsOpen = true;
      // Entering sets no effect; DragOver decides whether a move is allowed.
      e.Effects = DragDropEffects.None;
      e.Handled = true;
    }


    private void OwnerDragLeave(object sender, DragEventArgs e)
    {
      if (!_isFieldDrag)
      {
        return;
      }
      _dragInfo.IsOpen = false;

      e.Effects = DragDropEffects.None;
      e.Handled = true;
    }

    private void OwnerOnDragOver(object sender, DragEventArgs e)
    {
      if (!_isFieldDrag)
      {
        return;
      }
       
      // The drag adorner was showing up under the cursor, so the drop never actually occured
      // Now we just move the entire drag popup, instead
      var position = _owner.GetPosition(e);
      UiControlCore.SetDragInfoOffset(_dragInfo, _startPosition, position, FlowDirection);

      var canDrop = _owner.CanDrop(e);
      DragInfoText = _owner.GetDragInfoText(DragInfoText, e);
      ((Border)_dragInfo.Child).Background = canDrop ? Brushes.Green : Brushes.Red;

      e.Effects = canDrop ? DragDropEffects.Move : DragDropEffects.None;
      e.Handled = true;
    }

    private void OwnerOnDrop(object sender, DragEventArgs e)
    {
      _dragInfo.IsOpen = false;
      // Not guarded by the flag, since it is subscribed only while a field drag runs; the column
      // chooser is flagged after the owner handles the drop.
      _owner.OnFieldChooserDrop(e);
      NotifyColumnChooser();
    }

    #endregion
  }
}
