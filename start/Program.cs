using System;
using System.Windows.Forms;
using Lib1;

namespace Start
{
    /// <summary>
    /// The start program does the host's part: it opens the screen named on its command line
    /// (AP_PR, AP_IN or AP_DN). On AP_IN its Save, Post, Repost and Delete Post commands run the
    /// check the host runs first, AP_IN.Permission_Save, and say whether it passed.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            Form l_form;
            switch (args.Length > 0 ? args[0] : "")
            {
                case "AP_PR": l_form = new AP_PR(); break;
                case "AP_IN": l_form = MyInvoice(new AP_IN()); break;
                case "AP_DN": l_form = new AP_DN(); break;
                default:
                    Console.Error.WriteLine("usage: Start.exe AP_PR | AP_IN | AP_DN");
                    return 2;
            }
            Application.Run(l_form);
            return 0;
        }

        internal static Form MyInvoice(AP_IN l_form)
        {
            var l_menu = new MenuStrip();
            foreach (var l_action in new[] { "Save:SAVE", "Post:POST", "Repost:REPOST", "Delete Post:DELETEPOST" })
            {
                string[] l_part = l_action.Split(':');
                l_menu.Items.Add(l_part[0], null, (s, e) =>
                {
                    // The lines go to the check without the grid's new row, as they are saved. The new
                    // row is left first: turned off and on while current, it takes the last line's place.
                    if (l_form.DGV.CurrentRow?.IsNewRow == true)
                        l_form.DGV.CurrentCell = null;
                    l_form.DGV.AllowUserToAddRows = false;
                    bool l_refused = l_form.Permission_Save(l_form.C_TYPE.Text.Trim(), l_part[1]);
                    l_form.DGV.AllowUserToAddRows = true;
                    MessageBox.Show(l_part[0] + (l_refused ? ": the checks refused the invoice." : ": all checks passed."), l_form.Text);
                });
            }
            l_form.Controls.Add(l_menu);
            l_form.MainMenuStrip = l_menu;
            return l_form;
        }
    }
}
