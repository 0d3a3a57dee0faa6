using Worm;

namespace AppBase
{
    /// <summary>The application's hooks (Worm.Ui.Usability.AppBase.AppHelper) as the connection window reads them.</summary>
    internal static class AppHelper
    {
        private static Worm.Ui.Usability.BaseAppHelper Current => Worm.Ui.Usability.AppBase.AppHelper;

        public static bool AllowCreateDb => Current.AllowCreateDb;

        public static void SetCustomSchemas() => Current.SetCustomSchemas();

        public static void ValidateDatabase(Result result) => Current.ValidateDatabase(result);
    }
}
