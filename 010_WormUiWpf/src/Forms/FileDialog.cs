using System.Windows.Forms;

namespace Worm.Ui.Wpf.Forms
{
    /// <summary>The program's file and folder dialogs.</summary>
    public static class FileDialog
    {
        public static OpenFileDialog Open(string filter) => new OpenFileDialog { Filter = filter, RestoreDirectory = true };

        public static SaveFileDialog Save(string filter, string fileName = null) =>
            new SaveFileDialog { Filter = filter, FileName = fileName ?? "", RestoreDirectory = true, OverwritePrompt = true };

        public static FolderBrowserDialog Folder(string description) => new FolderBrowserDialog { Description = description, ShowNewFolderButton = true };
    }
}
