namespace RiskManagement.DesktopUI.Properties;

/// <summary>
/// Изображения программы (рисунков в исходниках нет): значки дерева организаций и кнопок комиссий - знаки, нарисованные
/// здесь же, остальные - пустые заготовки нужного размера.
/// </summary>
internal static class Resources
{
    private const int ICON_SIZE = 16;

    internal static Bitmap archive => Blank();
    internal static Bitmap restore => Blank();
    internal static Bitmap hide => Blank();
    internal static Bitmap show => Blank();
    internal static Bitmap left_arrow => Sign("←", Color.Black);
    internal static Bitmap delete => Sign("✕", Color.Firebrick);
    internal static Bitmap add_bw => Sign("+", Color.Black);
    internal static Bitmap mark => Sign("✓", Color.SeaGreen);
    internal static Bitmap up_arrow => Sign("↑", Color.Black);
    internal static Bitmap down_arrow => Sign("↓", Color.Black);

    internal static Bitmap company => Sign("О", Color.White, Color.SteelBlue);
    internal static Bitmap department => Sign("П", Color.White, Color.SeaGreen);
    internal static Bitmap workplace => Sign("Р", Color.White, Color.DarkOrange);
    internal static Bitmap danger => Sign("!", Color.White, Color.Firebrick);
    internal static Bitmap busy => Blank();

    private static Bitmap Blank() => new Bitmap(ICON_SIZE, ICON_SIZE);

    /// <summary> Знак вместо рисунка: символ, при заданном фоне - на цветном круге. </summary>
    private static Bitmap Sign(string text, Color color, Color? background = null)
    {
        var bitmap = Blank();
        using var graphics = Graphics.FromImage(bitmap);
        using var brush = new SolidBrush(color);
        using var font = new Font(FontFamily.GenericSansSerif, background == null ? 12 : 9, FontStyle.Bold, GraphicsUnit.Pixel);
        using var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };

        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        if (background != null)
        {
            using var backgroundBrush = new SolidBrush(background.Value);
            graphics.FillEllipse(backgroundBrush, 0, 0, ICON_SIZE - 1, ICON_SIZE - 1);
        }

        graphics.DrawString(text, font, brush, new RectangleF(0, 0, ICON_SIZE, ICON_SIZE), format);
        return bitmap;
    }
}
