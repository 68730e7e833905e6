/*
 * Checks the string, path, date and hash helpers on fixed inputs.
 */
using MelviZo.Infrastructure.Common.Extensions;
using MelviZo.Infrastructure.Common.Helpers;
using Xunit;

namespace ReportGeneration.Tests;

public class CommonHelpersTests
{
    [Fact]
    public void Helpers_FormatNamesPathsDatesAndHashes()
    {
        // Each of '-', ':', '/', '?' and '.' becomes '_', while spaces and letters stay.
        Assert.Equal("Карта_оценки _ цех_1_ место 2_docx", "Карта-оценки : цех/1? место 2.docx".GetValidFileName());

        Assert.Equal("Цех", "цех".ToFirstUpper());
        Assert.Equal("цЕХ", "ЦЕХ".ToFirstLower());
        Assert.Equal(" ", " ".ToFirstUpper());
        Assert.Equal("a/b/c.docx", @"a\b/c.docx".UnifyPath());

        Assert.Equal("05.03.2024", new DateTime(2024, 3, 5, 13, 45, 10).ToRusDate());
        Assert.Equal(new DateTime(2024, 3, 5), new DateTime(2024, 3, 5, 13, 45, 10).DropTime());

        // Pins the hash of a fixed password and salt, so any change to the hashing algorithm fails
        // here.
        Assert.Equal("B3D61B7B86177C03EFCD3B9BD118A95E", SecurityHelper.GetPasswordHash("password", "salt"));
        Assert.NotEqual(SecurityHelper.GetPasswordHash("пароль", "salt"), SecurityHelper.GetPasswordHash("секрет", "salt"));
    }
}
