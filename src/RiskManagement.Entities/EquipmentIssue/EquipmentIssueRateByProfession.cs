/*
 * An equipment issue rate tied to a ProfStandardCode, with a dotted index number, an optional
 * rate, its unit and a note; unlike the danger-based rate it has no auxiliary equipment.
 */
using RiskManagement.Entities.Directory;

namespace RiskManagement.Entities.EquipmentIssue;

public class EquipmentIssueRateByProfession
{
    public ulong Id { get; set; }

    public string IndexNumber { get; set; } = null!;

    public uint? Rate { get; set; }

    public string Unit { get; set; } = null!;

    public string Note { get; set; } = null!;

    public virtual Equipment Equipment { get; set; } = null!;

    public virtual ulong EquipmentId { get; set; }

    public virtual ProfStandardCode ProfStandardCode { get; set; } = null!;

    public virtual ulong ProfStandardCodeId { get; set; }
}
