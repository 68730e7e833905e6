/*
 * Base contract for directory entries: a read-only numeric identifier.
 */
namespace RiskManagement.Entities.Interfaces;

public interface IDirectoryItem
{
    ulong Id { get; }
}
