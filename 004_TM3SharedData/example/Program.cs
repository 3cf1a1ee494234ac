using System;
using System.Windows.Forms;

// The host's part: a query window on TM3SharedData's editor services and ExecuteHelper.
// Run from the repository root, where the sample query's path starts:
// MONO_IOMAP=all mono 004_TM3SharedData/example/bin/Debug/net48/TM3SharedData.Example.exe 004_TM3SharedData/example/sample.tmq
static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        Application.EnableVisualStyles();
        Application.Run(new QueryForm(args.Length > 0 ? args[0] : null));
    }
}
