/*
 * Directory entry for a danger source, linked many-to-many to dangers and danger factors and
 * printed as its Value alone.
 */
namespace RiskManagement.Entities.Directory;

using System.Collections.Generic;
using Interfaces;

public class DangerSource : Directory, IDirectoryItem
{
    public override string ToString() => Value;

    public virtual IList<Danger> Dangers { get; set; } =
        new List<Danger>(0);

    public virtual IList<DangerFactor> DangerFactors { get; set; } =
        new List<DangerFactor>(0);
}
