namespace RiskManagement.Entities.Company.Wrappers;

using Interfaces;

/// <summary>
/// Editable copy of an Exposure entry with its factor, printed as 'Value: Factor'. Equality and
/// hashing use Value only and ignore both Id and Factor.
/// </summary>
public class ExposureWrapper : IDirectoryItem
{
    #region Core

    public ulong Id { get; set; }

    public string Value { get; set; } = null!;

    public double Factor { get; set; }
    #endregion

    public override string ToString() => $"{Value}: {Factor}";

    public override bool Equals(object obj)
    {
        if (!(obj is ExposureWrapper model)) return false;

        return model.Value == Value;
    }

    public override int GetHashCode() => System.HashCode.Combine(Value);
}
