/*
 * Builds toolbars and menus on a DevExpress BarManager from captions, actions and icon names. Each
 * item is registered in Items and shown through links placed either on bars found or created by
 * caption, or under root menus hung on the lazily created tools bar. A caption may contain a
 * backslash: the last segment becomes the item text and the first segment names a submenu. Shared
 * helpers turn icon names into images and gesture strings into KeyGestures, and append a readable
 * shortcut to each item's hint. Split-button popups are rebuilt from caller-supplied rows every
 * time they open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using Worm.Core;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Helpers;

namespace Worm.Ui.Wpf.UiControls
{
	public class UiBarManager : BarManager
	{
		/// <summary>
		/// One converter is shared by every GetKeyGesture call.
		/// </summary>
		private static readonly KeyGestureConverter gestureConverter = new KeyGestureConverter();

		/// <summary>
		/// Separates menu path segments in captions. For example, "Widok\Siatka" shows "Siatka"
		/// inside a "Widok" submenu.
		/// </summary>
		private const char MenuSeparator = '\\';

		/// <summary>
		/// Created on first access to ToolsMenu. GetOrCreateBar skips it when placing new bars and
		/// moves it back to the last column after each one.
		/// </summary>
		private Bar _toolsBar;

		public Bar GetOrCreateBar(string caption)
		{
            var bar = GetBar(caption);
            if (bar == null)
            {
                // A new bar is placed one column to the right of the last user bar in the same
                // row. Main menu, status bar and tools bar are ignored when choosing that bar.
                bar = new Bar { Caption = caption, Name = caption.GetUniqueName(), AllowQuickCustomization = DefaultBoolean.True, ShowDragWidget = false };
                var lastUserBar = Bars.LastOrDefault(b => !b.IsMainMenu && !b.IsStatusBar && !Equals(b, _toolsBar));
                if (lastUserBar?.DockInfo != null)
                {
                    bar.DockInfo = new BarDockInfo { Row = lastUserBar.DockInfo.Row, Column = lastUserBar.DockInfo.Column + 1 };
                }

                Bars.Add(bar);
                // ReSharper disable once PossibleNullReferenceException
                if (_toolsBar != null)
                {
                    // Keeps the tools bar after every user bar. With four bars after the add, its
                    // column becomes 3.
                    _toolsBar.DockInfo = new BarDockInfo(_toolsBar) { Column = Bars.Count - 1 };
                }
            }

            return bar;
		}

		public void UnsubscribeEvents()
		{
			UnsubscribeKeyboardNavigationEvents();
		}

		public Bar GetBar(string caption)
		{
            // Matches on caption text, so the first bar with an equal caption wins and a duplicate
            // caption never creates a second bar.
            return Bars.FirstOrDefault(b => b.Caption == caption);
		}

        /// <summary>
        /// if toolsBar does not exist, will be created
        /// </summary>
		public Bar ToolsMenu
		{
			get
            {
                if (_toolsBar == null)
                {
                    // The column is computed before the bar is added. With two existing bars it
                    // becomes 1.
                    _toolsBar = new Bar { Caption = "Głowny", Name = "brMain", UseWholeRow = DefaultBoolean.True, AllowQuickCustomization = DefaultBoolean.True, ShowDragWidget = false,
                        DockInfo = new BarDockInfo(_toolsBar) { Column = Bars.Count - 1 } };
                    Bars.Add(_toolsBar);
                }

                return _toolsBar;
            }
		}

		public void RemoveBar(string caption)
		{
            var bar = GetBar(caption);
            if (bar == null)
            {
                return;
            }

            // The links are cleared before removal. A caption with no bar is ignored.
            bar.ItemLinks.Clear();
            Bars.Remove(bar);
		}

		public FrameworkElementFactory AddCustomControl(Type controlType, string name, string barName = "Operacje")
		{
            var bar = GetOrCreateBar(barName);
            var barStaticItem = new BarStaticItem {ShowBorder = false};
            // The factory is returned so the caller can set properties and handlers on it. Those
            // settings apply to each control the template builds.
            var control = new FrameworkElementFactory(controlType, name);
            barStaticItem.ContentTemplate = new DataTemplate {VisualTree = control};
            bar.ItemLinks.Add(barStaticItem);
            return control;
		}


        public BarSplitButtonItem AddSplitButton(ActionEx mainAction,  Func<IEnumerable<RowElement>> rows, string barName,
            IEnumerable<ActionEx> subordinateActions = null, DataTemplate subordinateActionsTemplate = null, BarItemDisplayMode displayMode = BarItemDisplayMode.Default)
        {           
            var popup = new PopupMenu();
            // The popup content is rebuilt on every opening, so rows() is called again and
            // reflects the current data each time. A row with its own RowTemplate uses it; any
            // other row gets the default layout.
            popup.Opening += (sender, args) =>
            {
                popup.ItemLinks.Clear();
                var rowElements = rows().Select(row => row.RowTemplate ?? GetDefaultRowTemplate(row));
                foreach (var template in rowElements)
                {                  
                    popup.ItemLinks.Add(new BarEditItem { ContentTemplate = template});                    
                }

                // The separator and the subordinate actions appear only when a list was given. A
                // supplied subordinateActionsTemplate is used for every action in place of the
                // per-action default.
                if (subordinateActions != null)
                {
                    popup.ItemLinks.Add(new BarItemSeparator());
                    foreach (var template in subordinateActions.Select(action => subordinateActionsTemplate ?? GetDefaultActionTemplate(action)))                        
                    {
                        popup.ItemLinks.Add(new BarEditItem { ContentTemplate = template});                        
                    }
                }
            };

            // The main part of the split button runs mainAction directly. The popup only adds
            // further choices.
            var splitButton = CreateBarItem<BarSplitButtonItem>(mainAction.Caption, null, mainAction.Action, mainAction.Icon);
            splitButton.PopupControl = popup;
            splitButton.BarItemDisplayMode = displayMode;
            GetOrCreateBar(barName).ItemLinks.Add(splitButton);
            return splitButton;
        }

        static DataTemplate GetDefaultActionTemplate(ActionEx action)
        {
            // The action is captured for the click handler, which invokes it on every click of the
            // generated button.
            var action1 = action;
            RoutedEventHandler clickHandler = (a, b) => action1.Action();
            var btnRow = new FrameworkElementFactory(typeof(Button));
            btnRow.SetValue(ContentControl.ContentProperty, action.Caption);
            btnRow.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            btnRow.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            btnRow.SetValue(FrameworkElement.StyleProperty, ResourceHelper.FlatButtonStyle);
            btnRow.AddHandler(ButtonBase.ClickEvent, clickHandler);

            var root = new FrameworkElementFactory(typeof(StackPanel));
            root.AppendChild(btnRow);

            return new DataTemplate {VisualTree = root};
        }

        /// <summary>
        /// Lays out a fixed 160-wide label that trims with an ellipsis and shows its full name as a
        /// tooltip. The row's action buttons are docked to the right, and because successive
        /// right-docked children stack leftwards, the first action ends up rightmost.
        /// </summary>
        static DataTemplate GetDefaultRowTemplate(RowElement row)
        {                       
            var root = new FrameworkElementFactory(typeof(DockPanel));
            var label = new FrameworkElementFactory(typeof(TextBlock));
            label.SetValue(TextBlock.TextProperty, row.Name);
            label.SetValue(FrameworkElement.WidthProperty, 160.0);
            label.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            label.SetValue(FrameworkElement.ToolTipProperty, row.Name);
            label.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            root.AppendChild(label);
                       
            foreach (var action in row.Actions)
            {
                // The foreach variable is fresh for each iteration, so each button invokes its own
                // action.
                RoutedEventHandler clickHandler = (a, b) => action.Action();
                var btnRow = new FrameworkElementFactory(typeof(Button));
                btnRow.SetValue(FrameworkElement.WidthProperty, 75.0);
                btnRow.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
                btnRow.SetValue(FrameworkElement.StyleProperty, ResourceHelper.FlatButtonStyle);
                btnRow.SetValue(DockPanel.DockProperty, Dock.Right);

                // Each button shows a 16×16 icon beside the action's caption.
                var icon = GetIcon(action.Icon);
                var iconBuilder = new FrameworkElementFactory(typeof(Image));
                iconBuilder.SetValue(Image.SourceProperty, icon);
                iconBuilder.SetValue(FrameworkElement.WidthProperty, 16.0);
                iconBuilder.SetValue(FrameworkElement.HeightProperty, 16.0);

                var textBuilder = new FrameworkElementFactory(typeof(Label));
                textBuilder.SetValue(ContentControl.ContentProperty, action.Caption);

                var btnRowStack = new FrameworkElementFactory(typeof(StackPanel));
                btnRowStack.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
                btnRowStack.AppendChild(iconBuilder);
                btnRowStack.AppendChild(textBuilder);

                btnRow.AppendChild(btnRowStack);
                btnRow.AddHandler(ButtonBase.ClickEvent, clickHandler);
                root.AppendChild(btnRow);
            }
            return new DataTemplate {VisualTree = root};
        }

        /// <summary>
        /// Looks first for a file image named iconName plus ".png", then for a resource of that
        /// name. When both yield null, or the name is null or empty, it falls back to the
        /// "actionDefault" resource.
        /// </summary>
        static BitmapSource GetIcon(string iconName)
        {
            BitmapSource icon;
            if (!string.IsNullOrEmpty(iconName))
            {
                icon = WpfProvider.GetFileImage(iconName + ".png");
                if (icon == null)
                {
                    icon = WpfProvider.GetResImage(iconName);
                    if (icon == null)
                    {
                        return WpfProvider.GetResImage("actionDefault");
                    }
                }
            }
            else
            {
                return WpfProvider.GetResImage("actionDefault");
            }

            return icon;
        }

	    public void RemoveButton(BarButtonItem button)
		{
			// Removes only the item from Items.
			Items.Remove(button);
		}

		public void AddSeparator(string barName = null)
		{
            // The separator is appended to the end of the named bar, creating that bar if needed.
            var bar = GetOrCreateBar(barName);
            bar.ItemLinks.Add(new BarItemLinkSeparator());
		}

		internal BarSubItem GetMenu(string rootMenu)
		{
			// Searches all registered sub items, not one menu's links, so a root menu is found by
			// its text wherever it hangs.
			return Items.OfType<BarSubItem>().FirstOrDefault(it => (string)it.Content == rootMenu);
		}

		private BarSubItem GetOrCreateActionRootMenu(ILinksHolder holeder, string category, string rootMenu)
		{
            // Only the "Czynności" root gets the "frenchKeyMenu" icon and shows both content and
            // glyph. Every other root gets the "empty" icon with default display.
            var isActionRootMenu = rootMenu == "Czynności";
            var actionMenu = GetMenu(rootMenu);            
            if (actionMenu == null)
			{
                actionMenu = CreateBarItem<BarSubItem>(rootMenu, category, icon: isActionRootMenu ? "frenchKeyMenu" : "empty");
				Items.Add(actionMenu);
				// The link is added to the holder only when the menu is created, so repeated calls
				// reuse the first menu and do not duplicate it.
				holeder.Links.Add(new BarSubItemLink
				{
                    BarItemName = actionMenu.Name,
                    BarItemDisplayMode = isActionRootMenu ? BarItemDisplayMode.ContentAndGlyph : BarItemDisplayMode.Default
				});
			}

			return actionMenu;
		}

		public BarButtonItem AddButton(string caption, Action action, string icon, string hint, string category, string rootMenu, KeyGesture keyGesture = null)
		{
            // Buttons under any root menu other than "Czynności" are created as check items.
            var inSettings = rootMenu != "Czynności";
			var button = CreateButton(caption, category, action, icon, hint, keyGesture, inSettings);
			Items.Add(button);

			var rootLink = GetOrCreateActionRootMenu(ToolsMenu, category, rootMenu);

            // For "Widok\A\Siatka", the submenu is "Widok" and the button text is "Siatka". Middle
            // segments are not used.
            var subMenu = GetSubMenuName(caption);
            if (!string.IsNullOrEmpty(subMenu))
            {
                rootLink = GetOrCreateActionRootMenu(rootLink, category, subMenu);
            }

			// ReSharper disable once PossibleNullReferenceException
            var hasItem = rootLink.ItemLinks.OfType<BarButtonItemLink>().Any(lnk => Equals(lnk.Tag, button.Content));
            if (!hasItem)
			{
				rootLink.ItemLinks.Add(new BarButtonItemLink
				{
                    BarItemName = button.Name,
                    Tag = (string) button.Content
				});
			}

			return button;
		}

        public BarButtonItem AddButton(string caption, string category, Action action, string icon, string hint = null, KeyGesture gesture = null,
            BarItemDisplayMode displayMode = BarItemDisplayMode.ContentAndGlyph, string barName = "Operacje")
	    {
            return AddButton<BarButtonItem>(caption, category, action, icon, hint, gesture, displayMode, barName);
	    }

        public T AddButton<T>(string caption, string category, Action action, string icon, string hint = null, KeyGesture gesture = null,
            BarItemDisplayMode displayMode = BarItemDisplayMode.ContentAndGlyph, string barName = "Operacje") where T: BarButtonItem, new()
        {
            var button = CreateBarItem<T>(caption, category, action, icon, gesture, hint);
            Items.Add(button);
            var bar = GetOrCreateBar(barName);
            // The link carries the display mode, so one registered item could be shown differently
            // on other links.
            bar.ItemLinks.Add(new BarButtonItemLink
            {
                BarItemName = button.Name,
                BarItemDisplayMode = displayMode
            });
            return button;
        }

        public BarSubItem AddButton(string caption, string icon, IEnumerable<ActionEx> subItems, string category,
            BarItemDisplayMode displayMode, string barName = "Operacje")
        {
            // The sub item itself has no click action. Each entry becomes its own registered
            // button, and its gesture string is parsed through GetKeyGesture.
            var item = CreateBarItem<BarSubItem>(caption, category, null, icon);
            foreach (var sub in subItems)
            {
                item.ItemLinks.Add(AddButton(sub, category));
            }

            Items.Add(item);
            GetOrCreateBar(barName).ItemLinks.Add(new BarSubItemLink
            {
                BarItemName = item.Name,
                BarItemDisplayMode = displayMode
            });

            return item;
        }

        private BarButtonItem AddButton(ActionEx action, string category)
        {
            var button = CreateBarItem<BarButtonItem>(action.Caption, category, action.Action, action.Icon, GetKeyGesture(action.KeyGesture));
            Items.Add(button);
            return button;
        }

		public BarCheckItem AddCheckButton(string caption, string category, Action action, string icon, string hint = null,
			KeyGesture gesture = null, BarItemDisplayMode displayMode = BarItemDisplayMode.ContentAndGlyph, string barName = "Operacje")
		{
			// The item is a check item, and the action runs on each item click.
			var button = CreateBarItem<BarCheckItem>(caption, category, action, icon, gesture, hint);
			Items.Add(button);
            var bar = GetOrCreateBar(barName);
            bar.ItemLinks.Add(new BarCheckItemLink
			{
                BarItemName = button.Name,
                BarItemDisplayMode = displayMode
			});

            return button;
		}

		public static BarButtonItem CreateButton(string caption, string category, Action action, string icon = null,
            string hint = null, KeyGesture gesture = null, bool isCheckButton = false)
		{
            // Both kinds come from CreateBarItem. The flag only chooses BarCheckItem over
            // BarButtonItem.
            if (!isCheckButton)
            {
                return CreateBarItem<BarButtonItem>(caption, category, action, icon, gesture, hint);
            }

            return CreateBarItem<BarCheckItem>(caption, category, action, icon, gesture, hint);
		}

	    internal static TItem CreateBarItem<TItem>(string caption, string category, Action action = null, string icon = null, KeyGesture gesture = null,
	        string hint = null) where TItem: BarButtonItem, new()
	    {
            // Content is the last caption segment, while the name is derived from the whole
            // caption. A null category becomes an empty string.
            var barItem = new TItem
            {
                Content = GetCaption(caption),
                Name = caption.GetUniqueName(),
                CategoryName = category ?? "",
                Glyph = GetIcon(icon),
                KeyGesture = gesture,
                Hint = hint
            };

            if (gesture != null)
            {
                // The shortcut text is appended to the hint. For hint "Zapisz" and Ctrl+S this
                // gives "Zapisz Control+S"; a null hint gives " Control+S".
                barItem.Hint = barItem.Hint?.ToString() + " " + FormatGesture(gesture);
            }

            if (action != null)
            {
                // The action runs on every click, with the event arguments ignored.
                barItem.ItemClick += (se, a) => action();
            }

            return barItem;
	    }
        
	    private static string GetCaption(string fullCaption)
	    {
	        // Split always returns at least one element, so for "A\B" this gives "B", and a
	        // caption without a backslash is returned whole.
	        return fullCaption.Split(MenuSeparator).LastOrDefault();
	    }

	    internal static string GetSubMenuName(string fullCaption)
	    {
            // The caption is counted for separators first, so a caption without a backslash yields
            // null rather than the whole caption.
            var len = fullCaption.Count(h => h == MenuSeparator);
		    if (len < 1)
		    {
		        return null;
		    }

		    return fullCaption.Split(MenuSeparator).FirstOrDefault();
	    }

        internal static KeyGesture GetKeyGesture(string keyGesture)
        {
            if (!string.IsNullOrEmpty(keyGesture))
            {
                try
                {
                    // Parses text such as "Ctrl+S" into a KeyGesture.
                    var gesture = (KeyGesture)gestureConverter.ConvertFrom(keyGesture);
                    return gesture;
                }
                catch (ArgumentException)
                {
                    // continue
                }
                catch (NotSupportedException)
                {
                    // A gesture WPF does not support, such as a plain letter key, gives no shortcut.
                }
            }

            // A null or empty string, or text the converter rejects with either exception caught
            // above, gives no gesture. Other exceptions propagate.
            return null;
        }

	    private static string FormatGesture(KeyGesture gesture)
	    {
	        // The flags enum prints as "Control, Shift", which the Replace call turns into
	        // "Control+Shift+". With key S this gives "Control+Shift+S"; with no modifiers only
	        // the key name remains.
	        return (gesture.Modifiers != ModifierKeys.None ? gesture.Modifiers.ToString().Replace(", ", "+") + "+" : "")
	               + gesture.Key;
	    }
	}
}
