// Stand-in for the Kbase2 host's plug-in API: only what the spelling plug-in uses.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Kbase2Api
{
    public abstract class TextPanePlugin
    {
        public abstract List<MenuItem> getMenuItemsForToolsMenu();

        public abstract void Init(Form owner, TextBoxBase textPane, PlugInUtil util);
    }

    public class PlugInUtil
    {
        public ErrorHandler ErrorHandler { get; set; } = new ErrorHandler();
    }

    public class ErrorHandler
    {
        public void ShowError(Exception err)
        {
            ShowError(err, "Error");
        }

        public virtual void ShowError(Exception err, String message)
        {
            MessageBox.Show(message + Environment.NewLine + err.Message);
        }

        public void ShowErrorSilent(Exception err)
        {
            ShowErrorSilent(err.ToString());
        }

        public virtual void ShowErrorSilent(String message)
        {
            Console.Error.WriteLine(message);
        }
    }
}
