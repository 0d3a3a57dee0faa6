/*
 * Attaches to a DevExpress tab control and replaces the content of the background presenter in its
 * template with a Border. The Border is built from this behavior's BorderBrush and
 * BorderThickness. It is built on attach and built again on Loaded, because the template's visual
 * parents may not be reachable before the control loads. The background update hook runs on Loaded
 * and on every selection change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Core;
using System.Windows.Interactivity;

namespace Worm.Ui.Wpf.Views
{
    public class TabItemAppearanceBehavior : Behavior<DXTabControl>
    {
        private Border _tabControlBackgroundElement;
        /// <summary>
        /// Both properties are registered without metadata, so BorderBrush defaults to null and
        /// BorderThickness to zero; their values are copied into a new Border only when one is
        /// built, so later changes do not reach an existing Border.
        /// </summary>
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(TabItemAppearanceBehavior), null);
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(TabItemAppearanceBehavior), null);
        public Thickness BorderThickness
        {
            get { return (Thickness)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public Brush BorderBrush
        {
            get { return (Brush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        public DXTabControl TabControl
        {
            get { return AssociatedObject; }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            TabControl.Loaded += OnTabControlLoaded;
            TabControl.SelectionChanged += OnTabControlSelectionChanged;
            PrepareTabControlBackgroundElement();
        }

        /// <summary>
        /// Removes both handlers that were added in OnAttached, so that the tab control no longer
        /// calls into this behavior after it detaches.
        /// </summary>
        protected override void OnDetaching()
        {
            TabControl.SelectionChanged -= OnTabControlSelectionChanged;
            TabControl.Loaded -= OnTabControlLoaded;
            base.OnDetaching();
        }

        private void PrepareTabControlBackgroundElement()
        {
            // A new Border is built on each call, even when the template lookup below fails, so
            // the field is never null after attach.
            _tabControlBackgroundElement = new Border { BorderBrush = BorderBrush, BorderThickness = BorderThickness };
            if (TabControl.Template == null) return;
            // Walks the template: the presenter named contentPresenter, its parent Grid, that
            // Grid's parent Grid, and that Grid's first child, which must be a DXContentPresenter;
            // any missing step returns without changing the template.
            var tabControlPresenter = TabControl.Template.FindName("contentPresenter", TabControl) as DXContentPresenter;
            if (tabControlPresenter == null) return;
            var tabControlPresenterGridParent = VisualTreeHelper.GetParent(tabControlPresenter) as Grid;
            if (tabControlPresenterGridParent == null) return;
            var tabControlPresenterGridGridParent = VisualTreeHelper.GetParent(tabControlPresenterGridParent) as Grid;
            if (tabControlPresenterGridGridParent == null) return;
            var backgroundElement = tabControlPresenterGridGridParent.Children[0] as DXContentPresenter;
            if (backgroundElement == null) return;
            // Clearing the template first makes the presenter show the Border itself rather than
            // render it through a data template.
            backgroundElement.ContentTemplate = null;
            backgroundElement.Content = _tabControlBackgroundElement;
        }

        private void OnTabControlSelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            UpdateOwnerBackground();
        }

        private void OnTabControlLoaded(object sender, RoutedEventArgs e)
        {
            PrepareTabControlBackgroundElement();
            UpdateOwnerBackground();
        }

        private void UpdateOwnerBackground()
        {
        }
    }
}
