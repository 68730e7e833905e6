namespace RiskManagement.DesktopUI.Helpers;

/// <summary>
/// Стандартные окна сообщений программы.
/// </summary>
public static class MessageBoxHelper
{
    /// <summary>
    /// Every message box of the program shares this caption.
    /// </summary>
    private const string CAPTION = @"АРМ ""Безопасность""";

    /// <summary> Задает вопрос; true, если пользователь ответил «Да». </summary>
    public static bool Ask(string message) =>
        MessageBox.Show(message, CAPTION, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;

    /// <summary>
    /// Shows an error with only an OK button; there is no answer to return.
    /// </summary>
    public static void Error(string message) =>
        MessageBox.Show(message, CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);

    /// <summary>
    /// Shows information with only an OK button; it returns no result.
    /// </summary>
    public static void Info(string message) =>
        MessageBox.Show(message, CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
}
