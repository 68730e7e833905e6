/*
 * Directory entry for a danger with a category, an archive flag and many-to-many lists of the
 * factors, sources, consequences, exposures, frequencies, estimate objects, measures and
 * ProfStandardCode entries linked to it. ToString and FromString share the same 'Name: Category'
 * text form.
 */
namespace RiskManagement.Entities.Directory;

using System.Collections.Generic;
using System.Text.RegularExpressions;

public class Danger
{
    public ulong Id { get; set; }

    public string Name { get; set; } = null!;

    public string Category { get; set; } = null!;

    public bool IsArchived { get; set; }

    public override string ToString() =>
        !string.IsNullOrWhiteSpace(Name)
            ? Name + ": " + Category
            : string.Empty;

    /// <summary>
    /// Compares by Id only, unlike Directory entries, which also compare Value.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is Danger model)) return false;

        return model.Id == Id;
    }

    public override int GetHashCode() => Id.GetHashCode();

    /// <summary>
    /// Returns null for null, empty or whitespace input. On a match the greedy first group takes
    /// everything up to the last ': ', so 'A: B: C' gives ('A: B', 'C').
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

    public virtual IList<ProfStandardCode> ProfStandardCodes { get; set; } =
        new List<ProfStandardCode>(0);

    public virtual IList<DangerFactor> DangerFactors { get; set; } =
        new List<DangerFactor>(0);

    public virtual IList<DangerSource> DangerSources { get; set; } =
        new List<DangerSource>(0);

    public virtual IList<Consequence> Consequences { get; set; } =
        new List<Consequence>(0);

    public virtual IList<Exposure> Exposures { get; set; } =
        new List<Exposure>(0);

    public virtual IList<Frequency> Frequencies { get; set; } =
        new List<Frequency>(0);

    public virtual IList<EstimateObject> EstimateObjects { get; set; } =
        new List<EstimateObject>(0);

    public virtual IList<Measure> Measures { get; set; } =
        new List<Measure>(0);
}
