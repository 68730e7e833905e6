/*
 * Directory entry carrying a numeric factor, printed as 'Value: Factor', and the dangers that use
 * it.
 */
namespace RiskManagement.Entities.Directory;

using System.Collections.Generic;
using Interfaces;

public class Consequence : Directory, IFactorDirectory
{
    public double Factor { get; set; }

    public override string ToString() => $"{Value}: {Factor}";

    public List<Danger> Dangers { get; set; } = new();
}
