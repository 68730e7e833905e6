/*
 * A directory item that also carries an optional, nullable text description.
 */
namespace RiskManagement.Entities.Interfaces;

public interface IDescribedDirectory : IDirectoryItem
{
    string? Description { get; set; }
}
