/*
 * Join row placing one employee on one commission, with a foreign key id beside each navigation;
 * OrderNumber sets the member's place in Commission.OrderedMembers.
 */
namespace RiskManagement.Entities.Company;

public class CommissionMember
{
    #region Core
    public ulong Id { get; set; }
    #endregion

    public virtual Employee Employee { get; set; } = null!;

    public ulong EmployeeId { get; set; }

    public virtual Commission Commission { get; set; } = null!;

    public ulong CommissionId { get; set; }

    public int OrderNumber { get; set; }
}
