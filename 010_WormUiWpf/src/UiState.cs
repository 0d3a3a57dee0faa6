using System.Windows;

namespace Worm.Ui.Wpf
{
    /// <summary>
    /// A piece of view state (window bounds, layout) kept under Key; the application stores and
    /// reads the serialized text through the Storing and Restoring events.
    /// </summary>
    public abstract class UiState
    {
        public static event UiStateDelegate Storing;
        public static event UiStateDelegate Restoring;

        public FrameworkElement StatedObject { get; protected set; }
        public string Key { get; protected set; }
        public string Serialized { get; set; }
        public bool IsRestoredFromSettings { get; protected set; }

        protected abstract string SeializeValues();
        protected abstract void DeserializeValues(string value);

        public virtual void Reset()
        {
        }

        public void Store()
        {
            OnStateStoring(this);
        }

        /// <summary>
        /// Without a Restoring handler Serialized keeps its value, so a state stored earlier in
        /// this run is applied again.
        /// </summary>
        public void Restore()
        {
            Restoring?.Invoke(StatedObject, this);
            DeserializeValues(Serialized);
        }

        protected virtual void OnStateStoring(UiState state)
        {
            Serialized = SeializeValues();
            Storing?.Invoke(StatedObject, state);
        }
    }
}
