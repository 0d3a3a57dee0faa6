using System;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>A word offered by the code editor's completion; choosing it replaces the typed part.</summary>
    public class CodeCompletionData : ICompletionData
    {
        public CodeCompletionData(string text)
        {
            Text = text;
        }

        public ImageSource Image => null;
        public string Text { get; }
        public object Content => Text;
        public object Description => null;
        public double Priority => 0;

        public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs) =>
            textArea.Document.Replace(completionSegment, Text);
    }
}
