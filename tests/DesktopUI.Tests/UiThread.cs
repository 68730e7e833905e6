/*
 * Runs every test's UI steps on one long-lived STA thread that owns a host form and its message
 * loop. Run marshals a test there with Invoke, clears the host's controls afterwards and rethrows
 * any failure on the caller.
 */
using System.Runtime.ExceptionServices;

namespace DesktopUI.Tests;

/// <summary> Mono's WinForms wants every form of the run on one thread: tests run their steps on this one. </summary>
internal static class UiThread
{
    private static readonly Lazy<Form> Host = new(Start);

    private static Form Start()
    {
        Form form = null;
        var ready = new ManualResetEventSlim();
        var thread = new Thread(() =>
        {
            form = new Form { Text = "tests", Width = 800, Height = 600 };
            // Waiting for Shown ensures the form's handle exists before the first Invoke.
            form.Shown += (_, _) => ready.Set();
            System.Windows.Forms.Application.Run(form);
        }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        ready.Wait();
        return form;
    }

    public static void Run(Action<Form> test)
    {
        var form = Host.Value;
        Exception error = null;
        // The exception is caught on the UI thread and rethrown here through
        // ExceptionDispatchInfo, which keeps its original stack trace.
        form.Invoke(new Action(() =>
        {
            try { test(form); }
            catch (Exception e) { error = e; }
            finally { form.Controls.Clear(); }
        }));
        if (error != null)
            ExceptionDispatchInfo.Capture(error).Throw();
    }

    public static void Pump(int milliseconds = 150)
    {
        var end = DateTime.Now.AddMilliseconds(milliseconds);
        while (DateTime.Now < end)
        {
            System.Windows.Forms.Application.DoEvents();
            Thread.Sleep(10);
        }
    }
}
