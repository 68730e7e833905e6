/*
 * Directory entry for an estimate object, listing the dangers it is linked to.
 */
namespace RiskManagement.Entities.Directory;

using System.Collections.Generic;
using Interfaces;

public class EstimateObject : Directory, IDirectoryItem
{
    public virtual IList<Danger> Dangers
    {
        get;
        set;
    } = new List<Danger>(0);
}
