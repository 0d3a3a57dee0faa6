using System.Windows.Media.Animation;

namespace Lorvirix.Manufacture.ManufactureSplash
{
    public partial class ManufactureSplash
    {
        // The fade storyboard is a window resource, and the XAML compiler makes no field for a
        // named resource.
        private Storyboard board => (Storyboard)Resources["board"];
    }
}
