/*
 * Watches keyboard messages for every window of the program by registering itself as a message
 * filter when constructed and removing itself on dispose. Each key-down, key-up or system-key
 * message is turned into a virtual code and a state and raised through KeyboardPressed. Alt state
 * is carried between messages in a field.
 */
namespace RiskManagement.DesktopUI.Hooks;

/// <summary>
/// Перехватывает нажатия клавиш во всех окнах программы.
/// Низкоуровневых хуков Windows под Mono нет, поэтому сообщения клавиатуры читаются фильтром сообщений программы
/// и передаются с кодами и состояниями низкоуровневого хука (левые Ctrl/Shift/Alt — 162/160/164).
/// </summary>
public class GlobalKeyboardHook : IMessageFilter, IDisposable
{
    private const int WM_KEYDOWN = 0x100;
    private const int WM_KEYUP = 0x101;
    private const int WM_SYSKEYDOWN = 0x104;
    private const int WM_SYSKEYUP = 0x105;

    private const int VK_SHIFT = 16;
    private const int VK_CONTROL = 17;
    private const int VK_MENU = 18;
    private const int VK_LSHIFT = 160;
    private const int VK_LCONTROL = 162;
    private const int VK_LMENU = 164;

    /// <summary>
    /// Set only by Alt messages, so it keeps its value across the key messages that arrive between
    /// an Alt press and its release.
    /// </summary>
    private bool _altDown;
    private bool _disposed;

    public enum KeyboardState
    {
        KeyDown = WM_KEYDOWN,
        KeyUp = WM_KEYUP,
        SysKeyDown = WM_SYSKEYDOWN,
        SysKeyUp = WM_SYSKEYUP
    }

    public event EventHandler<GlobalKeyboardHookEventArgs> KeyboardPressed;

    public GlobalKeyboardHook()
    {
        System.Windows.Forms.Application.AddMessageFilter(this);
    }

    /// <summary>
    /// Returns false on every path, so each message is still delivered to its window; the filter
    /// only observes.
    /// </summary>
    public bool PreFilterMessage(ref Message m)
    {
        if (m.Msg != WM_KEYDOWN && m.Msg != WM_KEYUP && m.Msg != WM_SYSKEYDOWN && m.Msg != WM_SYSKEYUP)
            return false;

        var virtualCode = (int)m.WParam.ToInt64();
        var state = (KeyboardState)m.Msg;

        // For example, Alt is pressed (system key-down sets the flag), then another key is
        // released as a plain key-up. That key-up is reported as SysKeyUp. An Alt release clears
        // the flag.
        if (virtualCode is VK_MENU or VK_LMENU)
            _altDown = state is KeyboardState.KeyDown or KeyboardState.SysKeyDown;
        else if (state == KeyboardState.KeyUp && _altDown)
            state = KeyboardState.SysKeyUp; // клавиша, отпущенная при зажатом Alt

        // Generic Ctrl, Shift and Alt codes (17, 16, 18) are reported as 162, 160 and 164; every
        // other code passes through unchanged.
        virtualCode = virtualCode switch
        {
            VK_CONTROL => VK_LCONTROL,
            VK_SHIFT => VK_LSHIFT,
            VK_MENU => VK_LMENU,
            _ => virtualCode
        };

        KeyboardPressed?.Invoke(this, new GlobalKeyboardHookEventArgs(new LowLevelKeyboardInputEvent { VirtualCode = virtualCode }, state));

        return false;
    }

    public void Dispose()
    {
        // A second call returns early and does not remove the filter again.
        if (_disposed)
            return;

        System.Windows.Forms.Application.RemoveMessageFilter(this);
        _disposed = true;
    }

    public struct LowLevelKeyboardInputEvent
    {
        /// <summary> Код виртуальной клавиши. </summary>
        public int VirtualCode;
    }
}

public class GlobalKeyboardHookEventArgs : EventArgs
{
    public GlobalKeyboardHook.KeyboardState KeyboardState { get; }
    public GlobalKeyboardHook.LowLevelKeyboardInputEvent KeyboardData { get; }

    public GlobalKeyboardHookEventArgs(GlobalKeyboardHook.LowLevelKeyboardInputEvent keyboardData, GlobalKeyboardHook.KeyboardState keyboardState)
    {
        KeyboardData = keyboardData;
        KeyboardState = keyboardState;
    }
}
