// Stand-in for the NetSpell spell-checker library: what the spelling plug-in calls and its forms need.
// Checking and suggesting are handed on to WeCantSpell.Hunspell.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using NetSpell.SpellChecker.Dictionary;
using NetSpell.SpellChecker.Forms;
using WeCantSpell.Hunspell;

namespace NetSpell.SpellChecker
{
    public class SpellingEventArgs : EventArgs
    {
        public int TextIndex;
        public String Word;
    }

    public class ReplaceWordEventArgs : SpellingEventArgs
    {
        public String ReplacementWord;
    }

    public class Spelling
    {
        private static readonly Regex wordPattern = new Regex(@"\w+('\w+)*");

        public delegate void ReplacedWordEventHandler(object sender, ReplaceWordEventArgs e);
        public delegate void DeletedWordEventHandler(object sender, SpellingEventArgs e);
        public event ReplacedWordEventHandler ReplacedWord;
        public event DeletedWordEventHandler DeletedWord;

        public WordDictionary Dictionary { get; set; }
        public String Text { get; set; }
        public bool IgnoreAllCapsWords { get; set; }
        public SuggestionForm SuggestionForm { get; } = new SuggestionForm();

        // Offers each word that is not accepted; after a replacement Text changes the same way as the text pane.
        public void SpellCheck()
        {
            Match match = wordPattern.Match(Text);
            while (match.Success)
            {
                String word = match.Value;
                int next = match.Index + word.Length;
                if (!(IgnoreAllCapsWords && word.ToUpper() == word) && !Dictionary.Contains(word))
                {
                    DialogResult result = SuggestionForm.ShowDialog(word, Dictionary.Suggest(word));
                    if (result == DialogResult.OK)
                    {
                        String replacement = SuggestionForm.ReplacementWord;
                        Text = Text.Remove(match.Index, word.Length).Insert(match.Index, replacement);
                        next = match.Index + replacement.Length;
                        if (replacement.Length == 0) DeletedWord(this, new SpellingEventArgs { TextIndex = match.Index, Word = word });
                        else ReplacedWord(this, new ReplaceWordEventArgs { TextIndex = match.Index, Word = word, ReplacementWord = replacement });
                    }
                    else if (result == DialogResult.Yes) Dictionary.Add(word);
                    else if (result != DialogResult.Ignore) return;
                }
                match = wordPattern.Match(Text, next);
            }
        }
    }
}

namespace NetSpell.SpellChecker.Dictionary
{
    public class WordDictionary
    {
        // The file read follows the thread's culture when the WordDictionary is created.
        private String culture = Thread.CurrentThread.CurrentCulture.Name;
        private WordList wordList;

        public String DictionaryFolder { get; set; }
        public bool EnableUserFile { get; set; }
        public String UserFile { get; set; }

        public void Initialize()
        {
            IEnumerable<String> words = File.ReadLines(Path.Combine(DictionaryFolder, culture + ".dic"));
            if (EnableUserFile && File.Exists(UserFile)) words = words.Concat(File.ReadLines(UserFile));
            wordList = WordList.CreateFromWords(words);
        }

        public bool Contains(String word)
        {
            return wordList.Check(word);
        }

        public List<String> Suggest(String word)
        {
            return wordList.Suggest(word).ToList();
        }

        public void Add(String word)
        {
            if (EnableUserFile) File.AppendAllText(UserFile, word + Environment.NewLine);
            wordList = WordList.CreateFromWords(wordList.RootWords.Concat(new String[] { word }));
        }
    }
}

namespace NetSpell.SpellChecker.Forms
{
    // A dialog whose controls stand in one column, in the order they are added.
    public class ColumnForm : Form
    {
        protected T add<T>(T control, String text) where T : Control
        {
            control.Text = text;
            control.Dock = DockStyle.Top;
            Controls.Add(control);
            control.BringToFront();
            return control;
        }

        protected Button addButton(String text, DialogResult result)
        {
            Button button = add(new Button(), text);
            button.DialogResult = result;
            return button;
        }
    }

    public class SuggestionForm : ColumnForm
    {
        private Label wordLabel;
        private ListBox suggestionList;
        private TextBox replacementText;

        public SuggestionForm()
        {
            Text = "Check Spelling";
            wordLabel = add(new Label(), "");
            suggestionList = add(new ListBox(), "");
            replacementText = add(new TextBox(), "");
            AcceptButton = addButton("Replace", DialogResult.OK);
            addButton("Ignore", DialogResult.Ignore);
            addButton("Add", DialogResult.Yes);
            CancelButton = addButton("Cancel", DialogResult.Cancel);
        }

        public String ReplacementWord
        {
            get { return replacementText.Text; }
        }

        public DialogResult ShowDialog(String word, List<String> suggestions)
        {
            wordLabel.Text = "Not in dictionary: " + word;
            suggestionList.DataSource = suggestions;
            replacementText.Text = suggestions.Count > 0 ? suggestions[0] : word;
            return ShowDialog();
        }
    }

    public class OptionForm : ColumnForm
    {
        private Spelling spelling;
        private CheckBox capsBox;

        public OptionForm(ref Spelling spelling)
        {
            this.spelling = spelling;
            Text = "Spelling Options";
            capsBox = add(new CheckBox(), "Ignore words in upper case");
            capsBox.Checked = spelling.IgnoreAllCapsWords;
            capsBox.CheckedChanged += new EventHandler(applyOptions);
            AcceptButton = addButton("OK", DialogResult.OK);
        }

        private void applyOptions(object sender, EventArgs e)
        {
            spelling.IgnoreAllCapsWords = capsBox.Checked;
        }
    }
}
