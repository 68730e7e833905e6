/*
 * Directory entry for a measure that adds optional periodicity and responsible-party texts and
 * lists the dangers linked to it.
 */
namespace RiskManagement.Entities.Directory;

using System.Collections.Generic;
using Interfaces;

public class Measure : Directory, IDirectoryItem
{
    public string? Periodicity { get; set; }

    public string? Responsible { get; set; }

    public virtual IList<Danger> Dangers
    {
        get;
        set;
    } = new List<Danger>(0);
}
