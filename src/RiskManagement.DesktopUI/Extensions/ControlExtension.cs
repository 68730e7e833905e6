/*
 * Flashes a control's background gold a given number of times, using a WinForms timer that stops
 * and disposes itself once done.
 */
namespace RiskManagement.DesktopUI.Extensions;

public static class ControlExtension
{
    /// <summary> Привлекает внимание к элементу, несколько раз подсвечивая его фон. </summary>
    public static void Blink(this Control control, int times = 3)
    {
        var normalColor = control.BackColor;
        // Each blink takes two ticks. With times = 3 there are 6 ticks of 150 ms; the counts 5, 3
        // and 1 after decrement show gold, and the final tick at 0 restores the original colour.
        var ticks = times * 2;
        var timer = new System.Windows.Forms.Timer { Interval = 150 };

        timer.Tick += (_, _) =>
        {
            ticks--;
            // If the control has been disposed, the timer keeps running to the end but no longer
            // touches it.
            if (!control.IsDisposed)
                control.BackColor = ticks % 2 == 1 ? Color.Gold : normalColor;

            if (ticks > 0)
                return;

            timer.Stop();
            timer.Dispose();
        };
        timer.Start();
    }
}
