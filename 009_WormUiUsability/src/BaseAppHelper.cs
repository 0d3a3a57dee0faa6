/*
 * Startup hooks whose virtual members all return neutral defaults, such as no database creation,
 * no default user and an empty result or credential, so a subclass overrides only what it needs;
 * Credential carries a user and password pair.
 */
using DevExpress.Xpf.Core;
using Worm.Ui.Core;

namespace Worm.Ui.Usability
{
    public class BaseAppHelper
    {
        public virtual bool AllowCreateDb { get { return false; } }
        public virtual void SetCustomSchemas() { }
        public virtual bool CreateDefaultUser(Result result) { return false; }
        public virtual Result CheckLicence() { return new Result(); }
        public virtual void ValidateDatabase(Result result) { }
        public virtual Credential GetDefaultCredential() { return new Credential(); }
    }

    public class Credential
    {
        public string User { get; set; }
        public string Password { get; set; }
    }
}
