/*
 * Editable copy of a DangerSource entry. ToString returns Value, and Equals and GetHashCode both
 * use Value alone, so two wrappers with different Ids but equal text are equal.
 */
namespace RiskManagement.Entities.Company.Wrappers;

using Interfaces;

public class DangerSourceWrapper : IDirectoryItem
{
    #region Core

    public ulong Id { get; set; }

    public string Value { get; set; } = null!;
    #endregion

    public override string ToString() => Value;

    public override bool Equals(object obj)
    {
        if (!(obj is DangerSourceWrapper model)) return false;

        return model.Value == Value;
    }

    public override int GetHashCode() => System.HashCode.Combine(Value);
}
