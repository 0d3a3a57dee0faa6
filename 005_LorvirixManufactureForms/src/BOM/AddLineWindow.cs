/*
 * A base dialog for adding a line to bill-of-materials objects. A derived window supplies a
 * Validate step and one AddLine overload for each kind of BOM. The add-button handler runs
 * Validate first, then calls the matching overload for each object in _businessObjects. It gathers
 * every outcome into one Result, which it shows before closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Worm.Ui.Wpf;
using Worm;
using Lorvirix.Manufacture.Business;
using Worm.Ui.Wpf.Forms;

namespace Lorvirix.Manufacture.Forms.BOM
{
    public abstract class AddLineWindow : UiBaseWindowEx
    {
        #region Protected fields

        /// <summary>
        /// Derived windows fill this collection, which may mix BOM kinds and BOMLine objects. If it
        /// is null, no line is added, but the window still closes.
        /// </summary>
        protected IEnumerable<Object> _businessObjects;

        #endregion

        #region Ctor

        protected AddLineWindow(string typeName)
            : base(typeName)
        {
        }

        public AddLineWindow()
            : base("")
        {
        }

        #endregion

        #region Protected members

        protected abstract Result AddLine(Lorvirix.Manufacture.Business.BOM bom);
        protected abstract Result AddLine(CalculatedBOM calculatedBom);
        protected abstract Result AddLine(WorkOrderBOM workOrderBom);
        protected abstract Result AddLine(PhantomBOM phantomBom);

        protected abstract Result Validate();

        #endregion

        #region Event handlers

        public void BtnAddLineClick(object sender, RoutedEventArgs e)
        {
            var result = Validate();
            // If validation fails, the result is shown and the window stays open, so the user can
            // correct the input.
            if (!result.Succeed)
            {
                UiResultWindow.ShowDialog(result);
                return;
            }

            if (_businessObjects != null)
            {
                // The loops always run in the same order: BOM, CalculatedBOM, WorkOrderBOM,
                // PhantomBOM, then BOMLine.
                foreach (var bom in _businessObjects.OfType<Lorvirix.Manufacture.Business.BOM>())
                {
                    result.Append(AddLine(bom));
                }

                foreach (var bom in _businessObjects.OfType<CalculatedBOM>())
                {
                    result.Append(AddLine(bom));
                }

                foreach (var bom in _businessObjects.OfType<WorkOrderBOM>())
                {
                    result.Append(AddLine(bom));
                }

                foreach (var bom in _businessObjects.OfType<PhantomBOM>())
                {
                    result.Append(AddLine(bom));
                }

                // Each selected BOMLine triggers AddLine on its BOM property. For example, three
                // selected lines from one BOM give three calls on that BOM.
                foreach (var bomLine in _businessObjects.OfType<BOMLine>())
                {
                    result.Append(AddLine(bomLine.BOM));
                }
            }

            // The result dialog appears only when some AddLine or validation produced messages,
            // and the window closes either way.
            if (result.HasMessages)
            {
                UiResultWindow.ShowDialog(result);
            }

            Close();
        }

        protected void BtnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
}
