/*
 * A department holds named workplaces and compares by Id only, taking its hash from the same Id.
 */
namespace RiskManagement.Entities.Company;

using System.Collections.Generic;

public class Department
{
    public ulong Id { get; set; }

    public string Name { get; set; } = null!;

    public string? Address { get; set; }

    public string? Note { get; set; }

    public virtual IList<Workplace> Workplaces { get; set; } = new List<Workplace>();

    /// <summary>
    /// Two unsaved instances that both still have Id 0 compare equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is Department model)) return false;

        return model.Id == Id;
    }

    public override int GetHashCode() => Id.GetHashCode();

    public override string ToString() => Name;
}
