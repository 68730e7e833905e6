/*
 * Integration tests that build one rated company in memory, pass it to the registered report
 * provider and read the resulting Word files back with the Open XML SDK. A static service provider
 * wires the report generator, value formatter, risk-level resolver and element helpers together
 * with the risk-management and module registrations, and the report tests find the provider in it
 * by display name. EstimatedCompany assembles the sample data and stores the estimator's result on
 * the company before any report is requested. Read validates each file, rejects leftover '[' text
 * and bookmark starts, then hands the body to a callback that extracts paragraphs or table-row
 * strings for comparison. The last test checks the rating scales directly, without producing
 * documents.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Wordprocessing;
using MelviZo.Infrastructure.ReportGenerationService.Impl;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RiskManagement.Application.Implementation;
using RiskManagement.Application.Implementation.Services;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Entities.Directory;
using RiskManagement.Reporting.Interfaces;
using RiskManagement.Reporting.Interfaces.Abstractions;
using RiskManagement.Reporting.Interfaces.Enums;
using RiskManagement.Reporting.Interfaces.Exceptions;
using RiskManagement.Reporting.Interfaces.Helpers;
using RiskManagement.Reporting.Interfaces.Services;
using Xunit;
using Report = RiskManagement.Reporting.Interfaces.Abstractions.Report;

namespace Reporting.Tests;

/// <summary>
/// Shares one static service provider across all tests, so every registered singleton is created
/// once per test run.
/// </summary>
public class ReportModuleTests
{
    // как при запуске программы; ServiceProvider реализует IAsyncDisposable из Microsoft.Bcl.AsyncInterfaces (CS0012), отсюда фабрика
    private static readonly IServiceProvider _services = new DefaultServiceProviderFactory().CreateServiceProvider(new ServiceCollection()
        .AddLogging()
        .AddSingleton<IReportGenerationService>(p => new ReportGenerationService(p.GetRequiredService<ILoggerFactory>(), "/usr/lib/libreoffice/program"))
        .AddSingleton<IOutputValueFormatter, OutputValueFormatter>()
        .AddSingleton<IRiskLevelResolver, RiskLevelResolver>()
        .AddSingleton<IReportElementsHelper, ReportElementsHelper>()
        .AddSingleton<IReportCardRecordHelper, ReportCardRecordHelper>()
        .AddRiskManagement()
        .AddModules());

    /// <summary>
    /// The only external value passed to providers is the report date, and AssertRequisites expects
    /// both date lines in each document to be formatted from it.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, object> _externalData = new Dictionary<string, object> { ["ReportDate"] = new DateTime(2024, 2, 1) };

    /// <summary>
    /// Resolved again on every access; Single throws unless exactly one provider carries this
    /// display name.
    /// </summary>
    private static IReportProvider Provider => _services.GetRequiredService<IReportingManager>().ReportProviders.Single(o => o.Name == "Базовая отчётность");

    /// <summary>
    /// Looks the report up by name in the provider's own list, so a misspelt name fails here with
    /// an InvalidOperationException rather than inside the provider.
    /// </summary>
    private static Task<IReadOnlyCollection<string>> Provide(string reportName, Company company) =>
        Provider.ProvideAsync(Provider.GetReports().Single(o => o.Name == reportName), company, _externalData);

    // Цех: токарь (падение 1x6x15 = 90, порез 3x6x1 = 18) и слесарь (падение 3x6x15 = 270); склад: два кладовщика (порез 1).
    private static Company EstimatedCompany()
    {
        // Local factories return a new instance on every call, so each danger holds its own
        // measure object even when two dangers use the same measure id.
        MeasureWrapper Fence() => new() { Id = 11, Value = "Ограждение", Periodicity = "Ежегодно", Responsible = "Мастер" };
        MeasureWrapper Gloves() => new() { Id = 12, Value = "Перчатки", Periodicity = "Ежемесячно", Responsible = "Кладовщик" };
        // Each danger gets exactly one frequency, exposure and consequence factor, so its risk
        // score is the product f x e x c.
        DangerWrapper Danger(ulong id, string name, double f, double e, double c, string factor, string source, MeasureWrapper measure) => new()
        {
            Id = id, Name = name, Category = "Механические",
            Frequencies = { new FrequencyWrapper { Value = "Ч", Factor = f } },
            Exposures = { new ExposureWrapper { Value = "П", Factor = e } },
            Consequences = { new ConsequenceWrapper { Value = "Т", Factor = c } },
            DangerFactors = { new DangerFactorWrapper { Value = factor, DangerSources = { new DangerSourceWrapper { Value = source } } } },
            DangerSources = { new DangerSourceWrapper { Value = source } },
            EstimateObjects = { new EstimateObjectWrapper { Value = "Работник" } },
            Measures = { measure }
        };
        // All falls share id 1 and all cuts share id 2; the registry and plan expectations rely on
        // this to merge them across workplaces into one row each.
        DangerWrapper Fall(double f) => Danger(1, "Падение с высоты", f, 6, 15, "Работа на высоте", "Лестница", Fence());
        DangerWrapper Cut(double f, double e) => Danger(2, "Порез", f, e, 1, "Режущий инструмент", "Резец", Gloves());
        // The classifier code is the code with a fixed prefix; the two storekeeper workplaces
        // differ only by id (3 and 4), which the card test uses to check that they produce two
        // separate files.
        Workplace Workplace(ulong id, string name, string code, uint count, params DangerWrapper[] dangers)
        {
            var workplace = new Workplace { Id = id, Name = name, Code = code, ClassifierCode = "К" + code, EmployeeCount = count, ProfStandardCode = new ProfStandardCode { Description = name + " (профстандарт)" } };
            dangers.ToList().ForEach(workplace.Dangers.Add);
            return workplace;
        }
        Employee Person(string name, string post) => new() { Name = name, Post = post };

        // The inactive commission is listed first and the members are added out of order, so
        // taking the first commission or keeping insertion order would fail AssertRequisites.
        var company = new Company
        {
            Id = 1, Name = "ООО «Ромашка»", Inn = "7701234567", Okpo = "12345678", Okogu = "4210014", Okved = "25.62", Okato = "45286555000",
            Address = "г. Москва, ул. Лесная, д. 1", Email = "info@romashka.ru", ChiefName = "Смирнов А. А.",
            Departments =
            {
                new Department { Id = 1, Name = "Цех", Workplaces = { Workplace(1, "Токарь", "1", 2, Fall(1), Cut(3, 6)), Workplace(2, "Слесарь", "2", 3, Fall(3)) } },
                new Department { Id = 2, Name = "Склад", Workplaces = { Workplace(3, "Кладовщик", "3", 1, Cut(1, 1)), Workplace(4, "Кладовщик", "3", 1, Cut(1, 1)) } }
            },
            Commissions =
            {
                new Commission { Name = "Прежняя", Chairman = Person("Кузнецов К. К.", "Главный инженер") },
                new Commission
                {
                    Name = "Действующая", Active = true, Chairman = Person("Иванов И. И.", "Директор"),
                    Members = { new CommissionMember { OrderNumber = 2, Employee = Person("Сидоров С. С.", "Инженер") }, new CommissionMember { OrderNumber = 1, Employee = Person("Петров П. П.", "Специалист по охране труда") } }
                }
            }
        };
        // Estimation runs only here, so anything added to the company afterwards, such as the
        // department in the provider test, is left unrated.
        company.RiskEstimate = _services.GetRequiredService<Estimator>().Estimate(company);
        return company;
    }

    /// <summary>
    /// Breaks become newlines, which is why multi-line cells are compared as strings containing \n;
    /// Descendants also picks up text from nested elements.
    /// </summary>
    private static string Text(OpenXmlElement element) =>
        string.Concat(element.Descendants().Select(o => o is Text t ? t.Text : o is Break ? "\n" : string.Empty));

    /// <summary>
    /// Skip(1) drops the header row; the result is fully materialised, so it stays usable after
    /// Read disposes the document.
    /// </summary>
    private static string[][] Rows(Table table) =>
        table.Elements<TableRow>().Skip(1).Select(r => r.Elements<TableCell>().Select(Text).ToArray()).ToArray();

    /// <summary>
    /// Opened read-only and disposed when this method returns, so the callback must copy out
    /// everything it needs instead of returning lazy queries over the body.
    /// </summary>
    private static T Read<T>(string path, Func<Body, T> read)
    {
        using var document = WordprocessingDocument.Open(path, false);
        // Validation descriptions are compared against an empty list, so any schema error is
        // printed in the failure message.
        Assert.Empty(new OpenXmlValidator().Validate(document).Select(o => o.Description));
        var body = document.MainDocumentPart.Document.Body;
        Assert.DoesNotContain("[", Text(body));
        Assert.Empty(body.Descendants<BookmarkStart>());
        return read(body);
    }

    private static string[] Paragraphs(Body body) => body.Elements<Paragraph>().Select(Text).ToArray();

    // Общие реквизиты компании и комиссии: действующая комиссия, члены в порядке номеров.
    private static void AssertRequisites(Body body)
    {
        var paragraphs = Paragraphs(body);
        Assert.Contains("Организация: ООО «Ромашка»", paragraphs);
        Assert.Contains("ИНН: 7701234567   ОКПО: 12345678   ОКОГУ: 4210014", paragraphs);
        Assert.Contains("Руководитель: Смирнов А. А.", paragraphs);
        Assert.Contains("Дата: 01.02.2024", paragraphs);
        Assert.Contains("Дата составления: 01.02.2024", paragraphs);
        // The signature table is the last table in the body; each row holds a role with the post,
        // the name and a signature placeholder, chairman first.
        Assert.Equal(new[]
        {
            new[] { "Председатель комиссии: Директор", "Иванов И. И.", "(подпись)" },
            new[] { "Член комиссии: Специалист по охране труда", "Петров П. П.", "(подпись)" },
            new[] { "Член комиссии: Инженер", "Сидоров С. С.", "(подпись)" }
        }, body.Elements<Table>().Last().Elements<TableRow>().Select(r => r.Elements<TableCell>().Select(Text).ToArray()));
    }

    [Fact]
    public async Task DangerRegistry_OneRowPerDangerInItsRiskLevelColumn()
    {
        var files = await Provide("Реестр опасностей", EstimatedCompany());

        // The registry is company-wide, so exactly one file comes back.
        Assert.Equal("Реестр опасностей.docx", Path.GetFileName(Assert.Single(files)));
        var rows = Read(files.Single(), body =>
        {
            AssertRequisites(body);
            return Rows(body.Elements<Table>().First());
        });
        // The first count column is the workers/workplaces total for the danger and the five after
        // it follow the levels from low to critical: fall (5 workers on 2 workplaces, 72) sits in
        // the fourth, cut (2+1+1 = 4 workers on 3 workplaces, 5) in the second.
        Assert.Equal(new[]
        {
            // падение: (90 + 270) / 5 работников = 72 — значительный; порез: (18 + 1 + 1) / 4 = 5 — низкий
            new[] { "1", "Падение с высоты", "5/2", "0/0", "0/0", "5/2", "0/0", "0/0", "72" },
            new[] { "2", "Порез", "4/3", "4/3", "0/0", "0/0", "0/0", "0/0", "5" }
        }, rows);
    }

    [Fact]
    public async Task EstimationCard_OneCardPerWorkplace_DangersSortedAndColoured()
    {
        var files = await Provide("Карта оценки профессиональных рисков", EstimatedCompany());

        // четыре рабочих места с опасностями; два одинаковых кладовщика не затирают друг друга
        Assert.Equal(4, files.Distinct().Count());
        Assert.All(files, o => Assert.Equal(".docx", Path.GetExtension(o)));
        // The first file is the turner's card, matching the order in which workplaces were added.
        Read(files.First(), body =>
        {
            AssertRequisites(body);
            var paragraphs = Paragraphs(body);
            Assert.Contains("Карта № 1 оценки профессиональных рисков", paragraphs);
            Assert.Contains("Подразделение: Цех", paragraphs);
            Assert.Contains("Должность (профессия) по профстандарту: Токарь (профстандарт)", paragraphs);
            Assert.Contains("Должность (профессия) по штатному расписанию: Токарь", paragraphs);
            Assert.Contains("Численность работников: 2", paragraphs);
            // The workplace figures are the means of its two dangers' factors: frequency (1+3)/2 =
            // 2, exposure 6, consequence (15+1)/2 = 8, giving 2x6x8 = 96; frequency 2 falls in the
            // band ending at 3 and consequence 8 in the band ending at 15.
            Assert.Contains("Оценка профессионального риска на рабочем месте: Воз96 (Вр2xПд6xПс8). Вероятность: Нехарактерно, но возможно. " +
                "Подверженность: Регулярно (ежедневно). Последствия: Очень тяжелые, один смертельный случай. Класс: Значительный.", paragraphs);

            var tables = body.Elements<Table>().ToArray();
            // Factor and source pairs are numbered in danger order.
            Assert.Equal(new[] { new[] { "1", "Работа на высоте", "Лестница" }, new[] { "2", "Режущий инструмент", "Резец" } }, Rows(tables[0]));
            var dangers = Rows(tables[1]);
            Assert.Equal(new[] { "1", "Падение с высоты", "Работник", "Лестница", "Ограждение", "" }, dangers[0].Take(6));
            Assert.Equal("Вероятность: Невероятно (1).\nПодверженность: Регулярно (ежедневно) (6).\n" +
                "Последствия: Очень тяжелые, один смертельный случай (15).\nКласс: Значительный (90).", dangers[0][6]);
            Assert.Equal(new[] { "2", "Порез" }, dangers[1].Take(2));
            Assert.EndsWith("Класс: Низкий (18).", dangers[1][6]);
            // The sixth cell of each danger row is shaded by its own level: fall at 90 is major,
            // cut at 18 is low.
            Assert.Equal(new[] { "FFA500", "90EE90" },
                tables[1].Elements<TableRow>().Skip(1).Select(r => r.Elements<TableCell>().ElementAt(5).TableCellProperties.Shading.Fill.Value));
            return 0;
        });
    }

    [Fact]
    public async Task ActionPlan_OneDocumentPerDepartment_MeasuresWithTheirDangers()
    {
        var files = await Provide("План мероприятий по снижению профессиональных рисков", EstimatedCompany());

        // One file per department, in the order the departments were added.
        Assert.Equal(new[] { "План_мероприятий__подразделение_Цех.docx", "План_мероприятий__подразделение_Склад.docx" }, files.Select(Path.GetFileName));
        var rows = Read(files.First(), body =>
        {
            AssertRequisites(body);
            Assert.Contains("Подразделение: Цех", Paragraphs(body));
            return Rows(body.Elements<Table>().First());
        });
        // Scores here are per department: the cut appears only on the turner's workplace with 2
        // workers, so 18 / 2 = 9, while the company-wide registry gives 5.
        Assert.Equal(new[]
        {
            new[] { "1", "Ограждение", "Падение с высоты", "Слесарь\nТокарь", "Ежегодно", "Мастер", "72" },
            new[] { "2", "Перчатки", "Порез", "Токарь", "Ежемесячно", "Кладовщик", "9" }
        }, rows);
    }

    [Fact]
    public async Task Provider_ListsItsReports_AndRefusesWhatItCannotBuild()
    {
        // The code name is a separate property from the display name used for lookup in Provider.
        Assert.Equal("Земля", Provider.CodeName);
        Assert.Equal(new[] { "План мероприятий по снижению профессиональных рисков", "Реестр опасностей", "Карта оценки профессиональных рисков" },
            Provider.GetReports().Select(o => o.Name));

        var company = EstimatedCompany();
        // A report with a fresh Guid that is not in GetReports is refused with a
        // ReportingException whose message names both the provider and the report.
        var foreign = await Assert.ThrowsAsync<ReportingException>(() => Provider.ProvideAsync(new Report { Id = Guid.NewGuid(), Name = "Чужой отчёт" }, company, _externalData));
        Assert.Equal("Провайдер данных \"Базовая отчётность\" не поддерживает формирование отчёта \"Чужой отчёт\"", foreign.Message);

        // The new department has no workplaces and was added after estimation, so building the
        // plan fails on it even though the other departments are rated.
        company.Departments.Add(new Department { Id = 3, Name = "Офис" });
        var unestimated = await Assert.ThrowsAsync<ReportingException>(() => Provide("План мероприятий по снижению профессиональных рисков", company));
        Assert.Equal("Для подразделения \"Офис\" не выполнена оценка опасностей", unestimated.Message);
    }

    [Fact]
    public void RiskScales_BandEdges()
    {
        // Each value sits on a band edge; together with the card test, where frequency 2 resolves
        // to the band ending at 3, this shows that every upper edge belongs to its own band.
        Assert.Equal(new[] { "Почти невозможно", "Можно себе представить, но невероятно", "Невероятно", "Нехарактерно, но возможно", "Очень вероятно", "Ожидаемо, это случится" },
            new[] { 0.2, 0.5, 1, 3, 6, 10 }.Select(FrequencyLevelDescription.Resolve));
        Assert.Equal(new[] { "Очень редко (до 1 раза в год)", "Редко (ежегодно – до 11 раз в год)", "Иногда (ежемесячно – до 3 раз в месяц)", "От случая к случаю (еженедельно – до 6 раз в неделю)", "Регулярно (ежедневно)", "Постоянно (чаще 1 раза в день или более 50 % времени смены)" },
            new[] { 0.5, 1, 2, 3, 6, 10 }.Select(ExposureLevelDescription.Resolve));
        Assert.Equal(new[] { "Легкая травма, достаточно оказания первой помощи", "Случаи временной нетрудоспособности", "Потеря трудоспособности, инвалидность, профзаболевания", "Очень тяжелые, один смертельный случай", "Разрушения, есть жертвы", "Катастрофы, много жертв" },
            new[] { 1, 3, 7, 15, 40, 100.0 }.Select(ConsequenceLevelDescription.Resolve));
        // Upper edges are inclusive: 20 is still low and 20.01 already moderate, and likewise at
        // 70, 200 and 400.
        Assert.Equal(new[] { "Low Низкий", "Minor Умеренный", "Minor Умеренный", "Major Значительный", "Major Значительный", "Severe Высокий", "Severe Высокий", "Critical Критический" },
            new[] { 20, 20.01, 70, 70.01, 200, 200.01, 400, 400.01 }.Select(o => $"{RiskLevelDescription.Resolve(o).Level} {RiskLevelDescription.Resolve(o).RiskLevel}"));
        // The resolver from the container must report the same colour as the static description
        // table for the critical level.
        Assert.Equal(RiskLevelDescription.Resolve(400.01).BackgroundColor, _services.GetRequiredService<IRiskLevelResolver>().Resolve(400.01).Color);
    }
}
