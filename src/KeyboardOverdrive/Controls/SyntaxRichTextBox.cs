using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace KeyboardOverdrive.Controls
{
    /// <summary>
    /// Handles Ctrl+F pressed in the editor.
    /// </summary>
    public delegate void FindKeyPressedHandler(SyntaxRichTextBox control);

    /// <summary>
    /// A script editor holding several pages of text, one shown at a time, with keyword, class,
    /// comment, string and number colouring and a flag a page for unsaved changes.
    /// </summary>
    public class SyntaxRichTextBox : RichTextBox
    {
        /// <summary>
        /// The lines of one page.
        /// </summary>
        public class TextPage : List<string>
        {
        }

        #region Fields

        private readonly List<TextPage> pages = new List<TextPage>();
        private readonly List<string> keywords = new List<string>();
        private readonly List<string> classes = new List<string>();
        private Regex keywordPattern;
        private Regex classPattern;
        private bool highlighting;

        #endregion

        public SyntaxRichTextBox()
        {
            PageHasChanges = new List<bool>();
            CurrentPage = -1;
            Comment = "--";
        }

        public event FindKeyPressedHandler FindKeyPressed;

        #region Pages

        /// <summary>
        /// For each page, whether it has changes that are not saved.
        /// </summary>
        public List<bool> PageHasChanges { get; private set; }

        public bool HasPageChanges
        {
            get { return PageHasChanges.Contains(true); }
        }

        public int PageCount
        {
            get { return pages.Count; }
        }

        /// <summary>
        /// The page shown, or -1.
        /// </summary>
        public int CurrentPage { get; private set; }

        /// <summary>
        /// The text shown. Text set from outside replaces the page shown, which keeps what it showed.
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            set
            {
                WriteTextToPage(CurrentPage, base.Text);
                CurrentPage = -1;
                base.Text = value;
            }
        }

        public void AddPage(TextPage page)
        {
            pages.Add(page);
            PageHasChanges.Add(false);
        }

        public string GetPage(int index)
        {
            return string.Join("\n", pages[index].ToArray());
        }

        /// <summary>
        /// Shows a page.
        /// </summary>
        public void LoadPage(int index)
        {
            if (index < 0 || index >= pages.Count)
            {
                return;
            }
            Text = GetPage(index);
            CurrentPage = index;
        }

        /// <summary>
        /// Replaces the lines of the page shown; another index is ignored, as the text shown is not that page's.
        /// </summary>
        public void WriteTextToPage(int index, string text)
        {
            if (index < 0 || index >= pages.Count || index != CurrentPage)
            {
                return;
            }
            pages[index].Clear();
            pages[index].AddRange(text.Replace("\r\n", "\n").Split('\n'));
        }

        /// <summary>
        /// Writes a page to a file.
        /// </summary>
        public void SavePage(int index, string path)
        {
            File.WriteAllText(path, GetPage(index).Replace("\n", Environment.NewLine));
        }

        public void DeletePage(int index)
        {
            pages.RemoveAt(index);
            PageHasChanges.RemoveAt(index);
            if (CurrentPage == index)
            {
                CurrentPage = -1;
            }
            else if (CurrentPage > index)
            {
                CurrentPage--;
            }
        }

        public void DeleteAllPages()
        {
            pages.Clear();
            PageHasChanges.Clear();
            CurrentPage = -1;
            Text = "";
        }

        /// <summary>
        /// Replaces the text shown, as an edit the user made.
        /// </summary>
        public void ReplaceText(string text)
        {
            SelectAll();
            SelectedText = text;
        }

        public void ClearHistory()
        {
            ClearUndo();
        }

        /// <summary>
        /// Deletes the selected text.
        /// </summary>
        public void Delete()
        {
            SelectedText = "";
        }

        #endregion

        #region Scrolling

        /// <summary>
        /// The vertical position that shows the line in the middle of the editor.
        /// </summary>
        public int GetCenterScrollBarPositionForLine(int line)
        {
            return Math.Max(0, line * Font.Height - ClientSize.Height / 2);
        }

        /// <summary>
        /// Scrolls the text so that the given position is at the editor's top left.
        /// </summary>
        public Point ScrollPosition
        {
            get { return new Point(0, GetLineFromCharIndex(GetCharIndexFromPosition(Point.Empty)) * Font.Height); }
            set
            {
                int line = Math.Min(Lines.Length - 1, (value.Y + ClientSize.Height) / Math.Max(1, Font.Height));
                if (line >= 0)
                {
                    int caret = SelectionStart;
                    int length = SelectionLength;
                    Select(GetFirstCharIndexFromLine(line), 0);
                    ScrollToCaret();
                    Select(caret, length);
                }
            }
        }

        #endregion

        #region Syntax colouring

        public Color KeywordColor { get; set; }
        public Color ClassColor { get; set; }
        public Color CommentColor { get; set; }
        public Color StringColor { get; set; }
        public Color IntegerColor { get; set; }
        public bool KeywordsEnable { get; set; }
        public bool ClassEnable { get; set; }
        public bool CommentsEnable { get; set; }
        public bool StringsEnable { get; set; }
        public bool IntegersEnable { get; set; }

        /// <summary>
        /// What starts a comment that runs to the end of the line.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// While set, the text is not coloured.
        /// </summary>
        public bool IsUpdatingLocked { get; set; }

        public void AddKeyword(string keyword)
        {
            keywords.Add(keyword);
        }

        public void AddClass(string className)
        {
            classes.Add(className);
        }

        public void CompileKeywords()
        {
            keywordPattern = WordPattern(keywords);
        }

        public void CompileClasses()
        {
            classPattern = WordPattern(classes);
        }

        private static Regex WordPattern(List<string> words)
        {
            List<string> escaped = words.ConvertAll(Regex.Escape);
            return new Regex(@"\b(" + string.Join("|", escaped.ToArray()) + @")\b", RegexOptions.Compiled);
        }

        /// <summary>
        /// Colours the whole text, keeping the selection.
        /// </summary>
        private void Highlight()
        {
            if (IsUpdatingLocked || highlighting)
            {
                return;
            }

            highlighting = true;
            int start = SelectionStart;
            int length = SelectionLength;
            SelectAll();
            SelectionColor = ForeColor;
            if (KeywordsEnable && keywordPattern != null)
            {
                Colour(keywordPattern, KeywordColor);
            }
            if (ClassEnable && classPattern != null)
            {
                Colour(classPattern, ClassColor);
            }
            if (IntegersEnable)
            {
                Colour(new Regex(@"\b\d+(\.\d+)?\b"), IntegerColor);
            }
            if (StringsEnable)
            {
                Colour(new Regex("\"[^\"\\n]*\"|'[^'\\n]*'"), StringColor);
            }
            if (CommentsEnable)
            {
                Colour(new Regex(Regex.Escape(Comment) + ".*$", RegexOptions.Multiline), CommentColor);
            }
            Select(start, length);
            highlighting = false;
        }

        private void Colour(Regex pattern, Color color)
        {
            foreach (Match match in pattern.Matches(Text))
            {
                Select(match.Index, match.Length);
                SelectionColor = color;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Colours the text again once the editor is on screen (Mono drops colours given before).
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Highlight();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (highlighting)
            {
                return;
            }
            base.OnTextChanged(e);
            Highlight();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F && e.Modifiers == Keys.Control)
            {
                e.Handled = true;
                if (FindKeyPressed != null)
                {
                    FindKeyPressed(this);
                }
                return;
            }
            base.OnKeyDown(e);
        }

        #endregion
    }
}
