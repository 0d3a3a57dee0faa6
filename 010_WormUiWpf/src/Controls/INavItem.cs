/*
 * Describes a navigation item through its container and template names, its content and its UI
 * container.
 */
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.Controls
{
    public interface INavItem
    {
        string ContainerName { get; }
        string TemplateName { get; }
        object Content { get; }
        UiContainer Container { get; }
    }
}
