/*
 * Tests how a change to a directory item spreads into company data. The first test sends edit and
 * delete notices for a danger source to the handler for a plain danger and to the handler for a
 * workplace danger wrapper. The second test uses reflection to build wrappers of one directory
 * type with ids 7 and 8 inside a company. It then sends an edit of id 7 through the company-wide
 * handler and compares items by Value, Factor and Periodicity.
 */
using Microsoft.Extensions.DependencyInjection;
using RiskManagement.Application.Implementation.Enums;
using RiskManagement.Application.Implementation.Services.DirectoryItemChangeHandlers;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Entities.Directory;
using RiskManagement.Entities.Interfaces;
using Xunit;
using static Application.Tests.Fixtures;

namespace Application.Tests;

public class DirectoryItemChangeTests
{
    private readonly IServiceProvider _services = Services();

    [Fact]
    public void Deleted_danger_source_leaves_the_danger_factors_of_danger_and_workplace_danger()
    {
        var danger = new Danger { DangerFactors = { new DangerFactor { Value = "ф", DangerSources = { new DangerSource { Id = 5, Value = "Станок" }, new DangerSource { Id = 6, Value = "Пресс" } } } } };
        var wrapper = new DangerWrapper { DangerFactors = { new DangerFactorWrapper { Value = "ф", DangerSources = { new DangerSourceWrapper { Id = 5, Value = "Станок" }, new DangerSourceWrapper { Id = 6, Value = "Пресс" } } } } };
        var handled = 0;
        var dangerHandler = _services.GetRequiredService<DangerChangeHandler>();
        var wrapperHandler = _services.GetRequiredService<WorkplaceDangerChangeHandler>();

        dangerHandler.Handle(danger, new DangerSource { Id = 5, Value = "Станок" }, DirectoryItemChangeType.Edit, () => handled++);
        wrapperHandler.Handle(wrapper, new DangerSourceWrapper { Id = 5, Value = "Станок" }, DirectoryItemChangeType.Edit, () => handled++);
        // An edit of a danger source makes neither handler invoke the callback, so the counter
        // stays at zero.
        Assert.Equal(0, handled);

        dangerHandler.Handle(danger, new DangerSource { Id = 5, Value = "Станок" }, DirectoryItemChangeType.Delete, () => handled++);
        wrapperHandler.Handle(wrapper, new DangerSourceWrapper { Id = 5, Value = "Станок" }, DirectoryItemChangeType.Delete, () => handled++);
        // Each delete invokes the callback once per handler, giving 2, and removes source 5 from
        // the single factor while source 6 stays.
        Assert.Equal(2, handled);
        Assert.Equal(new ulong[] { 6 }, danger.DangerFactors.Single().DangerSources.Select(o => o.Id));
        Assert.Equal(new ulong[] { 6 }, wrapper.DangerFactors.Single().DangerSources.Select(o => o.Id));
    }

    [Theory]
    [InlineData(typeof(ConsequenceWrapper))]
    [InlineData(typeof(ExposureWrapper))]
    [InlineData(typeof(FrequencyWrapper))]
    [InlineData(typeof(DangerFactorWrapper))]
    [InlineData(typeof(DangerSourceWrapper))]
    [InlineData(typeof(EstimateObjectWrapper))]
    [InlineData(typeof(MeasureWrapper))]
    public void Edited_item_reaches_every_wrapper_with_its_id_in_the_company(Type type)
    {
        var created = new List<IDirectoryItem>();
        // Creates an item of the theory's type and sets properties by name. Set skips any property
        // the type lacks, so Factor and Periodicity only land on types that have them. Every item
        // is recorded in created.
        IDirectoryItem Item(ulong id, string value, double factor = 1, string? periodicity = null)
        {
            var item = (IDirectoryItem)Activator.CreateInstance(type);
            Set(item, "Id", id);
            Set(item, "Value", value);
            Set(item, "Factor", factor);
            Set(item, "Periodicity", periodicity);
            created.Add(item);
            return item;
        }
        // Builds a danger that holds items 7 and 8 in the list matching the type. A danger source
        // is also put inside an extra factor with id 99, so each danger holds two copies of every
        // source wrapper.
        DangerWrapper DangerWith()
        {
            var danger = Danger(10, 1, 1, 1);
            foreach (var item in new[] { Item(7, "старое"), Item(8, "другое") })
            {
                switch (item)
                {
                    case ConsequenceWrapper o: danger.Consequences.Add(o); break;
                    case ExposureWrapper o: danger.Exposures.Add(o); break;
                    case FrequencyWrapper o: danger.Frequencies.Add(o); break;
                    case DangerFactorWrapper o: danger.DangerFactors.Add(o); break;
                    case EstimateObjectWrapper o: danger.EstimateObjects.Add(o); break;
                    case MeasureWrapper o: danger.Measures.Add(o); break;
                    case DangerSourceWrapper o:
                        danger.DangerSources.Add(o);
                        danger.DangerFactors.Add(new DangerFactorWrapper { Id = 99, Value = "ф", DangerSources = { (DangerSourceWrapper)Item(o.Id, o.Value) } });
                        break;
                }
            }
            return danger;
        }
        // Each department gets one such danger, so the company holds two copies of every item, or
        // four for sources. The extra danger 11 only carries factors with ids 1 to 3.
        var company = Company(Department(1, Workplace(1, 1, DangerWith())), Department(2, Workplace(2, 1, DangerWith(), Danger(11, 1, 1, 1))));
        // The snapshot is taken before the edited item is created, so the edit itself is not among
        // the checked items.
        var items = created.ToArray();

        var edited = Item(7, "новое", 5, "ежегодно");
        _services.GetRequiredService<CompanyDirectoryItemChangeHandler>().Handle(company, edited, DirectoryItemChangeType.Edit);

        // For danger sources there are 2 dangers, each with a direct list and factor 99, giving 4
        // items with id 7. Every other type gives 2.
        Assert.Equal(type == typeof(DangerSourceWrapper) ? 4 : 2, items.Count(o => o.Id == 7));
        // Every id 7 item must now carry the edited value, factor 5 and periodicity. For a type
        // lacking a property, both sides render it as empty text.
        Assert.All(items.Where(o => o.Id == 7), o => Assert.Equal(Describe(edited), Describe(o)));
        // Items with id 8 keep their old value, so the edit is matched by id only.
        Assert.All(items.Where(o => o.Id == 8), o => Assert.Equal("другое", Get(o, "Value")));
    }

    private static void Set(object item, string name, object? value) => item.GetType().GetProperty(name)?.SetValue(item, value);

    private static object? Get(object item, string name) => item.GetType().GetProperty(name)?.GetValue(item);

    private static string Describe(object item) => $"{Get(item, "Value")}|{Get(item, "Factor")}|{Get(item, "Periodicity")}";
}
