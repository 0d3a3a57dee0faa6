/*
 * Exposes the stands linked to a sales order line: StandLinks calls StandLink.Load for the hosting
 * line on every read, Stands maps those links to their stands, and ToString joins the stands'
 * shortcuts.
 */
namespace Lorvirix.Manufacture.Location
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using Worm;
    using Worm.Ui.Core;

    using Lorvirix.Manufacture.Business;

    [ExtendedObject(typeof(SalesOrderLine))]
    public class SalesOrderLineStandExt : IExtendedObject, INotifyPropertyChanged
    {
        public IPropertyExtendable Context { get; set; }

        public SalesOrderLine ContextObj {
            // Null when Context is unset or is not a SalesOrderLine.
            get { return Context as SalesOrderLine; }
        }

        public List<Stand> Stands
        {
            get
            {
                return StandLinks.Select(sl => sl.Stand).ToList();
            }
        }

        public DbSet<StandLink> StandLinks {
            get { return StandLink.Load(ContextObj); }
        }

        public override string ToString()
        {
            // Two stands with shortcuts A and B give "A, B"; no stands give an empty string.
            return string.Join(", ", this.Stands.Select(s => s.Shortcut));
        }

        public void OnParentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
