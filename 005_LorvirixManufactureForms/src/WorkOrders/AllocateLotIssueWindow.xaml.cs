/*
 * Lets the user split a component's issue quantity across lots and store locations, and writes the
 * chosen quantities back as a fresh set of LotIssue records. A constructor fixes the item and
 * store, either directly or from a BOM line or issue line. InitGrid then loads that item's lots
 * with stock in that store, optionally merges them by shortcut, and expands them into grid rows
 * per location through LotIssueModel.GetModels. Quantities live in _allocateQties, keyed by the
 * row's position in the grid source, seeded from existing allocations and changed by the grid's
 * unbound-column events. On confirmation BtnAllocte_OnClick rebuilds LotIssues from the non-zero
 * rows and copies them and their total onto the line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Grid;
using Hydra.Core;
using Hydra.Forte;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Location;
using Worm;
using Worm.Ui.Wpf;

namespace Lorvirix.Manufacture.Forms.WorkOrders
{
    /// <summary>
    /// Interaction logic for AllocateLotIssueWindow.xaml
    /// </summary>
    public partial class AllocateLotIssueWindow
    {
        /// <summary>
        /// Each of these two is set only by its own constructor, and whichever is set decides where
        /// the result is written back on confirmation.
        /// </summary>
        private readonly BOMLine _bomLine;
        private readonly IssueLine _issueLine;
        private Item _item;
        private IStore _store;
        /// <summary>
        /// Set only by the third constructor; when present it caps what ticking a row allocates and
        /// is appended to the title.
        /// </summary>
        private readonly decimal? _requiredQty;
        public AllocateLotIssueWindow(BOMLine bomLine)
            :base("AllocateLotIssueWindow")
        {
            // The line's allocations are cloned, so edits in the grid leave the line untouched
            // until confirmation, when the line is given this new set.
            LotIssues = new DbSet<LotIssue>(bomLine.LotIssues.Select(li => li.Clone()));
            _bomLine = bomLine;
            InitializeComponent();
            InitGrid();
        }

        public AllocateLotIssueWindow(IssueLine issueLine)
            : base("AllocateLotIssueWindow")
        {
            LotIssues = new DbSet<LotIssue>(issueLine.LotIssues.Select(li => li.Clone()));
            _issueLine = issueLine;
            InitializeComponent();
            InitGrid();
        }

        /// <summary>
        /// Here the caller's set is kept as LotIssues itself, so confirming clears and refills that
        /// same set; no line is written to, so the caller reads the result from it.
        /// </summary>
        public AllocateLotIssueWindow(Item item, IStore store, DbSet<LotIssue> lotIssues, decimal? requiredQty = null)
            : base("AllocateLotIssueWindow")
        {
            _item = item;
            _store = store;
            _requiredQty = requiredQty;
            LotIssues = lotIssues;
            InitializeComponent();
            InitGrid();
        }

        public DbSet<LotIssue> LotIssues { get; }

        /// <summary>
        /// Allocated quantity per grid row, keyed by the row's index in the data source array built
        /// in InitGrid; SelectAllocated gives every row an entry.
        /// </summary>
        private readonly Dictionary<int, decimal> _allocateQties = new Dictionary<int, decimal>();

        private void InitGrid()
        {
            IEnumerable<Lot> lots = new List<Lot>();
            clLot.Visible = false;

            // Item and store passed to the constructor take precedence; only when both are missing
            // are they taken from the BOM line or the issue line.
            if (_item == null && _store == null)
            {
                _item = null;
                _store = null;

                if (_bomLine != null)
                {
                    _item = _bomLine.Item;
                    _store = _bomLine.Store;
                }
                else if (_issueLine != null)
                {
                    _item = _issueLine.Component;
                    _store = _issueLine.Store;
                }
            }

            if (_item != null)
            {
                Title += _item.Shortcut;
                if (_requiredQty.HasValue)
                    Title += " ilość wymagana: " + _requiredQty.Value;

                // Only lots of this article in this store with a positive Available are offered.
                var lotsSelector = DbObject<Lot>.Where(li => li.ArticleId == _item.ArticleId && li.StoreId == _store.Id && li.Available > 0);
                if (ManufactureModule.Settings.WorkOrderIssueChooseNotAcceptedLotBehavior ==
                    ChoiceOption.Block)
                    lotsSelector.Where(li => li.Accepted == 1);
                lots = lotsSelector.Load();
            }

            // Lots sharing a shortcut become one row: two lots A with Available 3 and 5 give a
            // single A with Available 8, the smaller Id, the earliest date, and Accepted 1 only
            // when every lot in the group is accepted.
            if (ManufactureModule.Settings.WorkOrderIssueGroupLotByShortcut)
            {
                lots = lots.GroupBy(l => l.Shortcut)
                    .Select(gl => new Lot
                    {
                        Id = gl.Min(l => l.Id),
                        Shortcut = gl.Key,
                        Available = gl.Sum(l => l.Available),
                        Quantity = gl.Sum(l => l.Quantity),
                        Accepted = gl.All(l => l.Accepted == 1) ? (short)1 : (short)0,
                        Date = gl.Min(l => l.Date),
                        StoreId = gl.First().StoreId,
                        ArticleId = gl.First().ArticleId
                    });
            }

            // ToArray fixes the row order, so the indices used as keys in _allocateQties and by
            // GetRowByListIndex refer to the same models.
            var dataSource = LotIssueModel.GetModels(lots, _store.Id).ToArray();
            grLots.ItemsSource = dataSource;
            grLots.CustomUnboundColumnData += GrLotsCustomUnboundColumnData;
            SelectAllocated(dataSource);
            AddSummaries();
        }

        private void SelectAllocated(LotIssueModel[] lotIssues)
        {
            for (var i = 0; i < lotIssues.Length; i++)
            {
                var lotIssue = lotIssues[i];
                // A row matches an existing allocation by lot code and location shortcut. A row with
                // no location matches only an allocation with no location.
                LotIssue allocateLotIssue = LotIssues.FirstOrDefault(li => li.LotGroupShortcut == lotIssue.Shortcut && li.LocationShortcut == lotIssue.LocationShortcut);
                // Rows without a matching allocation start at 0.
                _allocateQties[i] = allocateLotIssue != null ? allocateLotIssue.Quantity : 0;
            }
        }

        private void AddSummaries()
        {
            grLots.TotalSummary.Add(new GridSummaryItem
            {
                FieldName = clAllocQty.FieldName,
                SummaryType = DevExpress.Data.SummaryItemType.Sum,
                DisplayFormat = "n4"
            });
            grLots.TotalSummary.Add(new GridSummaryItem
            {
                FieldName = clAvail.FieldName,
                SummaryType = DevExpress.Data.SummaryItemType.Sum,
                DisplayFormat = "n4"
            });
        }

        /// <summary>
        /// Serves and stores the unbound allocation columns; the row's model is found by its
        /// position in the items source, the same index that keys _allocateQties.
        /// </summary>
        private void GrLotsCustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            var lotModel = (grLots.ItemsSource as IEnumerable<LotIssueModel>)?.Skip(e.ListSourceRowIndex).FirstOrDefault();
            if (lotModel == null) return;
            
            if (e.IsGetData)
            {
                // A row never written reads as 0.
                e.Value = _allocateQties.ContainsKey(e.ListSourceRowIndex) ? _allocateQties[e.ListSourceRowIndex] : 0;
            }

            if (e.IsSetData)
            {
                // Ticking the IsAllocate box fills the row with the suggested quantity; clearing
                // it sets 0.
                if (e.Column.FieldName == "IsAllocate")
                {
                    _allocateQties[e.ListSourceRowIndex] = (bool)e.Value
                        ? GetToAllocateQty(lotModel)
                        : 0;
                    return;
                }
                else
                {
                    // A typed quantity above the row's available amount is refused, and the stored
                    // value stays as it was.
                    if ((decimal)e.Value > (decimal)lotModel.Available)
                    {
                        UiMessageBox.Show("Wprowadzona ilość nie może przkraczać ilości dostępnej", "Błędna ilość", MessageBoxButton.OK,
                            MessageBoxImage.Hand);
                        return;
                    }
                    _allocateQties[e.ListSourceRowIndex] = (decimal)e.Value;
                }
                // Refreshing makes the grid re-read the unbound values and recompute the total
                // summaries.
                grLots.RefreshData();
            }
        }
        

        /// <summary>
        /// Suggests how much to allocate when a row is ticked. With a required quantity it is what
        /// is still missing, capped by the row's availability and floored at 0: required 10, 6
        /// already allocated across all rows, 5 available gives 4; with 12 allocated it gives 0.
        /// The sum includes the ticked row's own stored value. Without a required quantity the
        /// row's whole availability is taken.
        /// </summary>
        private decimal GetToAllocateQty(LotIssueModel lotModel)
        {
            var available = (decimal)lotModel.Available;

            if (_requiredQty.HasValue)
            {
                var allocated = _allocateQties.Sum(al => al.Value);
                var toAllocate = _requiredQty.Value - allocated;

                if (toAllocate <= 0) return 0;
                if (toAllocate > available) return available;
                return toAllocate;
            }

            return available;
        }


        private void BtnAllocte_OnClick(object sender, RoutedEventArgs e)
        {
            // In Warn mode, allocating to rows whose lot is not accepted needs a Yes; answering No
            // returns and leaves the window open with its entries.
            if (ManufactureModule.Settings.WorkOrderIssueChooseNotAcceptedLotBehavior ==
                ChoiceOption.Warn)
            {
                var notAllowed = _allocateQties.Where(al => al.Value != 0)
                    .Select(ap => (LotIssueModel)grLots.GetRowByListIndex(ap.Key)).Where(l => l.Accepted != 1)
                    .ToArray();
                if (notAllowed.Any() && UiMessageBox.Show("Zostały wskazane dostawy niezatwierdzone wartościowo: " +
                                string.Join(", ", notAllowed.Select(nal => nal.Shortcut)) + ". Czy zapisać?", "Potwierdź",
                        MessageBoxButton.YesNo, MessageBoxImage.Warning, null, true) == MessageBoxResult.No)
                    return;
            }
            // The allocations are rebuilt from scratch from the non-zero rows, once the user has
            // confirmed them, so answering No keeps the ones held before.
            LotIssues.Clear();
            foreach (var ad in _allocateQties.Where(al => al.Value != 0))
            {
                var lotModel = grLots.GetRowByListIndex(ad.Key) as LotIssueModel;
                if (lotModel != null)
                {
                    // Each non-zero row becomes one LotIssue carrying the row's location and lot,
                    // so a lot spread over two locations yields two records.
                    LotIssue lotIssue = new LotIssue
                    {
                        Article = (Article)lotModel.Article,
                        Quantity = ad.Value,
                        LocationShortcut = lotModel.LocationShortcut,
                        LotGroup = (Lot)lotModel.Lot,
                        StoreId = lotModel.StoreId
                    };
                    LotIssues.Add(lotIssue);
                }
            }

            // ToIssueQty becomes the total allocated: allocations of 4 and 3 give 7.
            if (_bomLine != null)
            {
                _bomLine.LotIssues = LotIssues;
                _bomLine.ToIssueQty = LotIssues.Sum(li => li.Quantity);
            }
            else if (_issueLine != null)
            {
                _issueLine.LotIssues = LotIssues;
                _issueLine.ToIssueQty = LotIssues.Sum(li => li.Quantity);
            }
            
            DialogResult = true;
            Close();
        }

        private void BtnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void GridViewBase_OnShownEditor(object sender, EditorEventArgs e)
        {

            // Clicking into an opened editor selects its whole content, so a typed quantity
            // replaces the old one.
            e.Editor.PreviewMouseLeftButtonUp += (se, a) =>
            {
                (se as DevExpress.Xpf.Editors.IBaseEdit)?.SelectAll();
            };
        }
    }

    /// <summary>
    /// One grid row: a lot together with one store location, or with no location for the part of
    /// the lot not covered by located stock. Available is the row's own amount, not the lot's; the
    /// other values come from the lot.
    /// </summary>
    class LotIssueModel
    {
        public ILot Lot { get; private set; }

        public string LocationShortcut { get; private set; }

        public double Available { get; private set; }

        /// <summary>
        /// Casts to the concrete Lot, so the models must be built from Lot instances, as InitGrid
        /// does.
        /// </summary>
        public int Accepted => ((Lot)Lot).Accepted;

        public string Shortcut => Lot.Shortcut;

        public int Id => Lot.Id;

        public double Quantity => Lot.Quantity;

        public DateTime Date => Lot.Date;

        public int ArticleId => Article.Id;

        public int StoreId => Lot.StoreId;

        public IArticle Article => Lot.Article;

        /// <summary>
        /// Lazily yields rows per lot. The lot's Available is reduced by the quantities of matching
        /// document lots whose document line has a ForeignId of 0. Each stock record of the lot in
        /// the given store yields a row with its location and quantity; if located stock falls
        /// short of the reduced availability, a row without location holds the rest. Example:
        /// Available 10, document lots 2, stock 3 and 4 gives rows of 3, 4 and 1.
        /// </summary>
        internal static IEnumerable<LotIssueModel> GetModels(IEnumerable<ILot> lots, int storeId)
        {
            foreach (ILot lot in lots)
            {
                var lineLots = DbObject<HMDocumentLot>
                    .Where(ll => ll.Lot == lot.Shortcut && ll.DocumentLine.ArticleId == lot.ArticleId).Load()
                    .Where(ll =>
                        DbObject<HmDocumentLine>.Where(dl => dl.Id == ll.DocumentLineId).GetScalar<int>("ForeignId") == 0)
                    .ToArray();
                var available = lot.Available - lineLots.Sum(ll => ll.Quantity);

                var stocks = DbObject<Stock>.Where(st => st.ArticleId == lot.ArticleId && st.Ware == lot.Shortcut && st.Location.StoreId == storeId).Load().ToArray();
                foreach (var stock in stocks)
                {
                    yield return new LotIssueModel
                    {
                        Lot = lot,
                        LocationShortcut = stock.Location.Shortcut,
                        Available = stock.Quantity
                    };
                }

                var actualAvailability = stocks.Sum(s => s.Quantity);
                if (actualAvailability < available)
                {
                    yield return new LotIssueModel
                    {
                        Lot = lot,
                        Available = available - actualAvailability
                    };
                }
            }
        }
    }
}
