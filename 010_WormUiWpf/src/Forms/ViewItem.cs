using System;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.Forms
{
    /// <summary>One view of a template as stored in the database or in a template file.</summary>
    public class ViewItem
    {
        public ViewItem(UserView userView)
            : this(userView.Name, userView.ModifiedDate, userView.Container, false)
        {
            ViewName = userView.ViewName;
        }

        public ViewItem(string templateName, DateTime? modifiedDate, UiContainer container, bool hasErrors)
        {
            TemplateName = templateName;
            ModifiedDate = modifiedDate;
            Container = container;
            ViewName = container?.Name;
            HasErrors = hasErrors;
        }

        public string TemplateName { get; }
        public string ViewName { get; }
        public DateTime? ModifiedDate { get; }
        public UiContainer Container { get; }
        public bool HasErrors { get; }
    }
}
