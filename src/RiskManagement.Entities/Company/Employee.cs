/*
 * An employee belongs to one company and reaches commissions through CommissionMember rows;
 * ToString shows the name followed by the post in parentheses, as 'Name (Post)'.
 */
namespace RiskManagement.Entities.Company;

using System.Collections.Generic;

public class Employee
{
    public ulong Id { get; set; }

    public string Name { get; set; } = null!;

    public string Post { get; set; } = null!;

    public virtual IList<CommissionMember> CommissionMembership { get; set; } = new List<CommissionMember>(0);

    public virtual Company Company { get; set; } = null!;

    public override string ToString() => Name + " (" + Post + ")";
}
