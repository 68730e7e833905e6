/*
 * Every property read calls Blank, which allocates a new 16×16 bitmap, so each access yields a
 * distinct instance that the caller owns and may dispose. No two properties, and no two reads of
 * one property, share a bitmap.
 */
namespace RiskManagement.DesktopUI.Properties;

/// <summary> Изображения программы: пустые заготовки нужного размера (рисунков в исходниках нет). </summary>
internal static class Resources
{
    private const int ICON_SIZE = 16;

    internal static Bitmap archive => Blank();
    internal static Bitmap restore => Blank();
    internal static Bitmap hide => Blank();
    internal static Bitmap show => Blank();
    internal static Bitmap left_arrow => Blank();
    internal static Bitmap delete => Blank();
    internal static Bitmap add_bw => Blank();
    internal static Bitmap mark => Blank();
    internal static Bitmap up_arrow => Blank();
    internal static Bitmap down_arrow => Blank();

    internal static Bitmap company => Blank();
    internal static Bitmap department => Blank();
    internal static Bitmap workplace => Blank();
    internal static Bitmap danger => Blank();
    internal static Bitmap busy => Blank();

    private static Bitmap Blank() => new Bitmap(ICON_SIZE, ICON_SIZE);
}
