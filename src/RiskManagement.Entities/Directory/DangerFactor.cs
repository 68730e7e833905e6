/*
 * Directory entry for a danger factor, linked to dangers and to its own danger sources; ToString
 * appends the source count only when at least one source is linked.
 */
namespace RiskManagement.Entities.Directory;

using System.Collections.Generic;
using System.Linq;
using Interfaces;

public class DangerFactor : Directory, IDirectoryItem
{
    public override string ToString() => Value + (DangerSources.Any() ? $" (источников: {DangerSources.Count})" : string.Empty);

    public virtual IList<DangerSource> DangerSources { get; set; } =
        new List<DangerSource>(0);

    public virtual IList<Danger> Dangers { get; set; } =
        new List<Danger>(0);
}
