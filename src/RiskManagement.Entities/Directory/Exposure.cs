/*
 * Directory entry with a numeric factor, printed as 'Value: Factor', together with the dangers it
 * is attached to.
 */
namespace RiskManagement.Entities.Directory;

using System.Collections.Generic;
using Interfaces;

public class Exposure : Directory, IFactorDirectory
{
    public double Factor { get; set; }

    public override string ToString() => $"{Value}: {Factor}";

    public virtual IList<Danger> Dangers
    {
        get;
        set;
    } = new List<Danger>(0);
}
