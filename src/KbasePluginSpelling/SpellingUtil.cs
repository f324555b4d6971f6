/*
 * Adds spell checking to a text pane, with language choice and an options dialog reached from the
 * Tools menu. Init stores the owner form, the error utility and the text box, and the first text
 * box assignment lazily builds a NetSpell Spelling object whose dictionary is loaded from a
 * dictionaries folder under the application base. Choosing a language sets Language, which reloads
 * the dictionary, and the inited flag records whether that load succeeded so checkSpelling can
 * refuse to run otherwise. Replacements and deletions made in the suggestion form are written back
 * into the text box by event handlers.
 */
using System;
using System.Collections.Generic;
using Kbase2Api;
using System.Windows.Forms;
using NetSpell.SpellChecker;
using System.Threading;
using System.Globalization;
using NetSpell.SpellChecker.Dictionary;
using NetSpell.SpellChecker.Forms;
using System.IO;

namespace Kbase2.Plugins
{
    public class SpellingUtil: TextPanePlugin
    {
        private Spelling spelling;
        /// <summary>
        /// Defaults to the culture of the thread that constructs the plugin.
        /// </summary>
        private CultureInfo language = Thread.CurrentThread.CurrentCulture;
        private TextBoxBase textBox =  null;
        private Form owner = null;
        /// <summary>
        /// True only after the most recent loadDictionary call finished Initialize without
        /// throwing.
        /// </summary>
        private bool inited = false;
        private PlugInUtil util = null;
        /// <summary>
        /// Remembers the checked language item so only one item shows a check mark at a time.
        /// </summary>
        private MenuItem lastChecked = null;

        public Spelling Spelling
        {
            get
            {
                // Lazily created. The owner must already be set so the suggestion form gets a
                // parent, which is why Init assigns owner before TextBox. The field is assigned
                // before loadDictionary runs, so its null guard passes.
                if (spelling == null)
                {
                    spelling = new Spelling();
                    spelling.SuggestionForm.Owner = owner;
                    loadDictionary();
                }
                return spelling;
            }
        }

        private static String DictionaryPath
        {
             get
             {
                // Plain concatenation with no separator inserted, so the result depends on how
                // ApplicationBase ends.
                return AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "dictionaries";
             }
        }

        public void showOptionsDialog(object sender, EventArgs e)
        {
            try
            {
                Spelling spell = Spelling;
                // The options form receives the shared Spelling instance, so option changes apply
                // to later checks.
                OptionForm optForm = new OptionForm(ref spell);
                optForm.Owner = owner;
                optForm.ShowDialog();
            }
            catch (Exception err)
            {
                util.ErrorHandler.ShowError(err);
            }
        }
        
        public List<CultureInfo> getAvailableDictionaries(String path)
        {
            try
            {
                List<CultureInfo> output = new List<CultureInfo>();

                DirectoryInfo dictionaryDir = new DirectoryInfo(path);
                FileInfo[] dictionaries = dictionaryDir.GetFiles("*.dic");

                foreach (FileInfo dict in dictionaries)
                {
                    String name = dict.Name;
                    // For example, "en-US.dic" becomes "en-US". A name that is not a culture, such
                    // as the user.dic file from loadDictionary, makes the constructor throw, is
                    // reported silently and is skipped.
                    name = name.Remove(name.LastIndexOf(".dic"));
                    try
                    {
                        CultureInfo info = new CultureInfo(name);
                        output.Add(info);
                    }
                    catch(Exception e)
                    {
                        util.ErrorHandler.ShowErrorSilent(e);
                    }
                }
                return output;
            }
            catch (Exception err)
            {
                // A failure for the whole folder, such as a missing directory, is reported, and
                // execution falls through to return an empty list.
                util.ErrorHandler.ShowError(err,"A problem occured loading the dictionaries.");
            }
            return new List<CultureInfo>();
        }

        public void getAvailableDictionariesAsMenus(MenuItem parent)
        {
            List<CultureInfo> languages = getAvailableDictionaries();
            foreach (CultureInfo info in languages)
            {
                MenuItem item = new MenuItem(info.DisplayName);
                item.Click += new EventHandler(dictionaryClick);
                item.Tag = info;
                // loadDictionary sets the thread culture to Language, so after a load this check
                // marks the active language.
                if (info.Equals(Thread.CurrentThread.CurrentCulture)) checkOne(item);                
                parent.MenuItems.Add(item);
            }
        }


        /// <summary>
        /// Same as the overload above, but returns the items for the caller to attach.
        /// </summary>
        public List<MenuItem> getAvailableDictionariesAsMenus()
        {
            List<CultureInfo> languages = getAvailableDictionaries();
            List<MenuItem> output = new List<MenuItem>(languages.Count);
            foreach (CultureInfo info in languages)
            {
                MenuItem item = new MenuItem(info.DisplayName);
                item.Click += new EventHandler(dictionaryClick);
                item.Tag = info;
                if (info.Equals(Thread.CurrentThread.CurrentCulture)) checkOne(item);
                output.Add( item);
            }
            return output;
        }
        
        private void checkOne(MenuItem item)
        {
            // Clears the previous check mark before moving it to the new item.
            if (lastChecked != null) lastChecked.Checked = false;
            item.Checked = true;
            lastChecked = item;
        }

        public void dictionaryClick(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;
            checkOne(item);
            // Setting Language reloads the dictionary immediately.
            this.Language = item.Tag as CultureInfo;
        }

        public List<CultureInfo> getAvailableDictionaries()
        {
            return getAvailableDictionaries(DictionaryPath);
        }

        private void loadDictionary()
        {
            try
            {
                // The flag is reset first so a failed load leaves it false. When Spelling has not
                // been created yet, only the language is stored, and the load happens when the
                // getter first creates it.
                inited = false;
                if (spelling == null) return;

                Thread.CurrentThread.CurrentCulture = Language;
                util.ErrorHandler.ShowErrorSilent("SpellingUtil trying to load dictionary for " + Thread.CurrentThread.CurrentCulture.DisplayName + ".");

                WordDictionary thedictionary = new WordDictionary();
                thedictionary.DictionaryFolder = DictionaryPath;

                thedictionary.EnableUserFile = true;
                // Words the user adds are kept in user.dic inside the same dictionaries folder.
                thedictionary.UserFile = DictionaryPath + "\\user.dic";

                // The dictionary is attached before Initialize, so if Initialize throws, Spelling
                // keeps an uninitialised dictionary while inited stays false.
                spelling.Dictionary = thedictionary;
                thedictionary.Initialize();
                inited = true;
            }
            catch (Exception err)
            {
                util.ErrorHandler.ShowError(err, "A problem ocurred loading the spellcheck dictionaries. Do you have the dictionaries in the path " + SpellingUtil.DictionaryPath + "?");           
            }

        }

        public CultureInfo Language
        {
            get
            {
                return language;
            }
            set
            {
                language = value;
                loadDictionary();
            }
        }

        public TextBoxBase TextBox
        {
            set
            {
                //Only setup event handlers the first time.
                if (textBox == null)
                {
                    // Handlers are attached only on the first assignment, while the field is still
                    // null; later assignments just retarget which box the handlers edit. Reading
                    // Spelling here also creates it.
                    Spelling.ReplacedWord += new Spelling.ReplacedWordEventHandler(SpellChecker_ReplacedWord);
                    Spelling.DeletedWord += new Spelling.DeletedWordEventHandler(SpellChecker_DeletedWord);
                }
                textBox = value;
            }
        }
        #region Textbox updates

        private void SpellChecker_DeletedWord(object sender, SpellingEventArgs e)
        {
            // The caret and selection are saved so they can be restored after the edit.
            int orgStart = textBox.SelectionStart;
            int length = textBox.SelectionLength;

            // TextIndex is an offset into Spelling.Text, which checkSpelling copied from this box,
            // so positions line up only while the box text is unchanged otherwise.
            textBox.Select(e.TextIndex, e.Word.Length);
            textBox.SelectedText = "";

            // Clamps after the text shrinks. For example, with length 10 and the caret at 10,
            // deleting a 3-character word leaves length 7, so the caret moves to 7. A selection
            // that would run past the end collapses to zero length.
            if (orgStart > textBox.Text.Length) orgStart = textBox.Text.Length;
            if (orgStart + length > textBox.Text.Length) length = 0;

            textBox.Select(orgStart, length);
        }


        /// <summary>
        /// This event is called for every misspelled word that is replaced
        /// </summary>
        /// <param name="sender">Spelling Objcet</param>
        /// <param name="e">Argument including misspelled word and the replacement</param>
        private void SpellChecker_ReplacedWord(object sender, ReplaceWordEventArgs e)
        {
            int orgStart = textBox.SelectionStart;
            int length = textBox.SelectionLength;

            // The replacement may be shorter or longer than the original word, so the same
            // clamping follows.
            textBox.Select(e.TextIndex, e.Word.Length);
            textBox.SelectedText = e.ReplacementWord;

            if (orgStart > textBox.Text.Length) orgStart = textBox.Text.Length;
            if (orgStart + length > textBox.Text.Length) length = 0;

            textBox.Select(orgStart, length);
        }

        #endregion


        public void checkSpelling(object sender, EventArgs e)
        {
            if (!inited) util.ErrorHandler.ShowError(new Exception("Spellcheck With Bad Or No Dictionary"), "The spellcheck dictionary has not been loaded correctly.");
            else
            {
                // Checks a snapshot of the box text, and corrections return to the box through the
                // handlers.
                Spelling.Text = textBox.Text;
                Spelling.SpellCheck();
            }
        }

        #region PlugIn Members

        public override List<MenuItem> getMenuItemsForToolsMenu()
        {
            List<MenuItem> output = new List<MenuItem>();
            MenuItem item = null;

            item = new MenuItem("&Languages for Spellcheck");
            getAvailableDictionariesAsMenus(item);
            output.Add(item);

            item = new MenuItem("&Check Spelling");
            item.Click += new EventHandler(checkSpelling);
            output.Add(item);

            item = new MenuItem("&Spelling Options");
            item.Click += new EventHandler(showOptionsDialog);
            output.Add(item);

            return output;
        }



        /// <summary>
        /// util and owner are set first because the first TextBox assignment creates Spelling,
        /// which uses owner and, through loadDictionary, util.
        /// </summary>
        public override void Init(Form owner, TextBoxBase textPane, PlugInUtil util)
        {
            this.util = util;
            this.owner = owner;
            this.TextBox = textPane;
        }



        #endregion
    }
}
