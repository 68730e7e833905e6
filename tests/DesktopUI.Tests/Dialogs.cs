namespace DesktopUI.Tests;

using System.Reflection;

/// <summary>
/// Отвечает на модальные окна программы так, как это сделал бы пользователь: таймер на потоке UI находит открытое окно
/// (сообщение Mono - это форма MessageBoxForm) и нажимает его кнопку или заполняет его.
/// </summary>
internal static class Dialogs
{
    /// <summary> Отвечает на каждое следующее сообщение кнопкой answer ("Yes", "No", "OK", "Cancel"); тексты сообщений - в список. </summary>
    public static System.Windows.Forms.Timer AnswerMessages(string answer, List<string> texts)
    {
        // The private message-box type and its text field are looked up once, before the timer
        // starts, so each tick only reads the field.
        var field = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)!
            .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)!;
        return Every(() =>
        {
            // The open forms are copied first, because clicking a button closes the box and
            // changes the open-forms collection while it is being walked.
            foreach (var box in OpenForms().Where(o => o.GetType().Name == "MessageBoxForm" && o.Visible))
            {
                texts.Add((string)field.GetValue(box));
                // First throws if the box has no button with exactly this text, which fails the
                // tick instead of leaving the box open.
                box.Controls.OfType<Button>().First(o => o.Text == answer).PerformClick();
            }
        });
    }

    /// <summary> Когда откроется окно типа T, выполняет с ним fill (который и закрывает его); один раз. </summary>
    public static System.Windows.Forms.Timer OnForm<T>(Action<T> fill) where T : Form
    {
        // The variable is declared before the lambda so the lambda can stop its own timer.
        System.Windows.Forms.Timer timer = null!;
        timer = Every(() =>
        {
            var form = OpenForms().OfType<T>().FirstOrDefault(o => o.Visible);
            if (form == null) return;
            // The timer is stopped before fill, so fill runs once even if it opens a modal window
            // whose message loop keeps ticking timers.
            timer.Stop();
            fill(form);
        });
        return timer;
    }

    /// <summary>
    /// A snapshot, so callers may close forms while iterating.
    /// </summary>
    private static IEnumerable<Form> OpenForms() => System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray();

    private static System.Windows.Forms.Timer Every(Action action)
    {
        // A WinForms timer ticks on the UI thread, including inside a modal dialog's message loop,
        // which is how it reaches a window that blocks the test.
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (_, _) => action();
        timer.Start();
        return timer;
    }
}
