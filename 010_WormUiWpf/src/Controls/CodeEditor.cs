/*
 * Keeps AvalonEdit's document text and a bindable Text dependency property in step, and adds word
 * completion. Edits in the document raise TextChanged, which writes base.Text into TextProperty. A
 * new property value from a binding flows back through OnTextPropertyChanged into base.Text. Both
 * directions pass through Sync, whose _syncing flag stops each one from echoing into the other.
 * With EnableCompletion set, Ctrl+Space offers the document's words that extend the word before
 * the caret.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Highlighting;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>
    /// Source editor for scripts, queries and XAML: its Text is a dependency property (the editors'
    /// TextProperty) so it binds both ways; with completion on, Ctrl+Space offers the words of the
    /// document.
    /// </summary>
    public class CodeEditor : TextEditor
    {
        /// <summary>
        /// Shares the DevExpress editors' TextProperty, so a binding to Text on this control is
        /// two-way unless the binding says otherwise; every change runs OnTextPropertyChanged.
        /// </summary>
        public static new readonly DependencyProperty TextProperty = TextEditBase.TextProperty.AddOwner(typeof(CodeEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((CodeEditor)d).OnTextPropertyChanged((string)e.NewValue)));

        private static readonly Regex Words = new Regex(@"[A-Za-z_]\w{2,}");
        /// <summary>
        /// True while Sync runs an action; a nested Sync call during that time does nothing.
        /// </summary>
        private bool _syncing;

        public CodeEditor()
        {
            base.TextChanged += (s, e) => Sync(() => SetValue(TextProperty, base.Text));
            PreviewKeyDown += OnPreviewKeyDown;
        }

        public new string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool EnableCompletion { get; set; }

        /// <summary>Highlights the text by the named syntax (e.g. "C#", "SQL", "XML"); an unknown name turns highlighting off.</summary>
        public void SetSyntax(string syntaxName)
        {
            SyntaxHighlighting = string.IsNullOrEmpty(syntaxName) ? null : HighlightingManager.Instance.GetDefinition(syntaxName);
        }

        /// <summary>
        /// A null value is shown as an empty document.
        /// </summary>
        private void OnTextPropertyChanged(string text) => Sync(() => base.Text = text ?? "");

        private void Sync(System.Action action)
        {
            if (_syncing)
                return;
            _syncing = true;
            try
            {
                action();
            }
            finally
            {
                _syncing = false;
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!EnableCompletion || e.Key != Key.Space || Keyboard.Modifiers != ModifierKeys.Control)
                return;
            e.Handled = true;
            var text = base.Text;
            var start = CaretOffset;
            while (start > 0 && (char.IsLetterOrDigit(text[start - 1]) || text[start - 1] == '_'))
                start--;
            var prefix = text.Substring(start, CaretOffset - start);
            var window = new CompletionWindow(TextArea) { StartOffset = start, EndOffset = CaretOffset, Owner = Window.GetWindow(this) };
            // A word is a letter or underscore followed by at least two word characters. For
            // example, with prefix "fo" in "foo fooBar fo", the list offers foo and fooBar,
            // sorted, and never the prefix itself.
            foreach (var word in Words.Matches(text).Cast<Match>().Select(m => m.Value).Distinct()
                         .Where(w => w != prefix && w.StartsWith(prefix)).OrderBy(w => w))
                window.CompletionList.CompletionData.Add(new CodeCompletionData(word));
            if (window.CompletionList.CompletionData.Count > 0)
                window.Show();
        }
    }
}
