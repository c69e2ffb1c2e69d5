using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lib1.Tests
{
    /// <summary>
    /// Answers the modal boxes a call opens: a timer on the test's thread ticks inside the modal
    /// loop, hands each new modal form to the next answer (OK when none is left) and records its
    /// text (a message box's message, else the form's caption).
    /// </summary>
    internal static class Modal
    {
        public static List<string> Answer(Action action, params Action<Form>[] answers)
        {
            var l_texts = new List<string>();
            var l_seen = new HashSet<Form>();
            var l_timer = new Timer { Interval = 40 };
            l_timer.Tick += (s, e) =>
            {
                Form l_form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !l_seen.Contains(f));
                if (l_form == null)
                    return;
                l_seen.Add(l_form);
                l_texts.Add(l_form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(l_form) as string ?? l_form.Text);
                if (l_texts.Count <= answers.Length)
                    answers[l_texts.Count - 1](l_form);
                else
                    l_form.DialogResult = DialogResult.OK;
            };
            l_timer.Start();
            try
            {
                action();
            }
            finally
            {
                l_timer.Stop();
                l_timer.Dispose();
            }
            return l_texts;
        }

        public static Action<Form> Reply(DialogResult result) => f => f.DialogResult = result;
    }
}
