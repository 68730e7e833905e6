/*
 * When a company's directory item is edited, its values are copied onto every other wrapper with
 * the same Id found under the company's departments, their workplaces and those workplaces'
 * dangers. Handle filters the call, then picks an overload by the item's runtime wrapper type.
 * Each overload flattens the tree into one sequence, matches entries by Id, skips the edited
 * object itself, and overwrites the fields that kind of item carries. Nothing is returned; the
 * company's objects are changed in place.
 */
using System.Linq;
using RiskManagement.Application.Implementation.Enums;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Entities.Interfaces;

namespace RiskManagement.Application.Implementation.Services.DirectoryItemChangeHandlers;

public class CompanyDirectoryItemChangeHandler
{
    /// <summary>
    /// Обрабатывает измененный в справочниках компании элемент справочника и обновляет связанный показатель.
    /// </summary>
    /// <param name="company">Компания, в которой находится данный показатель.</param>
    /// <param name="item">Измененный элемент справочника.</param>
    /// <param name="changeType">Тип внесенного в справочник изменения.</param>
    public void Handle(Company? company, IDirectoryItem item, DirectoryItemChangeType changeType)
    {
        // Only edits are propagated: any other change type, or a missing company, leaves the tree
        // untouched.
        if (company is null || changeType != DirectoryItemChangeType.Edit)
            return;

        // An item whose runtime type matches none of these cases falls through with no effect.
        switch (item)
        {
            case ConsequenceWrapper consequence:
                HandleInternal(company, consequence);
                break;
            
            
            case DangerFactorWrapper dangerFactor:
                HandleInternal(company, dangerFactor);
                break;
            
            case DangerSourceWrapper dangerSource:
                HandleInternal(company, dangerSource);
                break;
            
            case EstimateObjectWrapper estimateObject:
                HandleInternal(company, estimateObject);
                break;
            
            case ExposureWrapper exposure:
                HandleInternal(company, exposure);
                break;
            
            case FrequencyWrapper frequency:
                HandleInternal(company, frequency);
                break;
            
            case MeasureWrapper measure:
                HandleInternal(company, measure);
                break;
        }
    }

    private void HandleInternal(Company company, MeasureWrapper wrapper)
    {
        // For example, if two dangers each hold a measure with Id 5 and one is edited, the other
        // receives its Value, Periodicity and Responsible.
        var wrappers = company.Departments
            .SelectMany(o => o
                .Workplaces
                .SelectMany(p => p
                    .Dangers
                    .SelectMany(q => q.Measures)))
            .Where(o => o.Id == wrapper.Id && o != wrapper);

        // The LINQ query is lazy, so the company tree is read only as this loop enumerates it.
        foreach (var o in wrappers)
        {
            o.Value = wrapper.Value;
            o.Periodicity = wrapper.Periodicity;
            o.Responsible = wrapper.Responsible;
        }
    }
    
    
    private void HandleInternal(Company company, FrequencyWrapper wrapper)
    {
        // Frequencies carry a Value and a Factor, and both are copied.
        var wrappers = company.Departments
            .SelectMany(o => o
                .Workplaces
                .SelectMany(p => p
                    .Dangers
                    .SelectMany(q => q.Frequencies)))
            .Where(o => o.Id == wrapper.Id && o != wrapper);

        foreach (var o in wrappers)
        {
            o.Value = wrapper.Value;
            o.Factor = wrapper.Factor;
        }
    }
    
    
    private void HandleInternal(Company company, ExposureWrapper wrapper)
    {
        // Exposures are matched and copied in the same way as frequencies.
        var wrappers = company.Departments
            .SelectMany(o => o
                .Workplaces
                .SelectMany(p => p
                    .Dangers
                    .SelectMany(q => q.Exposures)))
            .Where(o => o.Id == wrapper.Id && o != wrapper);

        foreach (var o in wrappers)
        {
            o.Value = wrapper.Value;
            o.Factor = wrapper.Factor;
        }
    }


    private void HandleInternal(Company company, EstimateObjectWrapper wrapper)
    {
        // Estimate objects carry only a Value, so nothing else is copied.
        var wrappers = company.Departments
            .SelectMany(o => o
                .Workplaces
                .SelectMany(p => p
                    .Dangers
                    .SelectMany(q => q.EstimateObjects)))
            .Where(o => o.Id == wrapper.Id && o != wrapper);

        foreach (var o in wrappers)
        {
            o.Value = wrapper.Value;
        }
    }


    private void HandleInternal(Company company, DangerSourceWrapper wrapper)
    {
        // Danger sources are held both directly on dangers and under the dangers' factors, so both
        // places are searched. Union uses the default equality comparer to drop duplicates, so an
        // instance found in both lists is updated once.
        var wrappers = company.Departments
            .SelectMany(o => o.Workplaces
                .SelectMany(p => p.Dangers
                    .SelectMany(q => q.DangerSources)))
            .Where(o => o.Id == wrapper.Id && o != wrapper)
            .Union(company.Departments
                .SelectMany(o => o.Workplaces
                    .SelectMany(p => p.Dangers
                        .SelectMany(q => q.DangerFactors
                            .SelectMany(r => r.DangerSources))))
                .Where(o => o.Id == wrapper.Id && o != wrapper));

        foreach (var o in wrappers)
        {
            o.Value = wrapper.Value;
        }
    }

    private void HandleInternal(Company company, DangerFactorWrapper wrapper)
    {
        // Only the factors themselves are updated here; the danger sources nested under them are
        // not.
        var wrappers = company.Departments
            .SelectMany(o => o.Workplaces
                .SelectMany(p => p.Dangers
                    .SelectMany(q => q.DangerFactors)))
            .Where(o => o.Id == wrapper.Id && o != wrapper);

        foreach (var o in wrappers)
        {
            o.Value = wrapper.Value;
        }
    }
    
    private void HandleInternal(Company company, ConsequenceWrapper wrapper)
    {
        // Consequences copy both Value and Factor, the same as frequencies and exposures.
        var wrappers = company.Departments
            .SelectMany(o => o
                .Workplaces
                .SelectMany(p => p
                    .Dangers
                    .SelectMany(q => q.Consequences)))
            .Where(o => o.Id == wrapper.Id && o != wrapper);

        foreach (var o in wrappers)
        {
            o.Value = wrapper.Value;
            o.Factor = wrapper.Factor;
        }
    }
}
