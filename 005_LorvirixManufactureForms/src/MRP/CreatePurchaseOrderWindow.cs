/*
 * A dialog that turns selected MRP objects into purchase orders. On construction, it fills the
 * document-type combo with type-5 definitions and preselects the configured default purchase-order
 * definition. Changing the type refills the series combo. Generate first merges
 * PurchaseScheduleLine entries into one Purchase per item and adds them to the caller's
 * collection. It then creates orders from the Purchase or Component objects, using the chosen type
 * and series text, logs the result and closes with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Hydra.Forte;
using Worm;
using Worm.Ui.Wpf;
using Lorvirix.Manufacture.Business;

namespace Lorvirix.Manufacture.Forms.MRP
{
    public partial class CreatePurchaseOrderWindow : UiBaseWindow
    {
        #region Private fields

        /// <summary>
        /// The caller owns this collection. It is read for schedule lines, purchases and
        /// components, and the generated Purchase objects are added to it in place.
        /// </summary>
        private readonly ICollection<object> _objects;

        #endregion

        #region Ctor

        public CreatePurchaseOrderWindow(ICollection<object> objects)
        {
            _objects = objects;
            // The combos that InternalConstruct fills exist only after InitializeComponent, so
            // this order is needed.
            InitializeComponent();
            InternalConstruct();
        }

        #endregion

        #region Private members

        private void InternalConstruct()
        {
            var documentDefs = DbObject<DocumentDef>.Where(def => def.Type == 5).Load();
            var index = 0;
            var selectedIndex = 0;
            foreach (var documentDef in documentDefs)
            {
                CmbDocumentType.Items.Add(documentDef.Shortcut);
                // The default is matched by Shortcut. If the default is null or nothing matches,
                // index 0 stays selected; if several entries match, the last one wins.
                var defaultDocumentDef = ManufactureModule.Settings.DefaultPurchaseOrderDocumentDef;
                if (defaultDocumentDef != null && documentDef.Shortcut == defaultDocumentDef.Shortcut)
                {
                    selectedIndex = index;
                }
                index++;
            }
            CmbDocumentType.SelectedIndex = selectedIndex;

            CmbPurchaseOrder.Items.AddRange(new object[] { "Grupuj Zamówienia Własne według dostawców" });
            CmbPurchaseOrder.SelectedIndex = 0;
        }

        private void CreatePurchases(PurchaseScheduleLine[] masterScheduleLines)
        {
            // A null or empty array adds no purchases.
            if (masterScheduleLines == null || masterScheduleLines.Length == 0)
            {
                return;
            }

            var purchasesByItem = new Dictionary<int, Purchase>();
            foreach (var line in masterScheduleLines.Where(l => l.ToDoQty > decimal.Zero))
            {
                // The first line seen for an item sets the unit, supplier, description, required
                // date and lead days; later lines for that item only add quantity. For example,
                // lines of 4 and 6 for one item give a single Purchase with RequiredQty 10 that
                // carries the first line's date and supplier.
                if (!purchasesByItem.ContainsKey(line.ItemId))
                {
                    var purchase = new Purchase
                    {
                        ItemId = line.ItemId,
                        Um = line.Um,
                        SupplierId = line.SupplierId,
                        Description = line.Item.Name,
                        RequiredDate = line.DateInterval,
                        LeadDays = line.Item.LeadDays
                    };
                    purchasesByItem.Add(line.ItemId, purchase);
                }

                var itemPurchase = purchasesByItem[line.ItemId];
                itemPurchase.RequiredQty = itemPurchase.RequiredQty + line.ToDoQty;
            }

            foreach (var pair in purchasesByItem)
            {
                _objects.Add(pair.Value);
            }
        }

        #endregion

        #region Event handlers

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void CmbDocumentType_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            CmbDocumentSeries.Items.Clear();
            // The definition is looked up from the combo text; a null definition leaves the series
            // list empty.
            var documentDef = DocumentDef.GetOrCreate(CmbDocumentType.Text);
            if (documentDef != null)
            {
                foreach (var series in documentDef.Series)
                {
                    CmbDocumentSeries.Items.Add(series.Shortcut);
                }
            }
            CmbDocumentSeries.SelectedIndex = 0;
        }

        private void BtnGenerate_Click(object sender, RoutedEventArgs e)
        {
            var result = new Result();
            var scheduleLines = _objects.OfType<PurchaseScheduleLine>().ToArray();
            CreatePurchases(scheduleLines);

            Func<Result> createOrders = null;

            // This query over _objects is evaluated only when the lambda runs, so it includes the
            // purchases just added by CreatePurchases.
            var purchases = _objects.OfType<Purchase>();
            if (purchases.Any())
            {
                createOrders = () => Purchase.CreatePurchaseOrderBySupplier(purchases, CmbDocumentType.Text, CmbDocumentSeries.Text);
            }

            var components = _objects.OfType<Component>();
            // When components are present, this replaces the purchase action, so only one kind of
            // order creation runs. Components win, and those with OrderQty of zero or less are
            // left out.
            if (components.Any())
            {
                createOrders = () => Component.CreatePurchaseOrderBySupplier(components.Where(comp => comp.OrderQty > decimal.Zero), CmbDocumentType.Text, CmbDocumentSeries.Text);
            }

            if (createOrders != null)
            {
                result.Append(createOrders());
            }

            Worm.Log.Add(result, false, true, false);
            // DialogResult is set to true whatever the appended result contains.
            DialogResult = true;
            Close();
        }

        #endregion
    }
}
