/*
 * A company aggregates its departments, employees, commissions and one risk estimate, and exposes
 * its active commission as a computed property. Identity is by Id alone, and GetHashCode uses the
 * same Id as Equals, so hashed collections treat rows with the same Id as one company.
 */
#region

using System.Collections.Generic;

#endregion

namespace RiskManagement.Entities.Company;

using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Estimate;

public class Company
{
    public ulong Id { get; set; }

    public string Name { get; set; } = null!;

    public string? ShortName { get; set; }

    public string? Inn { get; set; }

    public string? Okpo { get; set; }

    public string? Okogu { get; set; }

    public string? Okved { get; set; }

    public string? Okato { get; set; }

    public string? Address { get; set; }

    public string? PhysicalAddress { get; set; }

    public string? ChiefPosition { get; set; }

    public string? ChiefName { get; set; }

    public string? Email { get; set; }

    public string? Note { get; set; }

    public virtual IList<Department> Departments { get; set; } = new List<Department>(0);

    public virtual IList<Employee> Employees { get; set; } = new List<Employee>(0);

    public virtual IList<Commission> Commissions { get; set; } = new List<Commission>(0);

    public CompanyRiskEstimate RiskEstimate { get; set; } = null!;

    /// <summary>
    /// Not stored; returns the first commission with Active set, in list order, or null when none
    /// is active.
    /// </summary>
    [NotMapped]
    public Commission ActiveCommission => Commissions.FirstOrDefault(o => o.Active);

    /// <summary>
    /// Any argument that is not a Company, including null, gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is Company model)) return false;

        return model.Id == Id;
    }

    public override int GetHashCode() => Id.GetHashCode();

    public override string ToString() => Name;
}
