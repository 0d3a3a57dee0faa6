/*
 * Constant bar names, mostly Polish captions, kept in one class so that callers share a single
 * spelling for each name.
 */
namespace Worm.Ui.Wpf.UiControls
{
    public static class BarNames
    {
        public const string Actions = "Czynności";
        public const string Operations = "Operacje";
        public const string UserOperations = "Operacje użytkownika";
        public const string AdminOperations = "Operacje administracyjne";
        public const string Const = "const";
        public const string Designer = "Projektant";
    }
}
