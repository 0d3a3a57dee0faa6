/*
 * Dialog for editing a brick through a BrickPropertiesModel bound as its DataContext. Edits reach
 * the brick as soon as they are made. OK passes the model to OnOk, and Cancel rolls the brick back
 * with Restore before closing.
 */
using System;

namespace Lorvirix.Manufacture.Schedule.Forms
{
    public partial class BrickPropertiesForm
    {
        private readonly BrickPropertiesModel _model;

        public BrickPropertiesForm(BrickPropertiesModel model)
        {
            InitializeComponent();
            DataContext = _model = model;
        }

        /// <summary>
        /// This callback is optional. When it is null, OK only closes the window, and the edits
        /// already applied stay on the brick.
        /// </summary>
        public Action<BrickPropertiesModel> OnOk { get; set; }

        private void OkClick(object sender, System.Windows.RoutedEventArgs e)
        {
            OnOk?.Invoke(_model);
            Close();
        }

        private void CancelClick(object sender, System.Windows.RoutedEventArgs e)
        {
            _model.Restore();
            Close();
        }
    }
}
