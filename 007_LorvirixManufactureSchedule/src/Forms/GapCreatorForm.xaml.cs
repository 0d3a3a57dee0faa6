/*
 * Window hosting a GapCreateModel. The two internal constructors pick edit or create mode and
 * share a private constructor that binds the model. OK closes with DialogResult true only when
 * Save succeeds.
 */
using System.Windows;
using Lorvirix.Manufacture.Schedule.Planer;
using Worm;
using Worm.Ui.Wpf;

namespace Lorvirix.Manufacture.Schedule.Forms
{
    /// <summary>
    /// Logika dla GapCreatorForm.xaml
    /// </summary>
    public partial class GapCreatorForm
    {
        private readonly GapCreateModel _model;

        internal GapCreatorForm(Timeline timeline, Gap gap) : this(new GapCreateModel(timeline, gap))
        {
        }

        internal GapCreatorForm(Timeline timeline, Resource resource, System.DateTime start) 
            : this(new GapCreateModel(timeline, resource, start))
        {
        }

        private GapCreatorForm(GapCreateModel model)
        {
            DataContext = _model = model;
            InitializeComponent();
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            var saveResult = _model.Save();
            if (saveResult.Fail)
            {
                // On failure the errors are logged and the window stays open, so the user can
                // correct the input and try again.
                Log.Add(saveResult, true, true, false);
            }
            else
            {
                DialogResult = true;
                Close();
            }
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
