namespace Worm.Ui.Usability.Forms
{
    public partial class UiDatabaseConnectionWindow
    {
        /// <summary>The application's hooks (database creation, schemas, validation) as AppBase holds them.</summary>
        private static BaseAppHelper AppHelper => AppBase.AppHelper;
    }
}
