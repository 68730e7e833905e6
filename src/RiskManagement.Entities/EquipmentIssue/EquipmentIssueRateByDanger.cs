/*
 * An equipment issue rate tied to a danger, with an optional auxiliary equipment item that has its
 * own rate, unit and note, plus a dotted index number with a normalised form.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using RiskManagement.Entities.Directory;

namespace RiskManagement.Entities.EquipmentIssue;

public class EquipmentIssueRateByDanger
{
    public ulong Id { get; set; }

    public string IndexNumber { get; set; } = null!;

    public uint? Rate { get; set; }

    public string Unit { get; set; } = null!;

    public string Note { get; set; } = null!;

    public virtual Equipment Equipment { get; set; } = null!;

    public virtual ulong EquipmentId { get; set; }

    public uint? AuxRate { get; set; }

    public string AuxUnit { get; set; } = null!;

    public string AuxNote { get; set; } = null!;

    public virtual Equipment AuxEquipment { get; set; } = null!;

    public virtual ulong? AuxEquipmentId { get; set; }

    public virtual Danger Danger { get; set; } = null!;

    public virtual ulong DangerId { get; set; }

    /// <summary>
    /// Computed on the first read and then cached, so later changes to IndexNumber are not
    /// reflected. Each dot-separated part is left-padded with zeros to five characters, so '1.2.10'
    /// becomes '000010000200010'; parts longer than five characters stay whole.
    /// </summary>
    private string _indexNumberNormalized = null!;
    [NotMapped]
    public string IndexNumberNormalized =>
        _indexNumberNormalized ??= string.Join(
            string.Empty,
            IndexNumber.Split('.').Select(o => o.PadLeft(5, '0'))
        );
}
