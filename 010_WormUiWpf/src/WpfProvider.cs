/*
 * Builds WPF views, searches visual and logical trees, parses size and thickness strings, converts
 * images, and handles unhandled dispatcher exceptions. View factories take the template name from
 * the item type and let the view class fill itself. Images come from two places: registered
 * resource managers, searched by GetResImage, and PNG files in GlobalSettings.IconsPath, read by
 * LoadImages and handed to a case-insensitive cache at static initialization. Both image paths
 * turn GDI Bitmaps into WPF BitmapSources through GetBitmapSource, which frees the native handle
 * it creates. GetImage picks between them for a container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DevExpress.Data;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.PivotGrid;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.UiControls;
using Worm.Cache;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MessageBox = System.Windows.MessageBox;
using MethodInvoker = System.Windows.Forms.MethodInvoker;

using Slider = DevExpress.Xpf.Gauges.Slider;
using UserControl = System.Windows.Controls.UserControl;
using Worm.Ui.Wpf.Views;
using Pen = System.Windows.Media.Pen;
using Point = System.Drawing.Point;

namespace Worm.Ui.Wpf {
    /// <summary>
    /// Holds a lazily created shared instance for the view factories; every other member is static.
    /// </summary>
    public class WpfProvider
    {

        /// <summary>
        /// Created on the first read of Instance and reused afterwards.
        /// </summary>
        private static WpfProvider _instance;

        /// <summary>
        /// Releases the HBITMAP that Bitmap.GetHbitmap creates; GetBitmapSource calls it after each
        /// conversion.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public static WpfProvider Instance =>
            _instance ?? (_instance = new WpfProvider());

        /// <summary>
        /// GetResImage searches these in enumeration order. The set starts with this project's
        /// resources, and the HashSet ignores a manager registered twice.
        /// </summary>
        private static readonly HashSet<ResourceManager> _resourceManagers =
            new HashSet<ResourceManager> { Properties.Resources.ResourceManager };

        /// <summary>
        /// Returns an empty dictionary when the icons directory is missing. Keys are bare file
        /// names with extension, so "...\icons\table.png" becomes "table.png". Files that fail to
        /// load are dropped rather than stored as null.
        /// </summary>
        private static IDictionary<string, Bitmap> LoadImages()
        {
            var iconsDirectory = GlobalSettings.IconsPath;
            if (!Directory.Exists(iconsDirectory)) {
                return new Dictionary<string, Bitmap>();
            }
            return Directory.EnumerateFiles(iconsDirectory, "*.png")
                .Select(filePath => new {Name = filePath, Image = TryGetImage(filePath)})
                .Where(fi => fi.Image != null)
                .ToDictionary(fi => new FileInfo(fi.Name).Name, fi => fi.Image);
        }

        /// <summary>
        /// Turns any load failure into null so LoadImages can filter the file out instead of
        /// aborting the whole scan.
        /// </summary>
        private static Bitmap TryGetImage(string iconPath)
        {
            try {
                var scaled = (Bitmap)Bitmap.FromFile(iconPath);
                return scaled;
            }
            catch (Exception) {
                return null;
            }
        }
        
        /// <summary>
        /// The key comparer ignores case, so GetFileImage("Table.PNG") finds "table.png".
        /// </summary>
        private static readonly ICache<string, Bitmap> images = new Cache<string, Bitmap>(StringComparer.OrdinalIgnoreCase).Preload(LoadImages);

        /// <summary>
        /// Adds another resource set for GetResImage to search after the ones already present.
        /// </summary>
        public static void AddResourceManager(ResourceManager manager)
        {
            _resourceManagers.Add(manager);
        }

      

        #region Views

        /// <summary>
        /// The template name is the simple name of the object's generic type. The container is set
        /// only when one is given, and FillForm receives it either way.
        /// </summary>
        public UiFormView CreateFormView(object obj, UiBarManager barManager, bool desingMode = false, UiContainer container = null)
        {
            var templateName = UiHelper.GetGenericObjectType(obj).Name;
            var view = new UiFormView {TemplateName = templateName, BarManager = barManager};
            if (container != null)
            {
                view.Container = container;
            }

            return view.FillForm(obj, desingMode, container);
        }

        /// <summary>
        /// An explicit type overrides the one inferred from the items when choosing the template
        /// name.
        /// </summary>
        public UiListView CreateListView(IEnumerable items, string containerName, Type type = null, UiContainer container = null) {
            var templateName = (type ?? UiHelper.GetGenericObjectType(items)).Name;
            return new UiListView { TemplateName = templateName }.FillList(items, container);
        }

        public UiPivotView CreatePivotView(IEnumerable items, string containerName = null, UiContainer container = null)
        {
            var type = UiHelper.GetGenericObjectType(items);
            var templateName = type.Name;
            return new UiPivotView { TemplateName = templateName }.FillPivot(items, container);
        }

        public UiReportView CreateReportAnalysisView(string templateName, UiContainer container)
        {
            var view = new UiReportView {TemplateName = templateName, Container = container};
            return view.FillAnalysisReport(templateName);
        }

        public UiCustomView CreateCustomView(string templateName, UiContainer containter)
        {
            var customView = new UiCustomView { TemplateName = templateName, Container = containter};
            return customView.FillCustomView();
        }

        /// <summary>
        /// Loads the view from the named control in the given assembly instead of from a template
        /// name.
        /// </summary>
        public UiCustomView CreateCustomView(string controlName, string assemblyName)
        {
            var ccustomView = new UiCustomView();
            return ccustomView.CreateCustomViewFromAssembly(controlName, assemblyName);
        }

        #endregion

        #region Extensions
        /// <summary>
        /// Starts at obj itself and walks visual parents, returning the first DataContext that is a
        /// T. The walk ends at the first parent that is not a FrameworkElement, and the result is
        /// then null.
        /// </summary>
        public static T FindAncestor<T>(object obj) where T : class {
           
            for (var currentObject = obj as FrameworkElement; currentObject != null; currentObject = VisualTreeHelper.GetParent(currentObject) as FrameworkElement) {
                if (currentObject.DataContext != null && currentObject.DataContext is T) {
                    return (T)currentObject.DataContext;
                }
            }
            return default(T);
        }

        /// <summary>
        /// When at least one filter is enabled, builds a single predicate from the filters and
        /// tests the object against it. A false or null match adds a warning that the current
        /// filter settings may keep the item from showing in the list. With no enabled filter the
        /// Result stays empty.
        /// </summary>
        internal static Result TryFilterHiddenWarning(IEnumerable<FilterBase> filters, IDbObject dbObject) {

            Result result = new Result();
            if (filters.Any(f => f.IsEnabled)) {
                System.Linq.Expressions.Expression prepdicate = UiHelper.CreatePredicate(filters);
                bool? isMatch =
                    UiHelper.GetSelector(dbObject.GetType(), prepdicate).IsMatch(dbObject);
                if (isMatch != true) {
                    result.AddWarning("Uwaga! Aktualne ustawienia filtrów w kartotece mogą spowodować brak wyświetlenia się pozycji na liście.");
                }
            }
            return result;
        }
        public static Result TryFilterHiddenWarning(IEnumerable<UiFilter> filters, IDbObject dbObject) {
            // Only enabled UiFilters are converted into FilterBase before the check.
            return WpfProvider.TryFilterHiddenWarning(filters.Where(f => f.IsEnabled).Select(PreFilterParser.CreateFilter), dbObject);
        }

        /// <summary>
        /// Depth-first search that tests each child's Name before descending into it. A child whose
        /// name matches but is not a T gives null, and the search ends there.
        /// </summary>
        public static T FindVisualChildByName<T>(DependencyObject parent, string name) where T : DependencyObject {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++) {

                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (((string)child.GetValue(FrameworkElement.NameProperty)) == name) {
                    return child as T;
                }
                T result = FindVisualChildByName<T>(child, name);

                if (result != null) {
                    return result;
                }
            }
            return null;
        }
        /// <summary>
        /// Pre-order: each matching child is yielded before its own descendants. A null root yields
        /// nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject {
            if (depObj != null) {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++) {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T) {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child)) {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Starts above the child, so the child itself never matches. When the visual tree ends,
        /// the search continues through the TemplatedParent.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject {
            DependencyObject parent = GetVisualParent(child);
            if (parent == null) {
                return null;
            }

            var parentT = parent as T;
            return parentT ?? FindVisualParent<T>(parent);
        }
        /// <summary>
        /// Same walk as the generic version, with the type given at run time and tested by
        /// IsInstanceOfType.
        /// </summary>
        public static DependencyObject FindVisualParent(DependencyObject child, Type parentType) {
            DependencyObject parent = GetVisualParent(child);
            if (parent == null) {
                return null;
            }
            DependencyObject parentT = parentType.IsInstanceOfType(parent) ? parent : null;
            return parentT ?? FindVisualParent(parent, parentType);
        }
        /// <summary>
        /// Elements inside a control template can lack a visual parent. Falling back to
        /// TemplatedParent lets upward searches leave the template.
        /// </summary>
        private static DependencyObject GetVisualParent(DependencyObject child)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            if (parent == null)
            {
                var fe = child as FrameworkElement;
                if (fe != null)
                {
                    return fe.TemplatedParent;
                }
            }
            return parent;
        }

       

        /// <summary>
        /// Walks the logical tree from the first parent upward and stops at an exact type match or
        /// a subclass. Returns null when the root is reached without a match.
        /// </summary>
        public static T GetLogicalParent<T>(DependencyObject cild) where T : DependencyObject {
            DependencyObject parent = cild;
            var type = typeof(T);
            do {
                parent = LogicalTreeHelper.GetParent(parent);
                if (parent == null) {
                    break;
                }
            } while (parent.GetType() != type && !parent.GetType().IsSubclassOf(type));
            return parent as T;
        }

        /// <summary>
        /// Depth-first search. A child that is not a T is searched recursively. A T child is
        /// accepted if no name is given or if its Name equals childName. A T child with a different
        /// name is skipped without searching inside it.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject {
            if (parent == null) {
                return null;
            }

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++) {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                T childType = child as T;
                if (childType == null) {
                    foundChild = FindChild<T>(child, childName);
                    if (foundChild == null) {
                        continue;
                    }
                    break;
                }
                if (!string.IsNullOrEmpty(childName)) {
                    var frameworkElement = child as FrameworkElement;
                    if (frameworkElement == null || frameworkElement.Name != childName) {
                        continue;
                    }
                    foundChild = (T)child;
                    break;
                }
                foundChild = (T)child;
                break;
            }
            return foundChild;
        }

        /// <summary>
        /// Post-order: descendants come before their parent. Non-FrameworkElement children are
        /// skipped together with their whole subtree.
        /// </summary>
        public static IEnumerable<FrameworkElement> GetChildren(DependencyObject parent) {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++) {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is FrameworkElement) {
                    if (VisualTreeHelper.GetChildrenCount(child) > 0) {
                        foreach (FrameworkElement item in GetChildren(child)) {
                            yield return item;
                        }
                    }
                    yield return (FrameworkElement)child;
                }
            }
        }

        /// <summary>
        /// Logical-tree version of GetChildren, also post-order; children that are not
        /// FrameworkElements are skipped.
        /// </summary>
        public static IEnumerable<FrameworkElement> GetLogicalChildren(DependencyObject parent) {
            foreach (FrameworkElement child in LogicalTreeHelper.GetChildren(parent).OfType<FrameworkElement>()) {
                foreach (FrameworkElement item in GetLogicalChildren(child)) {
                    yield return item;
                }
                yield return child;
            }
        }


        #endregion

        /// <summary>
        /// Gives a pixel value, or NaN for Auto and Star. For example, "120" gives 120, while "2*"
        /// and "auto" give NaN.
        /// </summary>
        public static double ParseSize(string size) {
            var len = ParseLength(size);
            switch (len.GridUnitType) {
                case GridUnitType.Auto:
                case GridUnitType.Star:
                    return double.NaN;
                default:
                    return len.Value;
            }
        }
        /// <summary>
        /// Empty, "auto" and "NaN" (any case) mean Auto. Text without '*' is read as pixels in the
        /// invariant culture, so "1.5" works in every locale.
        /// </summary>
        public static GridLength ParseLength(string size) {
            if (string.IsNullOrEmpty(size) || string.Equals(size, "auto", StringComparison.InvariantCultureIgnoreCase)
                    || string.Equals(size, "NaN", StringComparison.InvariantCultureIgnoreCase))
                return GridLength.Auto;
            if (!size.Contains("*")) {
                return new GridLength(Convert.ToDouble(size, CultureInfo.InvariantCulture));
            }
            // A lone "*" means one star. Otherwise the number before '*' is the weight, so "3*"
            // gives 3 stars.
            var val = size.Length <= 1 ? 1 :
                Convert.ToDouble(size.Split('*')[0], CultureInfo.InvariantCulture);
            return new GridLength(val, GridUnitType.Star);
        }
        /// <summary>
        /// Instance convenience that parses both sides with the static ParseSize.
        /// </summary>
        public System.Windows.Size ParseSize(string width, string height) {
            return new System.Windows.Size(ParseSize(width), ParseSize(height));
        }
        /// <summary>
        /// An empty string gives zero thickness. Unlike ParseLength, these numbers use the current
        /// culture, and an empty part counts as 0.
        /// </summary>
        public static Thickness ParseThickness(string thickness) {
            if (string.IsNullOrEmpty(thickness)) {
                return new Thickness(0);
            }

            var splits = thickness.Split(',');
            double uniformLength = string.IsNullOrEmpty(splits[0]) ? 0 : Convert.ToDouble(splits[0]);
            // One value applies to all four sides.
            if (splits.Length == 1) {
                return new Thickness(uniformLength, uniformLength, uniformLength, uniformLength);
            }

            double length2 = string.IsNullOrEmpty(splits[1]) ? 0 : Convert.ToDouble(splits[1]);
            // Two values mean horizontal then vertical: "5,10" gives left 5, top 10, right 5,
            // bottom 10.
            if (splits.Length == 2) {
                return new Thickness(uniformLength, length2, uniformLength, length2);
            }

            // Four values are read as left, top, right, bottom.
            var length3 = string.IsNullOrEmpty(splits[2]) ? 0 : Convert.ToDouble(splits[2]);
            var length4 = string.IsNullOrEmpty(splits[3]) ? 0 : Convert.ToDouble(splits[3]);
            return new Thickness(uniformLength, length2, length3, length4);
        }

        /// <summary>
        /// Encodes the source as BMP into memory and copies the decoded Bitmap, so the result does
        /// not depend on the stream disposed here.
        /// </summary>
        public static Bitmap BitmapFromSource(BitmapSource bitmapsource) {
            Bitmap bitmap;
            using (var outStream = new MemoryStream()) {
                var enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);
                using (var streamBitmap = new Bitmap(outStream)) {
                    bitmap = new Bitmap(streamBitmap);
                }
            }
            return bitmap;
        }
        /// <summary>
        /// Returns the first non-null image any registered manager gives for the name, or null when
        /// the name is empty or no manager has it.
        /// </summary>
        public static BitmapSource GetResImage(string resName) {
            if (!string.IsNullOrEmpty(resName)) {
                foreach (var resourceManager in _resourceManagers) {
                    var source = GetBitmapSource((Bitmap)resourceManager.GetObject(resName, CultureInfo.InvariantCulture));
                    if (source != null) {
                        return source;
                    }
                }

            }
            return null;
        }

        /// <summary>
        /// Reads only from the cache filled by LoadImages. Names are file names with extension, and
        /// any failure becomes null.
        /// </summary>
        public static BitmapSource GetFileImage(string fileName) {
            if (string.IsNullOrEmpty(fileName)) {
                return null;
            }
            try {
                return images.Items.ContainsKey(fileName) ?
                    GetBitmapSource(images.Get(fileName)) : null;
            }
            catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Goes through the thread pool and then back to the element's dispatcher at Background
        /// priority. Focus is therefore applied after higher-priority pending work, such as layout.
        /// The element must be a UIElement.
        /// </summary>
        public static void Focus(IInputElement element) {
            ThreadPool.QueueUserWorkItem(arg => {
                var elem = (UIElement)arg;
                elem.Dispatcher.Invoke(DispatcherPriority.Background, (MethodInvoker)delegate {
                    elem.Focus();
                    Keyboard.Focus(elem);
                });
            }, element);
        }


        /// <summary>
        /// Returns null for a null bitmap. Int32Rect.Empty converts the whole image.
        /// </summary>
        public static BitmapSource GetBitmapSource(Bitmap bitmap) {
            if (bitmap == null) {
                return null;
            }

            // Locking the Bitmap stops two threads from converting the same GDI+ object at once.
            lock (bitmap) {
                var handleBitmap = bitmap.GetHbitmap();
                try {
                    return Imaging.CreateBitmapSourceFromHBitmap(handleBitmap, IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
                }
                finally {
                    // GetHbitmap creates a GDI object owned by the caller. Deleting it in finally
                    // frees it even when the conversion throws.
                    DeleteObject(handleBitmap);
                }
            }
        }
        /// <summary>
        /// Invalid or unreadable image bytes give null instead of an exception. The conversion runs
        /// before the stream is disposed.
        /// </summary>
        public static ImageSource ByteArrayToImage(byte[] byteArrayIn) {
            try {
                using (var ms = new MemoryStream(byteArrayIn)) {

                    var img = Image.FromStream(ms);

                    return WpfProvider.GetBitmapSource((Bitmap)img);
                }
            }
            catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// True only when the user confirms with OK and the supplied TextEdit holds non-empty text.
        /// </summary>
        public static bool ShowNewItemWindow(TextEdit te, string title) {
            return UiMessageBox.Show("Wpisz nazwę", title, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk,
                                     new[] { te }) == MessageBoxResult.OK &&
                   !string.IsNullOrEmpty(te.Text);

        }

        /// <summary>
        /// Marks every exception handled so the application keeps running. A WormException is
        /// logged through Log only when a provider exists and its connection check succeeds; a bool
        /// in Result.Data is passed along as the flag. Everything else goes to Factory.OnTrace as
        /// an error.
        /// </summary>
        public static void DispatcherOnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
            e.Handled = true;
            var wex = e.Exception as WormException;
            if (wex != null && Factory.Provider != null && Factory.Provider.CheckConnection().Succeed) {
                Log.Add(wex.Result, wex.Result.Data is bool ? (bool)wex.Result.Data : false);
            }
            else {
                Factory.OnTrace(new Result().AddError(e.Exception));
            }
        }

        /// <summary>
        /// For report containers the icon follows the first report kind found, checked in this
        /// order: grid, pivot, print, gauge. Otherwise, or when none matches, the icon is the file
        /// name plus ".png", so "orders" looks up "orders.png".
        /// </summary>
        public static BitmapSource GetImage(UiContainer container, string name) {
            if (container.IsReport) {
                if (container.Items.Any(it => it is UiGridReport)) {
                    return WpfProvider.GetResImage("table");
                }
                if (container.Items.Any(it => it is UiPivotReport)) {
                    return WpfProvider.GetResImage("richTable");
                }
                if (container.Items.Any(it => it is UiPrintReport)) {
                    return WpfProvider.GetResImage("printReport");
                }
                if (container.Items.Any(it => it is UiGaugeReport)) {
                    return WpfProvider.GetResImage("gauge");
                }
            }
            return WpfProvider.GetFileImage(name + ".png"); 
        }
    }
}
