/*
 * Editable copy of a Danger together with all its linked directory entries, each held as a wrapper
 * list; Profile maps it to and from Danger. Unlike the other wrappers it compares by Id rather
 * than by text, and builds its hash from that same Id.
 */
namespace RiskManagement.Entities.Company.Wrappers;

using System.Collections.Generic;
using Interfaces;

public class DangerWrapper : IDirectoryItem
{
    public ulong Id { get; set; }

    public string Name { get; set; } = null!;

    public string Category { get; set; } = null!;

    public List<ProfStandardCodeWrapper> ProfStandardCodes { get; set; } = new();

    public List<DangerFactorWrapper> DangerFactors { get; set; } = new();

    public List<DangerSourceWrapper> DangerSources { get; set; } = new();

    public List<ConsequenceWrapper> Consequences { get; set; } = new();

    public List<ExposureWrapper> Exposures { get; set; } = new();

    public List<FrequencyWrapper> Frequencies { get; set; } = new();

    public List<EstimateObjectWrapper> EstimateObjects { get; set; } = new();

    public List<MeasureWrapper> Measures { get; set; } = new();

    /// <summary>
    /// A blank or whitespace Name gives an empty string whatever the Category; otherwise the result
    /// is 'Name: Category', the form that Danger.FromString splits back apart.
    /// </summary>
    public override string ToString() =>
        !string.IsNullOrWhiteSpace(Name)
            ? Name + ": " + Category
            : string.Empty;

    public override bool Equals(object obj)
    {
        if (!(obj is DangerWrapper model)) return false;

        return model.Id == Id;
    }

    public override int GetHashCode() => System.HashCode.Combine(Id);
}
