/*
 * Separator-line settings: the fill character and an 80-character line width.
 */
namespace MelviZo.Infrastructure.Common
{
    public class Constants
    {
        public const char SEPARATOR_CHAR_APPLICATION = '=';

        public const int SEPARATOR_LINE_LENGTH = 80;
    }
}
