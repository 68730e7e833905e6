/*
 * Checks whether a danger and profession standard pair still has linked workplaces, and tracks
 * unlinks until CommitAsync.
 */
namespace RiskManagement.DataAccess.Interfaces;

using RiskManagement.Entities.Directory;

public interface IDirectoryChangeService
{
    bool HasLinkedWorkplaces(Danger danger, ProfStandardCode profStandardCode);

    void TrackProfStandardUnlink(Danger danger, ProfStandardCode profStandardCode);

    Task CommitAsync();
}
