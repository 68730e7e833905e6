/*
 * A directory item that carries a settable numeric multiplier named Factor.
 */
namespace RiskManagement.Entities.Interfaces;

public interface IFactorDirectory : IDirectoryItem
{
    double Factor { get; set; }
}
