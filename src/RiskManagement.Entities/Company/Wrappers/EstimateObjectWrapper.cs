/*
 * Editable copy of an EstimateObject entry. ToString turns a null Value into an empty string, and
 * equality and hashing use Value only.
 */
namespace RiskManagement.Entities.Company.Wrappers;

using Interfaces;

public class EstimateObjectWrapper : IDirectoryItem
{
    #region Core

    public ulong Id { get; set; }

    public string Value { get; set; } = null!;
    #endregion

    public override string ToString() => Value ?? string.Empty;

    public override bool Equals(object obj)
    {
        if (!(obj is EstimateObjectWrapper model)) return false;

        return model.Value == Value;
    }

    public override int GetHashCode() => System.HashCode.Combine(Value);
}
