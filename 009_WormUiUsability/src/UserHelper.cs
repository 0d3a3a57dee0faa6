namespace Worm.Ui.Usability
{
    /// <summary>Members of the operator list (a dictionary keyed by login name) that the user form's combo shows and stores.</summary>
    public static class UserHelper
    {
        public const string LogginName = "Key";
        public const string LoginOperator = "Value";
    }
}
