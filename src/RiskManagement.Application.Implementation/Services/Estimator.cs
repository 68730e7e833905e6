/*
 * Turns a company's departments, workplaces and dangers into a risk estimate at two levels: one
 * over the whole company and one per department. Both levels go through the same per-danger
 * routine. That routine checks the workplaces, scores each workplace for a danger, gathers that
 * danger's measures and computes an integral value. It then hands the results to a callback that
 * builds the result type for its level. Missing data either raises an exception or, when
 * skipMinorErrors is set, drops the affected workplace from that danger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RiskManagement.Application.Implementation.Exceptions;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Estimate;
using RiskManagement.Entities.Company.Wrappers;

namespace RiskManagement.Application.Implementation.Services
{
    public class Estimator
    {
        /// <summary>
        /// The shared estimate runs first, so a fatal data error anywhere in the company throws
        /// before any department is estimated.
        /// </summary>
        public CompanyRiskEstimate Estimate(Entities.Company.Company company, bool skipMinorErrors = false)
        {
            return new CompanyRiskEstimate
            {
                SharedDangerRiskEstimates = EstimateShared(company, skipMinorErrors),
                DepartmentRiskEstimates = EstimateByDepartments(company, skipMinorErrors)
            };
        }

        /// <summary>
        /// The injector is called once per danger that still has at least one workplace after
        /// filtering. Its arguments are danger id, danger name, workplace estimates, distinct
        /// measures and integral value.
        /// </summary>
        private void EstimateForEachWorkplace(IReadOnlyCollection<Workplace> workplaces, 
            Action<ulong, string, List<WorkplaceDangerRiskEstimate>, List<MeasureWrapper>, double> injector,
            bool skipMinorErrors = false)
        {
            // Markers are distinct by the (Id, Name) pair. They keep the order in which each
            // danger first appears across the workplaces.
            var dangerMarkers = workplaces
                .SelectMany(o => o.Dangers)
                .Select(o => (o.Id, o.Name))
                .Distinct()
                .ToArray();
            
            if (!dangerMarkers.Any())
            {
                throw new FatalInsufficientDataException("Отсутствуют данные об опасностях");
            }

            // This check covers every workplace passed in, so one workplace with zero employees
            // aborts the whole call.
            if (workplaces.Any(o => o.EmployeeCount == 0))
            {
                throw new FatalInsufficientDataException("Не для всех рабочих мест указано количество сотрудников");
            }

            foreach (var marker in dangerMarkers)
            {
                var filteredWorkplaces = workplaces
                    .Where(o => o.Dangers.Any(p => p.Id == marker.Id))
                    .Where(o =>
                    {
                        // With skipMinorErrors set, a workplace whose danger lacks a frequency, an
                        // exposure or a consequence is silently left out. Without it, the same
                        // workplace reaches the projection below and throws
                        // InsufficientDataException.
                        if (skipMinorErrors)
                        {
                            var danger = o.Dangers.First(p => p.Id == marker.Id);

                            return danger.Frequencies.FirstOrDefault() != null
                                   && danger.Exposures.FirstOrDefault() != null
                                   && danger.Consequences.FirstOrDefault() != null;
                        }

                        return true;
                    });

                // This list is filled as a side effect of the projection. It holds data only once
                // ToList has forced the deferred query, which is why Distinct is applied
                // afterwards.
                var measures = new List<MeasureWrapper>();
                
                var workplaceEstimates = filteredWorkplaces.Select(o =>
                {
                    var danger = o.Dangers.First(p => p.Id == marker.Id);
                        
                    var frequency = danger.Frequencies.FirstOrDefault()
                        ?? throw new InsufficientDataException($"Отсутствуют данные о частоте опасности для рабочего места \"{o.Name}\"");

                    var exposure = danger.Exposures.FirstOrDefault()
                        ?? throw new InsufficientDataException($"Отсутствуют данные о подверженности опасности для рабочего места \"{o.Name}\"");

                    var consequence = danger.Consequences.FirstOrDefault()
                        ?? throw new InsufficientDataException($"Отсутствуют данные о последствиях для рабочего места \"{o.Name}\"");

                    measures.AddRange(danger.Measures);

                    // The score is the product of the first consequence, exposure and frequency
                    // factors. For example, factors 2, 3 and 1 give a Value of 6.
                    return new WorkplaceDangerRiskEstimate
                    {
                        WorkplaceId = o.Id,
                        WorkplaceName = o.Name,
                        EmployeeCount = o.EmployeeCount,
                        Frequency = frequency,
                        Exposure = exposure,
                        Consequence = consequence,
                        Value = consequence.Factor * exposure.Factor * frequency.Factor
                    };
                }).ToList();
                
                // If every workplace was filtered out, the danger is skipped and no estimate is
                // produced for it.
                if (workplaceEstimates.Any())
                {
                    // This divides the sum of the workplace values by the total employee count. It
                    // is not a weighted average. For example, values 6 and 4 with 2 and 3
                    // employees give 10 / 5 = 2.
                    var integralValue = workplaceEstimates.Sum(o => o.Value) / workplaceEstimates.Sum(o => o.EmployeeCount);
                    
                    injector(marker.Id, marker.Name, workplaceEstimates, measures.Distinct().ToList(), integralValue);
                }
            }
        }

        private List<SharedDangerRiskEstimate> EstimateShared(Entities.Company.Company company, bool skipMinorErrors = false)
        {
            // Workplaces from all departments are pooled, so each danger gets a single shared
            // estimate across the company.
            var allWorkplaces = company.Departments.SelectMany(o => o.Workplaces).ToArray();

            var res = new List<SharedDangerRiskEstimate>();
            
            EstimateForEachWorkplace(allWorkplaces, (dangerId, dangerName, estimates, measures, integralValue) =>
            {
                res.Add(new SharedDangerRiskEstimate
                {
                    DangerId = dangerId,
                    DangerName = dangerName,
                    WorkplaceDangerRiskEstimates = estimates,
                    Measures = measures,
                    IntegralValue = integralValue
                });
            }, skipMinorErrors);

            return res;
        }

        private List<DepartmentRiskEstimate> EstimateByDepartments(Entities.Company.Company company, bool skipMinorErrors)
        {
            var departmentEstimates = new List<DepartmentRiskEstimate>();
            
            // Each department is estimated on its own. A department whose workplaces have no
            // dangers, or that has a workplace with zero employees, throws
            // FatalInsufficientDataException for the whole estimate.
            foreach (var department in company.Departments)
            {
                var dangerRiskEstimates = new List<DepartmentDangerRiskEstimate>();
                
                EstimateForEachWorkplace(department.Workplaces.ToArray(), (dangerId, dangerName, estimates, measures, integralValue) =>
                {
                    dangerRiskEstimates.Add(new DepartmentDangerRiskEstimate
                    {
                        DangerId = dangerId,
                        DangerName = dangerName,
                        WorkplaceDangerRiskEstimates = estimates,
                        Measures = measures,
                        IntegralValue = integralValue
                    });
                }, skipMinorErrors);
                
                departmentEstimates.Add(new DepartmentRiskEstimate
                {
                    DepartmentId = department.Id,
                    DepartmentName = department.Name,
                    DangerRiskEstimates = dangerRiskEstimates
                });
            }

            return departmentEstimates;
        }
    }
}
