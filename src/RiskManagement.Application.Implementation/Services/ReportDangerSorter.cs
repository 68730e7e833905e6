/*
 * Orders report dangers by Value from highest to lowest, either as the first sort key or as a
 * tie-breaker.
 */
using System.Collections.Generic;
using System.Linq;
using RiskManagement.Reporting.Interfaces;

namespace RiskManagement.Application.Implementation.Services
{
    public class ReportDangerSorter : IReportDangerSorter
    {
        /// <summary>
        /// An already ordered source keeps its existing keys as primary, and Value only breaks ties
        /// within them.
        /// </summary>
        public IOrderedEnumerable<IReportDangerSortBasis> Sort(IOrderedEnumerable<IReportDangerSortBasis> source)
        {
            return source.ThenByDescending(p => p.Value);
        }

        public IOrderedEnumerable<IReportDangerSortBasis> Sort(IEnumerable<IReportDangerSortBasis> source)
        {
            return source.OrderByDescending(p => p.Value);
        }

        public IOrderedEnumerable<IReportDangerSortBasis> Sort(IReadOnlyCollection<IReportDangerSortBasis> source)
        {
            return source.OrderByDescending(p => p.Value);
        }
    }
}
