/*
 * Turns a set of selected objects into production work orders. The constructor stores the objects,
 * and Groups lazily splits them into LevelGroup instances. Clicking OK first asks every group to
 * create its manufactures; only if all of those succeed does it create work orders from them, in
 * the mode given by GenerateType and with the chosen state and description. Ids of the created
 * orders are collected in WorkOrderList, the combined Result is logged, and the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Ui.Wpf;
using Worm.Ui.Wpf.Forms;

namespace Lorvirix.Manufacture.Forms.WorkOrders
{
    /// <summary>
    /// Interaction logic for CreateWorkOrderWindow.xaml
    /// </summary>
    public partial class CreateWorkOrderWindow : UiBaseWindow
    {
        private ObservableCollection<LevelGroup> groups;

        private ICollection<object> objects = new List<object>();

        private List<int> _workOrderList;

        public CreateWorkOrderWindow(ICollection<object> obj)
        {
            Objects = obj;
            InitializeComponent();
        }

        public ICollection<object> Objects
        {
            get => objects;

            set
            {
                // Assigning the same collection again does nothing. Any other assignment drops the
                // cached groups, so Groups is rebuilt from the new objects the next time it is
                // read.
                if (Equals(value, objects)) return;
                objects = value;
                groups = null;
                OnPropertyChanged(nameof(Objects));
                OnPropertyChanged(nameof(Groups));
            }
        }

        /// <summary>
        /// Groups are built on first read from GetGroups and cached until Objects changes.
        /// </summary>
        public ObservableCollection<LevelGroup> Groups => groups ?? (groups = new ObservableCollection<LevelGroup>(GetGroups()));

        /// <summary>
        /// BtnOk_Click fills this with the ids of the created work orders, so it can be read after
        /// the dialog closes.
        /// </summary>
        public List<int> WorkOrderList => _workOrderList ?? (_workOrderList = new List<int>());

        /// <summary>
        /// Only these three states are offered, each paired with its description text.
        /// </summary>
        private static readonly Dictionary<WorkOrderState, string> statesNames = new Dictionary<WorkOrderState, string>()
        {
            {WorkOrderState.Released, WorkOrderState.Released.GetDescription() },
            {WorkOrderState.Buffer, WorkOrderState.Buffer.GetDescription()},
            {WorkOrderState.Accept, WorkOrderState.Accept.GetDescription() }
        };

        public Dictionary<WorkOrderState, string> States => statesNames;

        private WorkOrderState? workOrderState;
        public WorkOrderState WorkOrderState
        {
            // Until the user picks a state, Buffer ("Bufor") is used.
            get => workOrderState ?? WorkOrderState.Buffer;
            set
            {
                // The comparison is against the nullable field, so the first explicit assignment
                // is stored and raised even when it equals the Buffer fallback.
                if (value == workOrderState) return;
                workOrderState = value;
                OnPropertyChanged(nameof(WorkOrderState));
            }
        }

        private WorkOrderGenerateType? generateType;
        public WorkOrderGenerateType GenerateType
        {
            // Until a mode is set here, the module-wide setting decides how orders are generated.
            get => generateType ?? ManufactureModule.Settings.WorkOrderGenareteType;
            set
            {
                if (value == generateType) return;
                generateType = value;
                OnPropertyChanged(nameof(GenerateType));
            }
        }

        private string description;
        public string Description
        {
            get => description;
            set
            {
                if (value == description) return;
                description = value;
                OnPropertyChanged(nameof(Description));
            }
        }


        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            var res = new Result();
            WaitWindow.BeginLongOperation("Generowanie zleceń", false);
            // Every group's creation result is merged into res, so a single failure skips the
            // whole work-order phase.
            foreach (var group in Groups)
                res += group.CreateManufacures();

            if (res.Succeed)
            {
                foreach (var group in Groups)
                {
                    var manufactures = group.Manufactures;
                    if (!manufactures.Any()) continue;
                    // Manufactures already linked to a work order only produce warnings and are
                    // left out of generation.
                    var haveWorkOrderMnf = manufactures.Where(m => m.IsWorkOrder && m.WorkOrderId != DbObject.ZeroId).ToArray();
                    foreach (var m in haveWorkOrderMnf)
                        res.AddWarning("Plan produkcji posiada Zlecenie Produkcyjne " + m.WorkOrder.Shortcut);
                    var toWorkOrder = manufactures.Except(haveWorkOrderMnf).ToArray();
                    // A GenerateType other than these two cases creates no work orders for the
                    // group.
                    switch (GenerateType)
                    {
                        case WorkOrderGenerateType.OneWorkOrderManyLines:
                            // All remaining manufactures of the group become lines of one work
                            // order, and its id is read back from res.Data.
                            res.Append(WorkOrder.CreateWorkOrder(toWorkOrder, group.WorkOrderType, WorkOrderState, Description));
                            if (res.Succeed && res.Data != null)
                                WorkOrderList.Add(Convert.ToInt32(res.Data));
                            break;
                        case WorkOrderGenerateType.ManyWorkOrdersOneLine:
                            foreach (var manufacture in toWorkOrder)
                            {
                                // A non-empty Description applies to every order; otherwise each
                                // order takes its manufacture's own description.
                                var desc = !string.IsNullOrEmpty(Description) ? Description : manufacture.Description;
                                Factory.SetProgress(p => p.Info = "Generowanie zlecenia produkcyjnego " + manufacture.Item.Shortcut + " " + desc);
                                var r = WorkOrder.CreateWorkOrder(manufacture, group.WorkOrderType, WorkOrderState, desc);
                                if (r.Succeed && r.Data != null)
                                    WorkOrderList.Add(Convert.ToInt32(r.Data));
                                res.Append(r);
                            }
                            break;
                    }
                }
            }
            WaitWindow.EndLongOperation();
            Log.Add(res, false, true, false);
            // The dialog result is true whenever OK finishes, even if res failed; the outcome is
            // reported only through the log.
            DialogResult = true;
            Close();
        }

        private IEnumerable<LevelGroup> GetGroups()
        {
            // Manufactures are split by whether Level is 0. For example, levels 0, 1, 0, 2 give a
            // true group of two and a false group of two. Objects that are not Manufacture are
            // dropped whenever at least one Manufacture exists. With none, all objects form a
            // single true group.
            var mnfs = Objects.OfType<Business.Manufacture>().ToArray();
            if (mnfs.Any())
                foreach (var g in mnfs.GroupBy(m => m.Level == 0))
                    yield return new LevelGroup(g.Key, g.ToArray());
            else
                yield return new LevelGroup(true, Objects);
        }

        private void BtnCalcel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
