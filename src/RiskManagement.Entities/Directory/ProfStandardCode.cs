/*
 * Directory entry for a ProfStandardCode value with an optional description, printed as 'Value:
 * Description' and linked to dangers.
 */
namespace RiskManagement.Entities.Directory;

using System.Collections.Generic;
using System.Text.RegularExpressions;
using Interfaces;

public class ProfStandardCode : Directory, IDescribedDirectory
{
    public string? Description { get; set; }

    public override string ToString() => Value + ": " + Description;

    /// <summary>
    /// Splits at the last ': ' just as Danger.FromString does, so 'X: Y' gives ('X', 'Y'), while
    /// blank input gives null.
    /// </summary>
    public static (string value, string alias)? FromString(string input)
    {
        if (string.IsNullOrWhiteSpace(input))
        {
            return null;
        }

        var regex = new Regex("(.*): (.*)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        var match = regex.Match(input);

        return match.Groups.Count >= 3
            ? (match.Groups[1].Value, match.Groups[2].Value)
            : (((string, string)?)null);
    }

    /// <summary>
    /// Uses the same Id-based hash as Directory, which stays consistent with the inherited Equals
    /// on Id and Value.
    /// </summary>
    public override int GetHashCode() => Id.GetHashCode();

    public virtual IList<Danger> Dangers
    {
        get;
        set;
    } = new List<Danger>(0);
}
