/*
 * Read-only login values set once in the constructor; ForteApp.LogOn(Credential) passes them on as
 * server, database, user and password.
 */
namespace Forte.Api
{
    public sealed class Credential
    {
        public Credential(string server, string database, string hmUser, string hmPassword)
        {
            HmPassword = hmPassword;
            HmUser = hmUser;
            Database = database;
            Server = server;
        }

        public string HmPassword { get; }
        public string HmUser { get; }
        public string Database { get; }
        public string Server { get; }
    }
}
