/*
 * A commission belongs to one company, has an Employee as chairman and holds its members through
 * CommissionMember rows.
 */
namespace RiskManagement.Entities.Company;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

public class Commission
{
    #region Core

    public ulong Id { get; set; }

    public DateTime CreatedAt { get; set; }

    public string Name { get; set; } = null!;

    public bool Active { get; set; }
    #endregion

    public Employee Chairman { get; set; } = null!;

    public virtual Company Company { get; set; } = null!;

    public virtual IList<CommissionMember> Members { get; set; } = new List<CommissionMember>(0);

    /// <summary>
    /// Not stored; each read sorts Members by OrderNumber into a new array, and ties keep list
    /// order because OrderBy is stable.
    /// </summary>
    [NotMapped]
    public IReadOnlyCollection<CommissionMember> OrderedMembers => Members.OrderBy(o => o.OrderNumber).ToArray();

    /// <summary>
    /// Active commissions get a leading '&gt; ', and the creation date is shown as day.month.year.
    /// </summary>
    public override string ToString() => $"{(Active ? "> " : string.Empty)}{Name} ({CreatedAt:dd.MM.yyyy})";
}
