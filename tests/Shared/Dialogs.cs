using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Dialogs are shown by several tests' code: no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Under Mono a message box or file dialog is modal and blocks: these answer the ones that an action
/// shows. Shared by the net48 test projects.
/// </summary>
static class Dialogs
{
    /// <summary>Runs the action and returns the text of every message box it showed, on any thread, each closed.</summary>
    public static List<string> Closing(Action action, int waitForBoxes = 0)
    {
        List<string> texts = new List<string>();
        HashSet<Form> closed = new HashSet<Form>();
        using (new System.Threading.Timer(_ =>
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().ToArray())
            {
                FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text == null || !box.IsHandleCreated)
                    continue;
                lock (texts)
                    if (closed.Add(box))
                        texts.Add((string)text.GetValue(box));
                box.BeginInvoke(new Action(box.Close));
            }
        }, null, 100, 100))
        {
            action();
            for (int i = 0; i < 100 && texts.Count < waitForBoxes; i++)
                Thread.Sleep(100);
        }
        return texts;
    }

    /// <summary>Runs the action on this thread, answering each open or save file dialog that it shows with the path.</summary>
    public static void Answering(string path, Action action)
    {
        using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
        {
            timer.Tick += (s, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "DialogForm").ToArray())
                {
                    List<Control> controls = dialog.Controls.Cast<Control>().ToList();
                    controls.Where(c => c.GetType() == typeof(ComboBox)).OrderBy(c => c.Top).First().Text = path;
                    controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
                }
            };
            timer.Start();
            action();
        }
    }

    /// <summary>Lets this thread's queued work run until the condition holds (at most about ten seconds).</summary>
    public static bool Pump(Func<bool> until)
    {
        for (int i = 0; i < 200 && !until(); i++)
        {
            Application.DoEvents();
            Thread.Sleep(50);
        }
        return until();
    }
}
