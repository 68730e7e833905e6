/*
 * Editable copy of a DangerFactor that holds its danger sources as wrappers; equality and hashing
 * use Value only.
 */
namespace RiskManagement.Entities.Company.Wrappers;

using System.Collections.Generic;
using System.Linq;
using Interfaces;

public class DangerFactorWrapper : IDirectoryItem
{
    #region Core

    public ulong Id { get; set; }

    public string Value { get; set; } = null!;
    #endregion

    /// <summary>
    /// Appends the source count only when DangerSources is non-empty, so Value 'Noise' with two
    /// sources gives 'Noise (источников: 2)'.
    /// </summary>
    public override string ToString() => Value + (DangerSources.Any() ? $" (источников: {DangerSources.Count})" : string.Empty);

    public override bool Equals(object obj)
    {
        if (!(obj is DangerFactorWrapper model)) return false;

        return model.Value == Value;
    }

    public override int GetHashCode() => System.HashCode.Combine(Value);

    public List<DangerSourceWrapper> DangerSources { get; set; } = new List<DangerSourceWrapper>();
}
