namespace Worm.Ui.Wpf.Forms
{
    /// <summary>A view compared between the template files (XmlView) and the database (DbView).</summary>
    public class SyncItem
    {
        public SyncItem(string templateName, string viewName, ViewItem xmlView, ViewItem dbView)
        {
            TemplateName = templateName;
            ViewName = viewName;
            XmlView = xmlView;
            DbView = dbView;
        }

        public string TemplateName { get; }
        public string ViewName { get; }
        public ViewItem XmlView { get; }
        public ViewItem DbView { get; }

        public string TypeName => TemplateName + "." + ViewName;

        /// <summary>Where the view is and which copy is newer.</summary>
        public string State =>
            XmlView?.HasErrors == true ? "Błędny plik" :
            XmlView == null ? "Tylko w bazie" :
            DbView == null ? "Tylko na dysku" :
            XmlView.ModifiedDate > DbView.ModifiedDate ? "Nowszy na dysku" :
            XmlView.ModifiedDate < DbView.ModifiedDate ? "Nowszy w bazie" : "Zgodny";
    }
}
