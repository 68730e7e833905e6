/*
 * Editable copy of a ProfStandardCode entry. ToString gives 'Value: Description' and ends in ': '
 * when Description is null; equality and hashing use Value only.
 */
namespace RiskManagement.Entities.Company.Wrappers;

using Interfaces;

public class ProfStandardCodeWrapper : IDirectoryItem
{
    #region Core

    public ulong Id { get; set; }

    public string Value { get; set; } = null!;

    public string? Description { get; set; }
    #endregion

    public override string ToString() => Value + ": " + Description;

    public override bool Equals(object obj)
    {
        if (!(obj is ProfStandardCodeWrapper model)) return false;

        return model.Value == Value;
    }

    public override int GetHashCode() => System.HashCode.Combine(Value);
}
