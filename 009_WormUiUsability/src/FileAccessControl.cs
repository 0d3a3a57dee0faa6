using System.IO;
using System.Security.AccessControl;

namespace Worm.Ui.Usability
{
    /// <summary>File.GetAccessControl as .NET Framework had it; .NET keeps it on FileInfo.</summary>
    internal static class FileAccessControl
    {
        extension(File)
        {
            public static FileSecurity GetAccessControl(string path) => new FileInfo(path).GetAccessControl();
        }
    }
}
