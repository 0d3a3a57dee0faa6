using System.IO;
using System.Security.AccessControl;

namespace Worm.Ui.Usability
{
    /// <summary>Directory.GetAccessControl as .NET Framework had it; .NET keeps it on DirectoryInfo.</summary>
    internal static class DirectoryAccessControl
    {
        extension(Directory)
        {
            public static DirectorySecurity GetAccessControl(string path) => new DirectoryInfo(path).GetAccessControl();
        }
    }
}
