/*
 * Drives the spelling plug-in through its Tools menu, each test starting from a fresh dictionaries
 * folder that holds only a five-word en-US list. The class overrides the error handler's two
 * virtual methods, so shown errors and silent logs land in lists that the tests inspect. start
 * sets the culture before Init, because the tests expect the dictionary to follow it. click then
 * runs a menu item while a WinForms timer's answer handler fills in and presses buttons on each
 * visible dialog the window owns, recording the word each dialog names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Kbase2.Plugins;
using Kbase2Api;
using Xunit;

// The plug-in joined as the host joins it; the test is its error handler and answers its dialogs.
public class SpellingUtilTests : ErrorHandler
{
    // The same expression as SpellingUtil.DictionaryPath.
    private static readonly String dictionaries = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "dictionaries";
    /// <summary>
    /// Collects the message argument of each shown error, including those sent through the
    /// one-argument ShowError, which passes "Error".
    /// </summary>
    private List<String> errors = new List<String>();
    private List<String> logged = new List<String>();
    /// <summary>
    /// answer only sees dialogs whose owner is this form.
    /// </summary>
    private Form window = new Form();
    private TextBox textPane = new TextBox();
    private SpellingUtil plugin;
    private List<MenuItem> tools;
    /// <summary>
    /// One button text per dialog, in order; once it is empty, answer presses Cancel.
    /// </summary>
    private Queue<String> answers;
    private List<String> offered;

    /// <summary>
    /// xUnit builds a new instance for each test, so the recursive delete clears de-DE.dic and
    /// user.dic left by earlier tests.
    /// </summary>
    public SpellingUtilTests()
    {
        if (Directory.Exists(dictionaries)) Directory.Delete(dictionaries, true);
        Directory.CreateDirectory(dictionaries);
        File.Delete(dictionaries + "\\user.dic");
        // Only these five words are accepted in en-US; any other word should be offered.
        File.WriteAllText(dictionaries + "/en-US.dic", "the\ncat\nsat\non\nmat");
    }

    public override void ShowError(Exception err, String message)
    {
        errors.Add(message);
    }

    public override void ShowErrorSilent(String message)
    {
        logged.Add(message);
    }

    private void start(String culture)
    {
        CultureInfo.CurrentCulture = new CultureInfo(culture);
        plugin = new SpellingUtil();
        plugin.Init(window, textPane, new PlugInUtil { ErrorHandler = this });
        tools = plugin.getMenuItemsForToolsMenu();
    }

    // Clicks the Tools menu item on the text and answers each dialog that the host window owns with the next
    // button, after writing the text after "=" into its field and checking its boxes; returns the words offered.
    private List<String> click(int item, String text, params String[] buttons)
    {
        if (text != null) textPane.Text = text;
        answers = new Queue<String>(buttons);
        offered = new List<String>();
        // A WinForms timer ticks on this thread's message loop, which runs while a modal dialog is
        // shown, so answer executes inside the open dialog.
        Timer timer = new Timer();
        timer.Tick += new EventHandler(answer);
        timer.Start();
        tools[item].PerformClick();
        // Stops the timer so it cannot answer dialogs opened later.
        timer.Dispose();
        return offered;
    }

    private void answer(object sender, EventArgs e)
    {
        foreach (Form form in window.OwnedForms.Where(f => f.Visible))
        {
            // "Replace=" splits into "Replace" and "", so the field is emptied; plain "Replace"
            // leaves whatever the dialog preset.
            String[] answer = (answers.Count > 0 ? answers.Dequeue() : "Cancel").Split('=');
            // "Not in dictionary: Teh" yields "Teh"; a form without a label adds nothing.
            foreach (Label word in form.Controls.OfType<Label>()) offered.Add(word.Text.Split(' ').Last());
            if (answer.Length > 1) form.Controls.OfType<TextBox>().Single().Text = answer[1];
            foreach (CheckBox box in form.Controls.OfType<CheckBox>()) box.Checked = true;
            form.Controls.OfType<Button>().Single(b => b.Text == answer[0]).PerformClick();
        }
    }

    [Fact]
    public void InitLoadsTheDictionaryAndFillsTheToolsMenu()
    {
        start("en-US");
        Assert.Equal("SpellingUtil trying to load dictionary for English (United States).", logged.Single());
        // click uses these positions: 1 is Check Spelling, 2 is Spelling Options.
        Assert.Equal(new String[] { "&Languages for Spellcheck", "&Check Spelling", "&Spelling Options" }, tools.Select(i => i.Text));
        Assert.Empty(errors);
    }

    [Fact]
    public void LanguagesListsCultureDictionariesAndClickSwitches()
    {
        File.WriteAllText(dictionaries + "/de-DE.dic", "der");
        File.WriteAllText(dictionaries + "/user.dic", "word");
        start("en-US");
        // Sorting by text puts English first, whatever order the files are listed in.
        List<MenuItem> items = tools[0].MenuItems.Cast<MenuItem>().OrderBy(i => i.Text).ToList();
        Assert.Equal(new String[] { "English (United States)", "German (Germany)" }, items.Select(i => i.Text));
        Assert.True(items[0].Checked);
        // The test expects user.dic, which is not a culture name, to be logged rather than listed.
        Assert.Contains(logged, m => m.Contains("CultureNotFoundException"));

        items[1].PerformClick();
        Assert.Equal(new MenuItem[] { items[1] }, items.Where(i => i.Checked));
        Assert.Equal("de-DE", plugin.Language.Name);
        Assert.Empty(click(1, "der"));

        Assert.Empty(plugin.getAvailableDictionaries(dictionaries + "-missing"));
        Assert.Equal(new String[] { "A problem occured loading the dictionaries." }, errors);
    }

    [Fact]
    public void ReplaceWritesEachWordInPlaceAndClipsTheSelection()
    {
        start("en-US");
        textPane.Text = "Teh catt sat on teh matt";
        textPane.Select(20, 4);
        // Relies on the first suggestion for each word being the corrected one.
        Assert.Equal(new String[] { "Teh", "catt", "teh", "matt" }, click(1, null, "Replace", "Replace", "Replace", "Replace"));
        Assert.Equal("The cat sat on the mat", textPane.Text);
        // The 24-character text shrinks to 22, so the selection 20 to 24 no longer fits; it is
        // expected at start 20 with length 0.
        Assert.Equal(20, textPane.SelectionStart);
        Assert.Equal(0, textPane.SelectionLength);
    }

    [Fact]
    public void ReplaceWithNothingDeletesTheWord()
    {
        start("en-US");
        click(1, "the cat xyzzy sat", "Replace=");
        // The empty replacement removes only the word, leaving both spaces around it.
        Assert.Equal("the cat  sat", textPane.Text);
    }

    [Fact]
    public void AddKeepsTheWordAndIgnoreAndCancelLeaveTheText()
    {
        start("en-US");
        Assert.Single(click(1, "the Kbase cat", "Add"));
        Assert.Empty(click(1, null));
        // A new plug-in instance should still accept the added word.
        start("en-US");
        Assert.Empty(click(1, null));

        // Ignore passes foo, and Cancel on bar stops the check, so baz is never offered.
        Assert.Equal(2, click(1, "foo bar baz", "Ignore", "Cancel").Count);
        Assert.Equal("foo bar baz", textPane.Text);
    }

    [Fact]
    public void WithoutADictionaryCheckSpellingRefuses()
    {
        start("fr-FR");
        Assert.StartsWith("A problem ocurred loading the spellcheck dictionaries.", errors.Single());
        Assert.Empty(click(1, "xyzzy"));
        Assert.Equal("The spellcheck dictionary has not been loaded correctly.", errors.Last());
    }

    [Fact]
    public void SpellingOptionsChangeTheNextCheck()
    {
        start("en-US");
        // answer checks every box before pressing OK, which turns on ignoring upper-case words.
        click(2, null, "OK");
        Assert.Empty(click(1, "the NASA cat"));
    }
}
