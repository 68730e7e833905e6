/*
 * Groups a company's risk estimate under one commission, holding lists of shared-danger and
 * per-department estimates.
 */
namespace RiskManagement.Entities.Company.Estimate;

using System;
using System.Collections.Generic;

public class CompanyRiskEstimate
{
    public ulong Id { get; set; }

    /// <summary>
    /// Set to the local clock time when the object is constructed.
    /// </summary>
    public DateTime Created { get; set; } = DateTime.Now;

    public virtual Commission Commission { get; set; } = null!;

    public IList<SharedDangerRiskEstimate> SharedDangerRiskEstimates { get; set; } = new List<SharedDangerRiskEstimate>();

    public IList<DepartmentRiskEstimate> DepartmentRiskEstimates { get; set; } = new List<DepartmentRiskEstimate>();
}
