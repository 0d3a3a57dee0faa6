/*
 * Marks an object that carries a settable UitContainer.
 */
namespace Worm.Ui.Wpf
{
    public interface IUit
    {
        UitContainer UitContainer { get; set; }
    }
}
