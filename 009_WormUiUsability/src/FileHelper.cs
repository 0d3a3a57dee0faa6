/*
 * Decides whether the current Windows user may write a path by reading the file's access rules, or
 * its folder's when the file is absent, and matching each write rule against the user's identity
 * and groups. Any exception reads as no permission.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Worm.Ui.Usability
{
    public static class FileHelper
    {
        public static bool HasWritePermission(string filePath)
        {
            try
            {
                CommonObjectSecurity security;
                // For a path that does not exist yet, the folder's rules decide whether it could
                // be created.
                if (!File.Exists(filePath))
                {
                    security = Directory.GetAccessControl(Path.GetDirectoryName(filePath));
                }
                else
                {
                    security = File.GetAccessControl(filePath);
                }

                var rules = security.GetAccessRules(true, true, typeof(NTAccount));
                var currentuser = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                bool result = false;

                foreach (FileSystemAccessRule rule in rules)
                {
                    // Rules that grant or deny none of the write bits do not matter here.
                    if ((rule.FileSystemRights & FileSystemRights.Write) == 0)
                        continue;

                    // Identities that cannot be translated to account names come back as raw SID
                    // strings, so they are matched by SID instead of by name.
                    if (rule.IdentityReference.Value.StartsWith("S-1-"))
                    {
                        var sid = new SecurityIdentifier(rule.IdentityReference.Value);
                        if (!currentuser.IsInRole(sid))
                            continue;
                    }
                    else
                    {
                        if (!currentuser.IsInRole(rule.IdentityReference.Value))
                            continue;
                    }

                    // A matching deny wins at once, whatever allow rules came before it.
                    if (rule.AccessControlType == AccessControlType.Deny)
                        return false;
                    if (rule.AccessControlType == AccessControlType.Allow)
                        result = true;
                }
                return result;
            }
            catch { return false; }
        }
    }

}
