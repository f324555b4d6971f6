// Stand-in for the Kbase2 host: a window with a Tools menu and a text pane, and the plug-in in it.
using System;
using System.Windows.Forms;
using Kbase2Api;
using Kbase2.Plugins;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Windows Forms expects a single-threaded apartment on the UI thread for its dialogs and
        /// clipboard.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Form window = new Form();
            window.Text = "Kbase2";
            TextBox textPane = new TextBox();
            textPane.Multiline = true;
            textPane.Dock = DockStyle.Fill;
            window.Controls.Add(textPane);

            SpellingUtil plugin = new SpellingUtil();
            plugin.Init(window, textPane, new PlugInUtil());
            // The plug-in's list becomes the Tools submenu in the same order.
            MenuItem tools = new MenuItem("&Tools", plugin.getMenuItemsForToolsMenu().ToArray());
            window.Menu = new MainMenu(new MenuItem[] { tools });
            Application.Run(window);
        }
    }
}
