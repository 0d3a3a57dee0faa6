/*
 * Dialog that inserts a routing (process) line into a bill of materials of any of four kinds,
 * positioned relative to existing routing lines. Each AddLine override passes AddRoutingLines a
 * factory for a RoutingLine tied to its BOM kind and carrying the chosen Process. AddRoutingLines
 * picks reference lines by RefProcess and Scope and sets the new line's LineNr from each one
 * according to Place. AddRoutingLine then saves the line, calls SetLinesNumbers and reloads the
 * BOM. Validate requires only Process; RefProcess may stay empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls;

namespace Lorvirix.Manufacture.Forms.BOM
{
    /// <summary>
    /// Interaction logic for AddRoutingLineWindow.xaml
    /// </summary>
    public partial class AddRoutingLineWindow
    {
        /// <summary>
        /// Where the new line goes relative to a reference line; see AddRefLines for the numbers.
        /// </summary>
        public enum AddPlace
        {
            Before,
            After
        }

        /// <summary>
        /// Which matching reference lines get a new line: the lowest-numbered, the
        /// highest-numbered, or each of them.
        /// </summary>
        public enum AddScope
        {
            First,
            Last,
            All
        }

        private Process process;
        public Process Process
        {
            get => process;
            set
            {
                if (Equals(value, process)) return;
                process = value;
                OnPropertyChanged("Process");
            }
        }

        private Process refProcess;
        public Process RefProcess
        {
            get => refProcess;
            set
            {
                if (Equals(value, refProcess)) return;
                refProcess = value;
                OnPropertyChanged("RefProcess");
            }
        }

        private AddPlace place;
        public AddPlace Place
        {
            get => place;
            set
            {
                if (Equals(value, place)) return;
                place = value;
                OnPropertyChanged("Place");
            }
        }

        private AddScope scope;

        public AddScope Scope
        {
            get => scope;
            set
            {
                if (Equals(value, scope)) return;
                scope = value;
                OnPropertyChanged("Scope");
            }
        }

        public AddRoutingLineWindow(IEnumerable<object> objects) : base("AddRoutingLineWindow")
        {
            if (objects != null)
                _businessObjects = objects;
            InitializeComponent();
            uocProcess.ControlTemplate = new UiObject { Context = "Process", Binding = "Shortcut" };
            uocRefProcess.ControlTemplate = new UiObject { Context = "RefProcess", Binding = "Shortcut" };
            // The window is its own DataContext, exposing Process, RefProcess, Place and Scope
            // with change notification.
            DataContext = this;
        }

        protected override Result Validate()
        {
            var result = new Result();

            // Only Process is required; with no RefProcess, reference lines are taken from all
            // routing lines.
            if (Process == null)
                result.AddError("Brak wybranego Procesu!");

            return result;
        }

        /// <summary>
        /// Add routing line to <see cref="BOM"/>
        /// </summary>
        /// <param name="bom"></param>
        /// <returns></returns>
        protected override Result AddLine(Business.BOM bom)
        {
            // The work order line Id, or DbObject.NullId when there is none, is copied onto lines
            // for BOM and WorkOrderBOM; CalculatedBOM and PhantomBOM lines get no such Id.
            return AddRoutingLines(bom, () => new RoutingLine {BOM = bom, WorkOrderLineId = bom.WorkOrderLine != null ? bom.WorkOrderLine.Id : DbObject.NullId , Process = Process} );
        }

        /// <summary>
        /// Add routing line to <see cref="CalculatedBOM "/>
        /// </summary>
        /// <param name="calculatedBom"></param>
        /// <returns></returns>
        protected override Result AddLine(CalculatedBOM calculatedBom)
        {
            return AddRoutingLines(calculatedBom, () => new RoutingLine {CalculatedBOM = calculatedBom, Process = Process});
        }

        /// <summary>
        /// Add routing line to <see cref="WorkOrderBOM"/>
        /// </summary>
        /// <param name="workOrderBom"></param>
        /// <returns></returns>
        protected override Result AddLine(WorkOrderBOM workOrderBom)
        {
            return AddRoutingLines(workOrderBom, () => new RoutingLine { WorkOrderBOM = workOrderBom, WorkOrderLineId = workOrderBom.WorkOrderLine != null ? workOrderBom.WorkOrderLine.Id : DbObject.NullId, Process = Process });
        }

        /// <summary>
        /// Add routing line to <see cref="PhantomBOM"/>
        /// </summary>
        /// <param name="phantomBom"></param>
        /// <returns></returns>
        protected override Result AddLine(PhantomBOM phantomBom)
        {
            return AddRoutingLines(phantomBom, () => new RoutingLine {PhantomBOM = phantomBom, Process = Process});
        }

        private Result AddRoutingLines(IBOM bom, Func<RoutingLine> createLine)
        {
            var result = new Result();

            // SetLinesNumbers runs before the reference lines are sorted by LineNr.
            bom.SetLinesNumbers();

            var isRefProcessSet = RefProcess != null;
            // Without RefProcess every routing line qualifies, so First and Last mean the first
            // and last lines of the whole routing.
            var refLineFirsts = bom.RoutingLines.Where(rl => !isRefProcessSet || rl.ProcessId == RefProcess.Id).OrderBy(rl => rl.LineNr).ToArray();

            if (refLineFirsts.Any())
            { 
                switch (Scope)
                {
                    case AddScope.First:
                        // FirstOrDefault and LastOrDefault get a line here because the array was
                        // checked to be non-empty.
                        result += AddRefLines(refLineFirsts.FirstOrDefault());
                        break;
                    case AddScope.Last:
                        result += AddRefLines(refLineFirsts.LastOrDefault());
                        break;
                    case AddScope.All:
                        // All adds one new line per reference line, each from its own createLine
                        // call.
                        foreach (var refLine in refLineFirsts)
                            result += AddRefLines(refLine);
                        break;
                }
            }
            else
            {
                // A RefProcess absent from this BOM gives an error and adds nothing. With no
                // RefProcess and no routing lines at all, one line is added with the factory's
                // default number.
                if (isRefProcessSet)
                    result.AddError($"Brak procesu { RefProcess.Shortcut } w strukturze{ bom.Shortcut }");
                else
                {
                    result += AddRoutingLine(bom, createLine());
                }
            }

            return result;

            Result AddRefLines(RoutingLine refLine)
            {
                // The reference line is reloaded before its LineNr is read.
                var routingLine = createLine();
                
                refLine.Reload(true);

                var lineNr = refLine.LineNr;

                switch (Place)
                {
                    case AddPlace.Before:
                        routingLine.LineNr = lineNr - 1;
                        break;
                    case AddPlace.After:
                        refLine.LineNr = lineNr - 1;
                        routingLine.LineNr = lineNr;
                        break;
                }
                
                return AddRoutingLine(bom, routingLine);
            }
        }


        private Result AddRoutingLine(IBOM bom, RoutingLine routingLine)
        {
            // A failed save returns its result at once, skipping SetLinesNumbers and the reload.
            var result = routingLine.Save();

            if (!result.Succeed) return result;

            // After a successful save, the BOM's line numbers are set again and the BOM is
            // reloaded before the result is returned.
            bom.SetLinesNumbers();

            bom.Reload(true);

            return result;
        }

        
    }
}
