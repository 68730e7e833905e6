/*
 * Round-trips a company graph through the repositories on a fresh database from Db. NewCompany
 * builds a company with employees, an active commission, a stored risk estimate and two
 * departments. One department has a workplace holding a danger with a factor, a source, a measure
 * and equipment. The first test saves, loads, edits, searches and deletes the whole company. The
 * second deletes a workplace, a department and an employee through their own repositories and
 * checks what remains.
 */
using Microsoft.Extensions.DependencyInjection;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Estimate;
using RiskManagement.Entities.Company.Wrappers;
using Xunit;

namespace DataAccess.Tests;

public class CompanyTests
{
    private static Company NewCompany()
    {
        // The chairman and both members are also among the company's four employees, so the
        // commission refers to the same objects that are saved with the company.
        var chairman = new Employee { Name = "Иванов И.И.", Post = "Директор" };
        var first = new Employee { Name = "Петров П.П.", Post = "Инженер" };
        var second = new Employee { Name = "Сидоров С.С.", Post = "Мастер" };
        var company = new Company
        {
            Name = "ООО Ромашка",
            ShortName = "РМШ",
            Employees = { chairman, first, second, new Employee { Name = "Кузнецов К.К.", Post = "Токарь" } },
            RiskEstimate = new CompanyRiskEstimate
            {
                SharedDangerRiskEstimates = { new SharedDangerRiskEstimate { DangerId = 5, DangerName = "Шум", IntegralValue = 2.5 } }
            }
        };
        company.Departments.Add(new Department
        {
            Name = "Цех 1",
            Workplaces =
            {
                new Workplace
                {
                    Name = "Токарь",
                    Code = "01",
                    EmployeeCount = 3,
                    Dangers =
                    {
                        new DangerWrapper
                        {
                            Id = 5, Name = "Шум", Category = "Физические",
                            DangerFactors = { new DangerFactorWrapper { Id = 2, Value = "Станок", DangerSources = { new DangerSourceWrapper { Id = 3, Value = "Двигатель" } } } },
                            Measures = { new MeasureWrapper { Id = 1, Value = "Применение СИЗ", Alias = "use_protective_equipment" } }
                        }
                    },
                    Equipment = { new EquipmentWrapper { Id = 7, Value = "Беруши" } }
                },
                new Workplace { Name = "Слесарь", Code = "02" }
            }
        });
        company.Departments.Add(new Department { Name = "Склад", Workplaces = { new Workplace { Name = "Кладовщик" } } }); // код еще не заполнен, как у нового рабочего места
        // Members are added in reverse of their OrderNumber, and after loading, OrderedMembers is
        // expected to sort them by it. Active is set so this commission is the one returned as
        // ActiveCommission.
        company.Commissions.Add(new Commission
        {
            Name = "Комиссия",
            Active = true,
            CreatedAt = new DateTime(2024, 6, 1),
            Chairman = chairman,
            Members = { new CommissionMember { Employee = second, OrderNumber = 2 }, new CommissionMember { Employee = first, OrderNumber = 1 } }
        });
        return company;
    }

    [Fact]
    public async Task CompanyIsSavedLoadedWholeChangedSuggestedAndDeleted()
    {
        var repository = Db.NewProvider().GetRequiredService<ISearchableRepository<Company>>();
        var company = NewCompany();
        await repository.SaveAsync(company);

        // GetAsync must return the nested graph: the danger's factor, source, measure alias and
        // equipment are all read from the loaded object.
        var loaded = await repository.GetAsync(company.Id);
        var workplace = loaded.Departments.Single(o => o.Name == "Цех 1").Workplaces.Single(o => o.Code == "01");
        var danger = Assert.Single(workplace.Dangers);
        Assert.Equal(("Шум", "Станок", "Двигатель", "use_protective_equipment"),
            (danger.Name, danger.DangerFactors[0].Value, danger.DangerFactors[0].DangerSources[0].Value, danger.Measures[0].Alias));
        Assert.Equal("Беруши", Assert.Single(workplace.Equipment).Value);
        // There are three workplaces: two in the first department and one in the second.
        Assert.Equal(3, loaded.Departments.SelectMany(o => o.Workplaces).Count());
        Assert.Equal(4, loaded.Employees.Count);
        Assert.Equal("Иванов И.И.", loaded.ActiveCommission.Chairman.Name);
        Assert.Equal(new[] { "Петров П.П.", "Сидоров С.С." }, loaded.ActiveCommission.OrderedMembers.Select(o => o.Employee.Name));
        Assert.Equal("Шум", Assert.Single(loaded.RiskEstimate.SharedDangerRiskEstimates).DangerName);

        // Changes to the loaded graph are saved by passing it back to SaveAsync. These include a
        // cleared danger list and a new department without workplaces.
        loaded.Name = "ООО Лютик";
        workplace.Name = "Фрезеровщик";
        workplace.Dangers.Clear();
        loaded.Departments.Add(new Department { Name = "Цех 2" });
        await repository.SaveAsync(loaded);

        // GetAll still returns one company, so saving the loaded instance updated it instead of
        // adding a copy.
        var changed = Assert.Single(repository.GetAll());
        Assert.Equal("ООО Лютик", changed.Name);
        Assert.Equal(new[] { "Склад", "Цех 1", "Цех 2" }, changed.Departments.Select(o => o.Name).OrderBy(o => o));
        var changedWorkplace = changed.Departments.SelectMany(o => o.Workplaces).Single(o => o.Code == "01");
        Assert.Equal("Фрезеровщик", changedWorkplace.Name);
        Assert.Empty(changedWorkplace.Dangers);

        // Suggest matches the new full name and the short name, and unrelated text finds nothing.
        // The filter argument excludes a company even when the text fits or is empty.
        Assert.Equal(changed.Id, Assert.Single(repository.Suggest("Лютик")).Id);
        Assert.Single(repository.Suggest("РМШ"));
        Assert.Empty(repository.Suggest("Василек"));
        Assert.Empty(repository.GetAll(o => o.Name == "Василек"));
        Assert.Empty(repository.Suggest("", o => o.Name == "Василек"));
        Assert.Empty(repository.Suggest("Лютик", o => o.Name == "Василек"));

        await repository.DeleteAsync(changed);
        Assert.Empty(repository.GetAll());
        // Deleting a company that was never saved raises ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => repository.DeleteAsync(NewCompany()));
    }

    [Fact]
    public async Task DepartmentWorkplaceAndEmployeeAreDeleted()
    {
        // The out path lets the test query the database file directly through Db.Scalar.
        var provider = Db.NewProvider(out var path);
        var companies = provider.GetRequiredService<ISearchableRepository<Company>>();
        var departments = provider.GetRequiredService<IEntityRepository<Department>>();
        var workplaces = provider.GetRequiredService<IEntityRepository<Workplace>>();
        var employees = provider.GetRequiredService<IEntityRepository<Employee>>();
        await companies.SaveAsync(NewCompany());
        var company = Assert.Single(companies.GetAll());

        // Removes workplace 02 from the first department, then the second department together with
        // its workplace.
        await workplaces.DeleteAsync(company.Departments.SelectMany(o => o.Workplaces).Single(o => o.Code == "02"));
        await departments.DeleteAsync(company.Departments.Single(o => o.Name == "Склад"));

        var reloaded = await companies.GetAsync(company.Id);
        Assert.Equal("Токарь", Assert.Single(Assert.Single(reloaded.Departments).Workplaces).Name);
        // Three workplaces were saved and one row remains, so the deleted workplaces are gone from
        // the table and not only from the graph.
        Assert.Equal(1L, Db.Scalar(path, "select count(*) from Workplaces"));
        await Assert.ThrowsAsync<ArgumentException>(() => departments.DeleteAsync(new Department()));
        // Deleting a department or a workplace that was never saved raises ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => workplaces.DeleteAsync(new Workplace()));

        // The employee is linked through Company, so GetAll counts five: the four from NewCompany
        // plus this one.
        var employee = new Employee { Name = "Новиков Н.Н.", Post = "Электрик", Company = reloaded };
        await employees.SaveAsync(employee);
        Assert.Equal("Электрик", (await employees.GetAsync(employee.Id)).Post);
        Assert.Equal(5, employees.GetAll().Count);

        await employees.DeleteAsync(employee);
        // After deletion, GetAsync returns null rather than throwing, and the company's list is
        // back to four.
        Assert.Null(await employees.GetAsync(employee.Id));
        Assert.Equal(4, (await companies.GetAsync(company.Id)).Employees.Count);
    }
}
