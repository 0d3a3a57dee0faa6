/*
 * Asks for a batch size, defaulting to 1, and applies it to every BOM and CalculatedBOM in the
 * collection the caller passes in. The constructor stores that collection. The generate handler
 * parses the text, filters the collection by type and calls SetBatchSize on each match. It merges
 * their results into one Result, which is always shown before the dialog closes with true. The
 * close handler only cancels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Ui.Wpf;
using Worm.Ui.Wpf.Forms;

namespace Lorvirix.Manufacture.Forms.BOM
{
    public partial class BOMBatchSize : UiBaseWindow
    {
        /// <summary>
        /// Mixed collection from the caller; entries that are neither BOM nor CalculatedBOM are
        /// ignored.
        /// </summary>
        private readonly ICollection<Object> _objects;

        public BOMBatchSize(ICollection<Object> obj)
        {
            _objects = obj;
            InitializeComponent();
            // Pre-filled so pressing Generate without typing applies a batch size of 1.
            txtBatchSize.Text = "1";
            txtBatchSize.Focus();
        }

        private void BtnGenerate_Click(object sender, RoutedEventArgs e)
        {
            var result = new Result();

            decimal value = 1;

            try
            {
                // Parsed with the current culture; text such as "abc" throws, the catch adds an
                // error, and Succeed then blocks every update.
                value = Convert.ToDecimal(txtBatchSize.Text);
            }
            catch
            {
                result.AddError("Należy podać wartość numeryczną!");
            }

            // A value of 0 or below skips all updates without adding any message, yet the empty
            // result is still shown and the dialog still returns true.
            if (result.Succeed && value > 0)
            {
                var boms = _objects.OfType<Lorvirix.Manufacture.Business.BOM>();

                if (boms.Any())
                {
                    foreach (var bom in boms)
                        result.Append(bom.SetBatchSize(value));
                }

                var calcBoms = _objects.OfType<CalculatedBOM>();

                if (calcBoms.Any())
                {
                    foreach (var bom in calcBoms)
                        result.Append(bom.SetBatchSize(value));
                }
            }

            // Shown in every case, including a parse error, before the dialog reports true.
            UiResultWindow.ShowDialog(result);
            DialogResult = true;
            Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
