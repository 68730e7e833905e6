/*
 * Offers three Sort overloads for plain, read-only and already-ordered sequences. Each returns an
 * ordered sequence, so callers can chain ThenBy.
 */
namespace RiskManagement.Reporting.Interfaces;

public interface IReportDangerSorter
{
    IOrderedEnumerable<IReportDangerSortBasis> Sort(IOrderedEnumerable<IReportDangerSortBasis> source);

    IOrderedEnumerable<IReportDangerSortBasis> Sort(IEnumerable<IReportDangerSortBasis> source);

    IOrderedEnumerable<IReportDangerSortBasis> Sort(IReadOnlyCollection<IReportDangerSortBasis> source);
}
