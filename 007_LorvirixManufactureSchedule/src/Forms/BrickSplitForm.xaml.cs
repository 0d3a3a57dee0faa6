/*
 * Dialog that builds a SplitBrickModel for a brick and exposes it as Split. The caller reads Split
 * when the dialog closes with DialogResult true.
 */
using Lorvirix.Manufacture.Schedule.Planer;

namespace Lorvirix.Manufacture.Schedule.Forms
{
    public partial class SplitBrickForm
    {
        public SplitBrickForm(Brick brick, int cycles, int itemsPerCycle)
        {
            InitializeComponent();
            // Qty1 must come last in the initializer because its setter uses TotalCycles and
            // ItemsPerCycle. For example, 7 cycles of 4 items give Qty1 = 12 (3 cycles), and the
            // setter puts the remaining 4 cycles into the second part.
            DataContext = Split = new SplitBrickModel
            {
                Brick = brick,
                TotalCycles = cycles,
                ItemsPerCycle = itemsPerCycle,
                Qty1 = itemsPerCycle * (cycles / 2)
            };
        }

        public SplitBrickModel Split { get; }

        private void BtnOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void BtnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
