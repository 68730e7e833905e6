/*
 * Rewrites danger references stored as JSON in Companies.RiskEstimate and Workplaces.Dangers,
 * using a staging table that maps old danger ids to new ones, and then drops that table. Up opens
 * its own SQLite connection from appsettings.json. It loads the mapping into a dictionary keyed by
 * old id and reads the two protective-equipment measures from Directories once. Each fix pass
 * deserializes a row, swaps matched ids and names, merges in the shared measures where it applies,
 * drops entries that now share an id, and writes the JSON back. Down does nothing;
 * BuildTargetModel describes the EF model for this migration.
 */
using System.Data;
using System.Reflection;
using System.Text.Json;
using Dapper;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.Configuration;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Sqlite;
using RiskManagement.Entities.Company.Estimate;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Utils;

// ReSharper disable InconsistentNaming

namespace RiskManagement.DataAccess.Sqlite.Migrations;

[DbContext(typeof(Context))]
[Migration("20240618184119_FixDangersInStoredJsons")]
public class FixDangersInStoredJsons : Migration, IDurableDatabaseUpdate
{
  /// <summary>
  /// Name of the staging table that maps old danger ids to new ones. Up reads it and then drops it,
  /// so it must exist before this migration runs, and it is gone afterwards.
  /// </summary>
  private const string _mappingTableName = "__danger_mapping";

  /// <summary>
  /// Up adds no operations to migrationBuilder. All work goes through a separate connection and
  /// takes effect while Up executes, outside anything EF records for this migration.
  /// </summary>
  protected override void Up(MigrationBuilder migrationBuilder)
  {
    // The connection is created unopened. Dapper opens and closes a closed connection around each
    // call it makes.
    using var connection = CreateConnection();

    // Both lookups are loaded fully into memory before any row is rewritten. This is why dropping
    // the table at the end does not affect the passes.
    var dangerMappings = ReadDangerMappings(connection);
    // The same MeasureWrapper instances are appended to every matching measure list in both
    // passes. Nothing modifies them after this read.
    var sharedMeasures = ReadSharedMeasures(connection);
    FixCompanyRiskEstimates(connection, dangerMappings, sharedMeasures);
    FixWorkplaceDangers(connection, dangerMappings, sharedMeasures);
    // The drop runs last. If either pass throws, the mapping table is left in place, even though
    // rows already updated stay updated.
    DoCleanup(connection);

    connection.Close();
  }

  /// <summary>
  /// Empty, so rolling back this migration leaves the rewritten JSON as it is and does not recreate
  /// the mapping table.
  /// </summary>
  protected override void Down(MigrationBuilder migrationBuilder)
  {
  }

  /// <summary>
  /// Reads every Measure row in Directories with one of two aliases and copies it into a
  /// MeasureWrapper. If no row matches, the result is empty and MergeMeasures then adds nothing.
  /// </summary>
  private IReadOnlyCollection<MeasureWrapper> ReadSharedMeasures(IDbConnection connection)
  {
    var ret = new List<MeasureWrapper>();
    var rows = connection.Query(
      """
      select * from "Directories"
      where "Discriminator" = 'Measure'
      and "Alias" in ('use_protective_equipment', 'use_dermatological_protective_equipment')
      """);
    foreach (var row in rows)
    {
      // Id and Value are cast directly and must be non-null. Alias, Periodicity and Responsible
      // use "as string", so a database NULL becomes null.
      ret.Add(new()
      {
        Id = (uint)row.Id,
        Value = (string)row.Value,
        Alias = row.Alias as string,
        Periodicity = row.Periodicity as string,
        Responsible = row.Responsible as string
      });
    }

    return ret;
  }

  /// <summary>
  /// Modifies targetMeasures in place and returns the same list. For example, shared ids {10, 11}
  /// and target [3, 10] become [3] after removal and then [3, 10, 11]. The target's own copy of
  /// measure 10 is replaced by the Directories version and moves to the end.
  /// </summary>
  private IList<MeasureWrapper> MergeMeasures(
    IReadOnlyCollection<MeasureWrapper> sharedMeasures,
    IList<MeasureWrapper> targetMeasures)
  {
    var newMeasureIds = sharedMeasures.Select(o => o.Id).ToHashSet();
    // An empty target list is returned unchanged, so shared measures are added only where a danger
    // already had at least one measure.
    if (!targetMeasures.Any())
    {
      return targetMeasures;
    }

    // ToArray takes a snapshot first, because removing from the list while the Where query
    // enumerates it would throw.
    foreach (var measure in targetMeasures.Where(o => newMeasureIds.Contains(o.Id)).ToArray())
    {
      // уже присутствует в коллекции targetMeasures, нельзя добавить еще одну
      targetMeasures.Remove(measure);
    }

    // добавляем недостающие
    targetMeasures.AddRange(sharedMeasures);

    return targetMeasures;
  }

  /// <summary>
  /// Processes every workplace row, not only rows that contain a mapped id. Each row is
  /// deserialized as an array of DangerWrapper and written back even when nothing changed.
  /// </summary>
  private void FixWorkplaceDangers(
    IDbConnection connection,
    IReadOnlyDictionary<ulong, Danger> dangerMappings,
    IReadOnlyCollection<MeasureWrapper> sharedMeasures)
  {
    // Table and column names are fixed constants spliced into the SQL in quotes. The id and JSON
    // values go in as parameters.
    const string Table = "Workplaces";
    const string Id = "Id";
    const string DestinationColumn = "Dangers";
    var rows = connection.Query($"select \"{Id}\", \"{DestinationColumn}\" from \"{Table}\"");
    foreach (var row in rows)
    {
      var id = (uint)row.Id;
      var destinationCellJson = (string)row.Dangers;
      var json = JsonSerializer.Deserialize<DangerWrapper[]>(destinationCellJson);
      foreach (var danger in json)
      {
        // Dangers whose id is not an old id in the mapping keep their id, name and measures
        // untouched.
        if (!dangerMappings.TryGetValue(danger.Id, out var mapping))
        {
          continue;
        }

        // The new id is widened from the staging table's uint to the ulong used by the JSON model.
        danger.Id = (ulong)mapping.Id;
        danger.Name = mapping.Name;
        // Copies the merged list into a new List before assigning it back to the danger.
        danger.Measures = MergeMeasures(sharedMeasures, danger.Measures)
          .ToList();
      }

      // удаляем дубликаты
      json = json
        .GroupBy(o => o.Id)
        .Select(o => o.First())
        .ToArray();

      var newJson = JsonSerializer.Serialize(json);
      // Dapper's Query is used here for an UPDATE. It runs the statement and its empty result is
      // ignored.
      connection.Query(
        $"update \"{Table}\" set \"{DestinationColumn}\" = @json where \"{Id}\" = @id",
        new { json = newJson, id });
    }
  }

  /// <summary>
  /// Only companies with a non-null RiskEstimate are read. Within each one, shared danger estimates
  /// and every department's danger estimates are remapped and then deduplicated.
  /// </summary>
  private void FixCompanyRiskEstimates(
    IDbConnection connection,
    IReadOnlyDictionary<ulong, Danger> dangerMappings,
    IReadOnlyCollection<MeasureWrapper> sharedMeasures)
  {
    const string Table = "Companies";
    const string Id = "Id";
    const string ColumnName = "RiskEstimate";
    var rows = connection.Query($"select \"{Id}\", \"{ColumnName}\" from \"{Table}\" where \"{ColumnName}\" is not null");
    foreach (var row in rows)
    {
      var id = (uint)row.Id;
      var destinationCellJson = (string)row.RiskEstimate;
      var json = JsonSerializer.Deserialize<CompanyRiskEstimate>(destinationCellJson);
      // Shared estimates get the new id and name plus the merged measures. The department
      // estimates below get only the id and name.
      foreach (var dangerRiskEstimate in json.SharedDangerRiskEstimates)
      {
        if (!dangerMappings.TryGetValue(dangerRiskEstimate.DangerId, out var mapping))
        {
          continue;
        }

        dangerRiskEstimate.DangerId = (ulong)mapping.Id;
        dangerRiskEstimate.DangerName = mapping.Name;
        dangerRiskEstimate.Measures = MergeMeasures(sharedMeasures, dangerRiskEstimate.Measures);
      }

      // удаляем дубликаты
      json.SharedDangerRiskEstimates = json.SharedDangerRiskEstimates
        .GroupBy(o => o.DangerId)
        .Select(o => o.First())
        .ToList();

      // Each department list is remapped and deduplicated separately. The same danger can
      // therefore still appear once per department and once in the shared list.
      foreach (var departmentRiskEstimate
               in json.DepartmentRiskEstimates)
      {
        foreach (var estimateDangerRiskEstimate in departmentRiskEstimate.DangerRiskEstimates)
        {
          if (!dangerMappings.TryGetValue(estimateDangerRiskEstimate.DangerId, out var mapping))
          {
            continue;
          }

          estimateDangerRiskEstimate.DangerId = (ulong)mapping.Id;
          estimateDangerRiskEstimate.DangerName = mapping.Name;
        }
        // удаляем дубликаты
        departmentRiskEstimate.DangerRiskEstimates = departmentRiskEstimate.DangerRiskEstimates
          .GroupBy(o => o.DangerId)
          .Select(o => o.First())
          .ToList();
      }

      // The whole estimate object is reserialized and written back for every selected company,
      // whether or not a mapping matched.
      var newJson = JsonSerializer.Serialize(json);
      connection.Query(
        $"update \"{Table}\" set \"{ColumnName}\" = @json where \"{Id}\" = @id",
        new { json = newJson, id });
    }
  }

  private void DoCleanup(IDbConnection connection)
  {
    // The table name comes from the constant and is not quoted. If the table is missing, this
    // statement fails.
    connection.Execute($"drop table {_mappingTableName}");
  }

  /// <summary>
  /// New id and display name that an old danger id is rewritten to.
  /// </summary>
  private record Danger(uint Id, string Name);

  /// <summary>
  /// Expands each staging row into one dictionary entry per old id. For example, id 12, old_ids
  /// "[5,7]" and danger_name "X" give 5 → (12, "X") and 7 → (12, "X"). Rows with a NULL id are
  /// skipped, so their old ids are not remapped. If one old id appears in two rows, ToDictionary
  /// throws, and Up stops before any JSON is rewritten.
  /// </summary>
  private IReadOnlyDictionary<ulong, Danger> ReadDangerMappings(IDbConnection connection)
  {
    var records = new List<DangerMapping>();
    var rows = connection.Query($"select * from {_mappingTableName} where id is not null");
    foreach (var row in rows)
    {
      // old_ids holds a JSON array of unsigned integers as text.
      var oldIds = JsonSerializer.Deserialize<uint[]>((string)row.old_ids);
      records.Add(new(Id: (uint)row.id, OldIds: oldIds, DangerName: (string)row.danger_name));
    }

    // Keys are widened to ulong so that they match the ulong danger ids read from the stored JSON.
    return records
      .SelectMany(o => o.OldIds.Select(p => (Id: (ulong)p, Danger: new Danger(Id: o.Id, o.DangerName))))
      .ToDictionary(o => o.Id, o => o.Danger);
  }

  /// <summary>
  /// One row of the staging table: the new danger id, the old ids it replaces and the name to
  /// store.
  /// </summary>
  private record DangerMapping(uint Id, uint[] OldIds, string DangerName);

  /// <summary>
  /// EF model at the point of this migration. EF compares it against later models, so it must match
  /// the entity configuration these tables had when this migration ran.
  /// </summary>
  protected override void BuildTargetModel(ModelBuilder modelBuilder)
  {
    modelBuilder
      .HasAnnotation("ProductVersion", "6.0.13");

    // Join tables for many-to-many danger links each use the pair of foreign keys as a composite
    // primary key. They also index the second column, because the key index already serves lookups
    // by the first column.
    modelBuilder.Entity("ConsequenceDanger", b =>
    {
      b.Property<ulong>("ConsequencesId")
        .HasColumnType("INTEGER");

      b.Property<ulong>("DangersId")
        .HasColumnType("INTEGER");

      b.HasKey("ConsequencesId", "DangersId");

      b.HasIndex("DangersId");

      // The null schema argument keeps the default schema. SQLite has no schemas anyway.
      b.ToTable("DangerToConsequence", (string)null);
    });

    modelBuilder.Entity("DangerDangerFactor", b =>
    {
      b.Property<ulong>("DangerFactorsId")
        .HasColumnType("INTEGER");

      b.Property<ulong>("DangersId")
        .HasColumnType("INTEGER");

      b.HasKey("DangerFactorsId", "DangersId");

      b.HasIndex("DangersId");

      b.ToTable("DangerToFactor", (string)null);
    });

    modelBuilder.Entity("DangerDangerSource", b =>
    {
      b.Property<ulong>("DangerSourcesId")
        .HasColumnType("INTEGER");

      b.Property<ulong>("DangersId")
        .HasColumnType("INTEGER");

      b.HasKey("DangerSourcesId", "DangersId");

      b.HasIndex("DangersId");

      b.ToTable("DangerToSource", (string)null);
    });

    modelBuilder.Entity("DangerEstimateObject", b =>
    {
      b.Property<ulong>("DangersId")
        .HasColumnType("INTEGER");

      b.Property<ulong>("EstimateObjectsId")
        .HasColumnType("INTEGER");

      b.HasKey("DangersId", "EstimateObjectsId");

      b.HasIndex("EstimateObjectsId");

      b.ToTable("DangerToEstimateObject", (string)null);
    });

    modelBuilder.Entity("DangerExposure", b =>
    {
      b.Property<ulong>("DangersId")
        .HasColumnType("INTEGER");

      b.Property<ulong>("ExposuresId")
        .HasColumnType("INTEGER");

      b.HasKey("DangersId", "ExposuresId");

      b.HasIndex("ExposuresId");

      b.ToTable("DangerToExposure", (string)null);
    });

    modelBuilder.Entity("DangerFactorDangerSource", b =>
    {
      b.Property<ulong>("DangerFactorsId")
        .HasColumnType("INTEGER");

      b.Property<ulong>("DangerSourcesId")
        .HasColumnType("INTEGER");

      b.HasKey("DangerFactorsId", "DangerSourcesId");

      b.HasIndex("DangerSourcesId");

      b.ToTable("DangerFactorToDangerSource", (string)null);
    });

    modelBuilder.Entity("DangerFrequency", b =>
    {
      b.Property<ulong>("DangersId")
        .HasColumnType("INTEGER");

      b.Property<ulong>("FrequenciesId")
        .HasColumnType("INTEGER");

      b.HasKey("DangersId", "FrequenciesId");

      b.HasIndex("FrequenciesId");

      b.ToTable("DangerToFrequency", (string)null);
    });

    modelBuilder.Entity("DangerMeasure", b =>
    {
      b.Property<ulong>("DangersId")
        .HasColumnType("INTEGER");

      b.Property<ulong>("MeasuresId")
        .HasColumnType("INTEGER");

      b.HasKey("DangersId", "MeasuresId");

      b.HasIndex("MeasuresId");

      b.ToTable("DangerToMeasure", (string)null);
    });

    modelBuilder.Entity("DangerProfStandardCode", b =>
    {
      b.Property<ulong>("DangersId")
        .HasColumnType("INTEGER");

      b.Property<ulong>("ProfStandardCodesId")
        .HasColumnType("INTEGER");

      b.HasKey("DangersId", "ProfStandardCodesId");

      b.HasIndex("ProfStandardCodesId");

      b.ToTable("DangerToProfStandardCode", (string)null);
    });

    modelBuilder.Entity("RiskManagement.Entities.Company.Commission", b =>
    {
      // Ids are ulong stored as SQLite INTEGER and generated by the database on insert.
      b.Property<ulong>("Id")
        .ValueGeneratedOnAdd()
        .HasColumnType("INTEGER");

      b.Property<bool>("Active")
        .HasColumnType("INTEGER");

      b.Property<ulong>("ChairmanId")
        .HasColumnType("INTEGER");

      b.Property<ulong>("CompanyId")
        .HasColumnType("INTEGER");

      // DateTime values are stored as TEXT, because SQLite has no native date type.
      b.Property<DateTime>("CreatedAt")
        .HasColumnType("TEXT");

      b.Property<string>("Name")
        .IsRequired()
        .HasColumnType("TEXT");

      b.HasKey("Id");

      b.HasIndex("ChairmanId");

      b.HasIndex("CompanyId");

      b.ToTable("Commission", (string)null);
    });

    modelBuilder.Entity("RiskManagement.Entities.Company.CommissionMember", b =>
    {
      b.Property<ulong>("Id")
        .ValueGeneratedOnAdd()
        .HasColumnType("INTEGER");

      b.Property<ulong>("CommissionId")
        .HasColumnType("INTEGER");

      b.Property<ulong>("EmployeeId")
        .HasColumnType("INTEGER");

      b.Property<int>("OrderNumber")
        .HasColumnType("INTEGER");

      b.HasKey("Id");

      b.HasIndex("CommissionId");

      b.HasIndex("EmployeeId");

      b.ToTable("CommissionMember", (string)null);
    });

    modelBuilder.Entity("RiskManagement.Entities.Company.Company", b =>
    {
      b.Property<ulong>("Id")
        .ValueGeneratedOnAdd()
        .HasColumnType("INTEGER");

      b.Property<string>("Address")
        .HasColumnType("TEXT");

      b.Property<string>("ChiefName")
        .HasColumnType("TEXT");

      b.Property<string>("ChiefPosition")
        .HasColumnType("TEXT");

      b.Property<string>("Email")
        .HasColumnType("TEXT");

      b.Property<string>("Inn")
        .HasColumnType("TEXT");

      b.Property<string>("Name")
        .IsRequired()
        .HasColumnType("TEXT");

      b.Property<string>("Note")
        .HasColumnType("TEXT");

      b.Property<string>("Okato")
        .HasColumnType("TEXT");

      b.Property<string>("Okogu")
        .HasColumnType("TEXT");

      b.Property<string>("Okpo")
        .HasColumnType("TEXT");

      b.Property<string>("Okved")
        .HasColumnType("TEXT");

      b.Property<string>("PhysicalAddress")
        .HasColumnType("TEXT");

      // RiskEstimate is a nullable text column holding the CompanyRiskEstimate JSON that
      // FixCompanyRiskEstimates rewrites.
      b.Property<string>("RiskEstimate")
        .HasColumnType("TEXT");

      b.Property<string>("ShortName")
        .IsRequired()
        .HasColumnType("TEXT");

      b.HasKey("Id");

      b.ToTable("Companies", (string)null);
    });

    modelBuilder.Entity("RiskManagement.Entities.Company.Department", b =>
    {
      b.Property<ulong>("Id")
        .ValueGeneratedOnAdd()
        .HasColumnType("INTEGER");

      b.Property<string>("Address")
        .HasColumnType("TEXT");

      b.Property<ulong?>("CompanyId")
        .HasColumnType("INTEGER");

      b.Property<string>("Name")
        .IsRequired()
        .HasColumnType("TEXT");

      b.Property<string>("Note")
        .HasColumnType("TEXT");

      b.HasKey("Id");

      b.HasIndex("CompanyId");

      b.ToTable("Departments", (string)null);
    });

    modelBuilder.Entity("RiskManagement.Entities.Company.Employee", b =>
    {
      b.Property<ulong>("Id")
        .ValueGeneratedOnAdd()
        .HasColumnType("INTEGER");

      b.Property<ulong>("CompanyId")
        .HasColumnType("INTEGER");

      b.Property<string>("Name")
        .IsRequired()
        .HasColumnType("TEXT");

      b.Property<string>("Post")
        .IsRequired()
        .HasColumnType("TEXT");

      b.HasKey("Id");

      b.HasIndex("CompanyId");

      b.ToTable("Employees", (string)null);
    });

    modelBuilder.Entity("RiskManagement.Entities.Company.Workplace", b =>
    {
      b.Property<ulong>("Id")
        .ValueGeneratedOnAdd()
        .HasColumnType("INTEGER");

      b.Property<string>("ClassifierCode")
        .HasColumnType("TEXT");

      b.Property<string>("Code")
        .HasColumnType("TEXT");

      // Dangers is a required text column holding the DangerWrapper array that FixWorkplaceDangers
      // rewrites.
      b.Property<string>("Dangers")
        .IsRequired()
        .HasColumnType("TEXT");

      b.Property<ulong?>("DepartmentId")
        .HasColumnType("INTEGER");

      b.Property<uint>("EmployeeCount")
        .HasColumnType("INTEGER");

      b.Property<string>("Equipment")
        .IsRequired()
        .HasColumnType("TEXT");

      b.Property<string>("Name")
        .IsRequired()
        .HasColumnType("TEXT");

      b.Property<ulong?>("ProfStandardCodeId")
        .HasColumnType("INTEGER");

      b.HasKey("Id");

      b.HasIndex("DepartmentId");

      b.HasIndex("ProfStandardCodeId");

      b.ToTable("Workplaces", (string)null);
    });

    modelBuilder.Entity("RiskManagement.Entities.Directory.Danger", b =>
    {
      b.Property<ulong>("Id")
        .ValueGeneratedOnAdd()
        .HasColumnType("INTEGER");

      b.Property<string>("Category")
        .IsRequired()
        .HasColumnType("TEXT");

      b.Property<bool>("IsArchived")
        .HasColumnType("INTEGER");

      b.Property<string>("Name")
        .IsRequired()
        .HasColumnType("TEXT");

      b.HasKey("Id");

      b.ToTable("Dangers", (string)null);
    });

    // Directory is the base of a table-per-hierarchy mapping. All directory kinds share the
    // Directories table, and the Discriminator column tells them apart, as in the 'Measure' filter
    // in ReadSharedMeasures.
    modelBuilder.Entity("RiskManagement.Entities.Directory.Directory", b =>
    {
      b.Property<ulong>("Id")
        .ValueGeneratedOnAdd()
        .HasColumnType("INTEGER");

      b.Property<string>("Alias")
        .HasColumnType("TEXT");

      b.Property<string>("Discriminator")
        .IsRequired()
        .HasColumnType("TEXT");

      b.Property<string>("Value")
        .IsRequired()
        .HasColumnType("TEXT");

      b.HasKey("Id");

      b.ToTable("Directories", (string)null);

      b.HasDiscriminator<string>("Discriminator").HasValue("Directory");
    });

    modelBuilder.Entity("RiskManagement.Entities.EquipmentIssue.EquipmentIssueRateByDanger", b =>
    {
      b.Property<ulong>("Id")
        .ValueGeneratedOnAdd()
        .HasColumnType("INTEGER");

      b.Property<ulong?>("AuxEquipmentId")
        .HasColumnType("INTEGER");

      b.Property<string>("AuxNote")
        .HasColumnType("TEXT");

      b.Property<uint?>("AuxRate")
        .HasColumnType("INTEGER");

      b.Property<string>("AuxUnit")
        .HasColumnType("TEXT");

      b.Property<ulong>("DangerId")
        .HasColumnType("INTEGER");

      b.Property<ulong>("EquipmentId")
        .HasColumnType("INTEGER");

      b.Property<string>("IndexNumber")
        .IsRequired()
        .HasColumnType("TEXT");

      b.Property<string>("Note")
        .HasColumnType("TEXT");

      b.Property<uint?>("Rate")
        .HasColumnType("INTEGER");

      b.Property<string>("Unit")
        .HasColumnType("TEXT");

      b.HasKey("Id");

      b.HasIndex("AuxEquipmentId");

      b.HasIndex("DangerId");

      b.HasIndex("EquipmentId");

      b.ToTable("EquipmentIssueRatesByDanger", (string)null);
    });

    modelBuilder.Entity("RiskManagement.Entities.EquipmentIssue.EquipmentIssueRateByProfession", b =>
    {
      b.Property<ulong>("Id")
        .ValueGeneratedOnAdd()
        .HasColumnType("INTEGER");

      b.Property<ulong>("EquipmentId")
        .HasColumnType("INTEGER");

      b.Property<string>("IndexNumber")
        .IsRequired()
        .HasColumnType("TEXT");

      b.Property<string>("Note")
        .HasColumnType("TEXT");

      b.Property<ulong>("ProfStandardCodeId")
        .HasColumnType("INTEGER");

      b.Property<uint?>("Rate")
        .HasColumnType("INTEGER");

      b.Property<string>("Unit")
        .HasColumnType("TEXT");

      b.HasKey("Id");

      b.HasIndex("EquipmentId");

      b.HasIndex("ProfStandardCodeId");

      b.ToTable("EquipmentIssueRatesByProfession", (string)null);
    });

    // Consequence keeps its Factor in a column named Factor. Exposure and Frequency below map
    // their own Factor properties to prefixed columns, so the three do not collide in the shared
    // table.
    modelBuilder.Entity("RiskManagement.Entities.Directory.Consequence", b =>
    {
      b.HasBaseType("RiskManagement.Entities.Directory.Directory");

      b.Property<double>("Factor")
        .HasColumnType("REAL");

      b.HasDiscriminator().HasValue("Consequence");
    });

    modelBuilder.Entity("RiskManagement.Entities.Directory.DangerFactor", b =>
    {
      b.HasBaseType("RiskManagement.Entities.Directory.Directory");

      b.HasDiscriminator().HasValue("DangerFactor");
    });

    modelBuilder.Entity("RiskManagement.Entities.Directory.DangerSource", b =>
    {
      b.HasBaseType("RiskManagement.Entities.Directory.Directory");

      b.HasDiscriminator().HasValue("DangerSource");
    });

    modelBuilder.Entity("RiskManagement.Entities.Directory.Equipment", b =>
    {
      b.HasBaseType("RiskManagement.Entities.Directory.Directory");

      b.Property<string>("Type")
        .HasColumnType("TEXT");

      b.HasDiscriminator().HasValue("Equipment");
    });

    modelBuilder.Entity("RiskManagement.Entities.Directory.EstimateObject", b =>
    {
      b.HasBaseType("RiskManagement.Entities.Directory.Directory");

      b.HasDiscriminator().HasValue("EstimateObject");
    });

    modelBuilder.Entity("RiskManagement.Entities.Directory.Exposure", b =>
    {
      b.HasBaseType("RiskManagement.Entities.Directory.Directory");

      b.Property<double>("Factor")
        .HasColumnType("REAL")
        .HasColumnName("Exposure_Factor");

      b.HasDiscriminator().HasValue("Exposure");
    });

    modelBuilder.Entity("RiskManagement.Entities.Directory.Frequency", b =>
    {
      b.HasBaseType("RiskManagement.Entities.Directory.Directory");

      b.Property<double>("Factor")
        .HasColumnType("REAL")
        .HasColumnName("Frequency_Factor");

      b.HasDiscriminator().HasValue("Frequency");
    });

    modelBuilder.Entity("RiskManagement.Entities.Directory.Measure", b =>
    {
      b.HasBaseType("RiskManagement.Entities.Directory.Directory");

      // The model marks Periodicity and Responsible as required for measures. ReadSharedMeasures
      // still reads them with "as string", which yields null if a row holds NULL.
      b.Property<string>("Periodicity")
        .IsRequired()
        .HasColumnType("TEXT");

      b.Property<string>("Responsible")
        .IsRequired()
        .HasColumnType("TEXT");

      b.HasDiscriminator().HasValue("Measure");
    });

    modelBuilder.Entity("RiskManagement.Entities.Directory.ProfStandardCode", b =>
    {
      b.HasBaseType("RiskManagement.Entities.Directory.Directory");

      b.Property<string>("Description")
        .IsRequired()
        .HasColumnType("TEXT");

      b.HasDiscriminator().HasValue("ProfStandardCode");
    });

    modelBuilder.Entity("ConsequenceDanger", b =>
    {
      // Deleting either side of a join-table link cascades and removes the link row.
      b.HasOne("RiskManagement.Entities.Directory.Consequence", null)
        .WithMany()
        .HasForeignKey("ConsequencesId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.HasOne("RiskManagement.Entities.Directory.Danger", null)
        .WithMany()
        .HasForeignKey("DangersId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();
    });

    modelBuilder.Entity("DangerDangerFactor", b =>
    {
      b.HasOne("RiskManagement.Entities.Directory.DangerFactor", null)
        .WithMany()
        .HasForeignKey("DangerFactorsId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.HasOne("RiskManagement.Entities.Directory.Danger", null)
        .WithMany()
        .HasForeignKey("DangersId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();
    });

    modelBuilder.Entity("DangerDangerSource", b =>
    {
      b.HasOne("RiskManagement.Entities.Directory.DangerSource", null)
        .WithMany()
        .HasForeignKey("DangerSourcesId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.HasOne("RiskManagement.Entities.Directory.Danger", null)
        .WithMany()
        .HasForeignKey("DangersId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();
    });

    modelBuilder.Entity("DangerEstimateObject", b =>
    {
      b.HasOne("RiskManagement.Entities.Directory.Danger", null)
        .WithMany()
        .HasForeignKey("DangersId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.HasOne("RiskManagement.Entities.Directory.EstimateObject", null)
        .WithMany()
        .HasForeignKey("EstimateObjectsId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();
    });

    modelBuilder.Entity("DangerExposure", b =>
    {
      b.HasOne("RiskManagement.Entities.Directory.Danger", null)
        .WithMany()
        .HasForeignKey("DangersId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.HasOne("RiskManagement.Entities.Directory.Exposure", null)
        .WithMany()
        .HasForeignKey("ExposuresId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();
    });

    modelBuilder.Entity("DangerFactorDangerSource", b =>
    {
      b.HasOne("RiskManagement.Entities.Directory.DangerFactor", null)
        .WithMany()
        .HasForeignKey("DangerFactorsId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.HasOne("RiskManagement.Entities.Directory.DangerSource", null)
        .WithMany()
        .HasForeignKey("DangerSourcesId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();
    });

    modelBuilder.Entity("DangerFrequency", b =>
    {
      b.HasOne("RiskManagement.Entities.Directory.Danger", null)
        .WithMany()
        .HasForeignKey("DangersId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.HasOne("RiskManagement.Entities.Directory.Frequency", null)
        .WithMany()
        .HasForeignKey("FrequenciesId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();
    });

    modelBuilder.Entity("DangerMeasure", b =>
    {
      b.HasOne("RiskManagement.Entities.Directory.Danger", null)
        .WithMany()
        .HasForeignKey("DangersId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.HasOne("RiskManagement.Entities.Directory.Measure", null)
        .WithMany()
        .HasForeignKey("MeasuresId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();
    });

    modelBuilder.Entity("DangerProfStandardCode", b =>
    {
      b.HasOne("RiskManagement.Entities.Directory.Danger", null)
        .WithMany()
        .HasForeignKey("DangersId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.HasOne("RiskManagement.Entities.Directory.ProfStandardCode", null)
        .WithMany()
        .HasForeignKey("ProfStandardCodesId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();
    });

    modelBuilder.Entity("RiskManagement.Entities.Company.Commission", b =>
    {
      // A commission requires both a chairman employee and a company. Deleting either one cascades
      // to the commission.
      b.HasOne("RiskManagement.Entities.Company.Employee", "Chairman")
        .WithMany()
        .HasForeignKey("ChairmanId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.HasOne("RiskManagement.Entities.Company.Company", "Company")
        .WithMany("Commissions")
        .HasForeignKey("CompanyId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.Navigation("Chairman");

      b.Navigation("Company");
    });

    modelBuilder.Entity("RiskManagement.Entities.Company.CommissionMember", b =>
    {
      b.HasOne("RiskManagement.Entities.Company.Commission", "Commission")
        .WithMany("Members")
        .HasForeignKey("CommissionId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.HasOne("RiskManagement.Entities.Company.Employee", "Employee")
        .WithMany("CommissionMembership")
        .HasForeignKey("EmployeeId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.Navigation("Commission");

      b.Navigation("Employee");
    });

    modelBuilder.Entity("RiskManagement.Entities.Company.Department", b =>
    {
      // The company link of a department is optional, with no delete behavior configured here. EF
      // applies its default for optional relationships.
      b.HasOne("RiskManagement.Entities.Company.Company", null)
        .WithMany("Departments")
        .HasForeignKey("CompanyId");
    });

    modelBuilder.Entity("RiskManagement.Entities.Company.Employee", b =>
    {
      b.HasOne("RiskManagement.Entities.Company.Company", "Company")
        .WithMany("Employees")
        .HasForeignKey("CompanyId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.Navigation("Company");
    });

    modelBuilder.Entity("RiskManagement.Entities.Company.Workplace", b =>
    {
      // A workplace may have no department and no profession code, because both foreign keys are
      // nullable.
      b.HasOne("RiskManagement.Entities.Company.Department", null)
        .WithMany("Workplaces")
        .HasForeignKey("DepartmentId");

      b.HasOne("RiskManagement.Entities.Directory.ProfStandardCode", "ProfStandardCode")
        .WithMany()
        .HasForeignKey("ProfStandardCodeId");

      b.Navigation("ProfStandardCode");
    });

    modelBuilder.Entity("RiskManagement.Entities.EquipmentIssue.EquipmentIssueRateByDanger", b =>
    {
      // The auxiliary equipment link is optional. The main equipment and the danger are required
      // and cascade on delete.
      b.HasOne("RiskManagement.Entities.Directory.Equipment", "AuxEquipment")
        .WithMany()
        .HasForeignKey("AuxEquipmentId");

      b.HasOne("RiskManagement.Entities.Directory.Danger", "Danger")
        .WithMany()
        .HasForeignKey("DangerId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.HasOne("RiskManagement.Entities.Directory.Equipment", "Equipment")
        .WithMany()
        .HasForeignKey("EquipmentId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.Navigation("AuxEquipment");

      b.Navigation("Danger");

      b.Navigation("Equipment");
    });

    modelBuilder.Entity("RiskManagement.Entities.EquipmentIssue.EquipmentIssueRateByProfession", b =>
    {
      b.HasOne("RiskManagement.Entities.Directory.Equipment", "Equipment")
        .WithMany()
        .HasForeignKey("EquipmentId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.HasOne("RiskManagement.Entities.Directory.ProfStandardCode", "ProfStandardCode")
        .WithMany()
        .HasForeignKey("ProfStandardCodeId")
        .OnDelete(DeleteBehavior.Cascade)
        .IsRequired();

      b.Navigation("Equipment");

      b.Navigation("ProfStandardCode");
    });

    // These trailing blocks only declare the collection navigations on the principal side of
    // relationships configured above.
    modelBuilder.Entity("RiskManagement.Entities.Company.Commission", b =>
    {
      b.Navigation("Members");
    });

    modelBuilder.Entity("RiskManagement.Entities.Company.Company", b =>
    {
      b.Navigation("Commissions");

      b.Navigation("Departments");

      b.Navigation("Employees");
    });

    modelBuilder.Entity("RiskManagement.Entities.Company.Department", b =>
    {
      b.Navigation("Workplaces");
    });

    modelBuilder.Entity("RiskManagement.Entities.Company.Employee", b =>
    {
      b.Navigation("CommissionMembership");
    });
#pragma warning restore 612, 618
  }

  /// <summary>
  /// Builds a SQLite connection from the "Default" entry under ConnectionStrings in
  /// appsettings.json, located next to the entry assembly. AddJsonFile is not marked optional, so a
  /// missing file throws. A missing entry gives a null connection string.
  /// </summary>
  private IDbConnection CreateConnection()
  {
    var configurationPath = Path.Combine(
      Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
      "appsettings.json");
    var configuration = new ConfigurationBuilder()
      .AddJsonFile(configurationPath)
      .Build();
    var connectionString = configuration.GetConnectionString("Default");
    return new SqliteConnection(connectionString);
  }
}
