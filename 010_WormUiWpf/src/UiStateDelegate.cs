/*
 * Declares a delegate that reports a UiState together with its sender.
 */
namespace Worm.Ui.Wpf
{
    public delegate void UiStateDelegate(object sender, UiState state);
}
