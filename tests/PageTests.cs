/*
 * Drives the LinkDeny page through the Shell from the stubs, on Mono's registry and WinForms. Each
 * test sets or removes LinkDeny's key, loads LinkDeny.dll, opens its single registered page and
 * inspects the label and the task buttons. A script named LinkDeny.exe in the temporary folder
 * writes its working directory to a file named started, so a test can tell whether a click
 * launched the manager and from which folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Web.Management.Client.Win32;
using Microsoft.Win32;
using Xunit;

// One class: Mono's WinForms and the registry key bear no parallel tests.
public class PageTests
{
    static readonly string Folder = Path.Combine(Path.GetTempPath(), "linkdeny-" + Guid.NewGuid());

    static PageTests()
    {
        // Points Mono's registry at a folder inside this test's temporary folder, so the keys the
        // tests write stay out of any shared registry.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "registry"));
        Directory.CreateDirectory(Folder);
        // The script writes pwd to a relative path, so started lands in whatever folder the
        // manager was launched from.
        File.WriteAllText(Path.Combine(Folder, "LinkDeny.exe"), "#!/bin/sh\npwd > started\n");
        Run("chmod", "+x LinkDeny.exe").WaitForExit();
    }

    static Process Run(string file, string arguments)
    {
        return Process.Start(new ProcessStartInfo(file, arguments) { WorkingDirectory = Folder, UseShellExecute = false });
    }

    // Opens the page as the stand-in IIS Manager does, with or without LinkDeny's key.
    static Form Open(bool installed)
    {
        // The false argument means no exception when the key is absent, so each test starts from a
        // known state.
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Melvevio\LinkDeny", false);
        if (installed)
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Melvevio\LinkDeny").SetValue("ProgFiles", Folder);
        Shell shell = new Shell();
        shell.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LinkDeny.dll"));
        Form form = Shell.Open(Assert.Single(shell.Pages));
        form.Show();
        return form;
    }

    [Fact]
    public void InstalledPageStartsTheManagerFromItsFolder()
    {
        Form form = Open(true);
        // Shell.Open adds the page first and the task panel second, so Controls[0] is the page and
        // Controls[1] holds the buttons.
        Assert.Equal("LinkDeny 2.0.0.0 is installed in " + Folder, form.Controls[0].Controls[0].Text);
        Button task = (Button)Assert.Single(form.Controls[1].Controls);
        Assert.Equal("Open LinkDeny Manager...", task.Text);
        task.PerformClick();
        string started = Path.Combine(Folder, "started");
        // The launched script runs on its own, so this waits up to 100 polls of 50 ms, about five
        // seconds, for its file.
        for (int i = 0; i < 100 && !File.Exists(started); i++)
            Thread.Sleep(50);
        Assert.Equal(Folder, File.ReadAllText(started).Trim());
        // Removing started keeps the check for its absence in
        // RunningManagerIsBroughtForwardNotStarted meaningful.
        File.Delete(started);
    }

    [Fact]
    public void MissingKeyShowsNotInstalledAndNoTask()
    {
        Form form = Open(false);
        Assert.Equal("LinkDeny 2.0.0.0 is not installed.", form.Controls[0].Controls[0].Text);
        Assert.Empty(form.Controls[1].Controls);
    }

    [Fact]
    public void RunningManagerIsBroughtForwardNotStarted()
    {
        Form form = Open(true);
        // A copy of sleep named LinkDeny runs in the background for 60 seconds, so a process of
        // that name is running when the task is clicked.
        Run("sh", "-c \"cp /bin/sleep LinkDeny; ./LinkDeny 60 &\"");
        Process[] running = null;
        for (int i = 0; i < 100 && (running = Process.GetProcessesByName("LinkDeny")).Length == 0; i++)
            Thread.Sleep(50);
        try
        {
            ((Button)form.Controls[1].Controls[0]).PerformClick();
            Thread.Sleep(1000);
            Assert.False(File.Exists(Path.Combine(Folder, "started")));
        }
        finally
        {
            // Ends the sleeping copy even when an assertion fails.
            running[0].Kill();
        }
    }
}
