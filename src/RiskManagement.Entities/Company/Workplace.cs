/*
 * A workplace lists its dangers and equipment as wrapper copies of directory entries, links to one
 * directory ProfStandardCode, counts its employees and compares by Id only.
 */
namespace RiskManagement.Entities.Company;

using System.Collections.Generic;
using Directory;
using Wrappers;

public class Workplace
{
    public ulong Id { get; set; }

    public string Name { get; set; } = null!;

    public string Code { get; set; } = null!;

    public string? ClassifierCode { get; set; }

    public virtual IList<DangerWrapper> Dangers { get; set; } = new List<DangerWrapper>();

    public virtual IList<EquipmentWrapper> Equipment { get; set; } = new List<EquipmentWrapper>();

    public ProfStandardCode ProfStandardCode { get; set; } = null!;

    public uint EmployeeCount { get; set; }

    /// <summary>
    /// Only Id is compared, so two copies of the same stored workplace with different names still
    /// count as equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is Workplace model)) return false;

        return model.Id == Id;
    }

    public override int GetHashCode() => Id.GetHashCode();

    public override string ToString() => Name;
}
