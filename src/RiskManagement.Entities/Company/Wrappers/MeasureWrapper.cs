/*
 * Editable copy of a Measure entry with its alias, periodicity and responsible party. Equality and
 * hashing use Value only, so Alias, Periodicity and Responsible do not affect them.
 */
namespace RiskManagement.Entities.Company.Wrappers;

using Interfaces;

public class MeasureWrapper : IDirectoryItem
{
    public ulong Id { get; set; }

    public string Value { get; set; } = null!;

    public string? Alias { get; set; }

    public string? Periodicity { get; set; }

    public string? Responsible { get; set; }

    public override string ToString() => Value ?? string.Empty;

    public override bool Equals(object obj)
    {
        if (!(obj is MeasureWrapper model)) return false;

        return model.Value == Value;
    }

    public override int GetHashCode() => System.HashCode.Combine(Value);
}
