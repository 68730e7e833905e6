/*
 * Editable copy of an Equipment entry; it has no Equals override, so instances compare by
 * reference.
 */
namespace RiskManagement.Entities.Company.Wrappers;

using Interfaces;

public class EquipmentWrapper : IDirectoryItem
{
    public ulong Id { get; set; }

    public string Value { get; set; } = null!;

    public override string ToString() => Value ?? string.Empty;
}
