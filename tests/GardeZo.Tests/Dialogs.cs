using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Message boxes are shown by several tests' code: no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GardeZo.Tests
{
    /// <summary>Under Mono a message box is modal and blocks: this closes each one that an action shows, on any thread.</summary>
    static class Dialogs
    {
        /// <summary>Runs the action and returns the text of every message box it showed, each closed.</summary>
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
    }
}
