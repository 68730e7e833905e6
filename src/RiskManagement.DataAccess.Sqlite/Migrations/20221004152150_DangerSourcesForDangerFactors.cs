/*
 * Replaces the Type column on the Directories table with a many-to-many link between danger
 * factors and danger sources, stored in a new DangerFactorToDangerSource table. Up and Down are
 * inverse schema steps that the EF Core migrations runner applies or reverts in order.
 * BuildTargetModel describes the complete entity model as it stands after Up. Because DangerFactor
 * and DangerSource are both stored in the shared Directories table and told apart by
 * Discriminator, both foreign keys of the new table point at Directories.Id. Reverting with Down
 * restores the shape of the Type column but not the values it held.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using RiskManagement.DataAccess.Sqlite;

#nullable disable

#pragma warning disable CA1014

namespace RiskManagement.DataAccess.Sqlite.Migrations
{
    /// <summary>
    /// DbContext binds this migration to Context, so only that context's migration set picks it up.
    /// The Migration attribute string is the id EF Core sorts migrations by and records in its
    /// history table once Up has run. Renaming it makes an already-migrated database treat this
    /// step as not yet applied.
    /// </summary>
    [DbContext(typeof(Context))]
    [Migration("20221004152150_DangerSourcesForDangerFactors")]
    public class DangerSourcesForDangerFactors : Migration
    {
        /// <summary>
        ///     Накатывает миграцию.
        /// </summary>
        /// <param name="migrationBuilder">Построитель.</param>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Any values stored in Type are discarded here, so a later Down cannot bring them
            // back. Nothing in the new table refers to Type, so this step and the table creation
            // below do not depend on each other's order.
            migrationBuilder.DropColumn("Type", "Directories");

            // Each row pairs one danger factor id with one danger source id, and both columns are
            // non-null. For example, linking factor 5 to sources 7 and 9 stores two rows, (5, 7)
            // and (5, 9).
            migrationBuilder.CreateTable(
                "DangerFactorToDangerSource",
                table => new
                         {
                             DangerFactorsId = table.Column<ulong>("INTEGER", nullable: false),
                             DangerSourcesId = table.Column<ulong>("INTEGER", nullable: false)
                         },
                constraints: table =>
                             {
                                 // The composite key makes each factor–source pair unique, so
                                 // inserting (5, 7) a second time fails. DangerFactorsId is the
                                 // leading key column, so the key's own index also serves lookups
                                 // of all sources for one factor.
                                 table.PrimaryKey("PK_DangerFactorToDangerSource", x => new
                                                                                        {
                                                                                            x.DangerFactorsId,
                                                                                            x.DangerSourcesId
                                                                                        });

                                 // The foreign key targets Directories.Id because danger factors
                                 // live in the shared Directories table. The database checks only
                                 // that the id exists there, not that the row's Discriminator is
                                 // "DangerFactor"; that restriction comes from the typed
                                 // relationship in the model. With cascade, deleting Directories
                                 // row 5 also deletes the link rows (5, 7) and (5, 9).
                                 table.ForeignKey(
                                     "FK_DangerFactorToDangerSource_Directories_DangerFactorsId",
                                     x => x.DangerFactorsId,
                                     "Directories",
                                     "Id",
                                     onDelete: ReferentialAction.Cascade);

                                 // This is the mirror key for the source side, also cascading.
                                 // Deleting source 7 removes (5, 7) but leaves factor 5 and its
                                 // link (5, 9) in place.
                                 table.ForeignKey(
                                     "FK_DangerFactorToDangerSource_Directories_DangerSourcesId",
                                     x => x.DangerSourcesId,
                                     "Directories",
                                     "Id",
                                     onDelete: ReferentialAction.Cascade);
                             });

            // DangerSourcesId is the second key column, so the primary key index cannot seek on it
            // alone. This index lets lookups of all factors for a given source use an index,
            // including the search for referencing rows when a source row is deleted with cascade.
            migrationBuilder.CreateIndex(
                "IX_DangerFactorToDangerSource_DangerSourcesId",
                "DangerFactorToDangerSource",
                "DangerSourcesId");
        }

        /// <summary>
        ///     Откатывает миграцию.
        /// </summary>
        /// <param name="migrationBuilder">Построитель.</param>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The table is removed before Type is re-added, the reverse of Up's order. Every
            // stored factor–source link is lost.
            migrationBuilder.DropTable("DangerFactorToDangerSource");

            // The column is re-added as a nullable int, so existing Directories rows can take NULL
            // without a default value. The values dropped in Up are not restored, and every
            // existing row ends up with NULL here.
            migrationBuilder.AddColumn<int>("Type", "Directories", "INTEGER", nullable: true);
        }

        /// <summary>
        ///     Создаёт модель целевой базы данных.
        /// </summary>
        /// <param name="modelBuilder">Построитель.</param>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // This annotation is model metadata only and maps to no column or table.
            modelBuilder
               .HasAnnotation("ProductVersion", "5.0.6");

            // This join entity has no CLR class and is identified by its string name. It links
            // Consequence and Danger and is mapped to the table DangerToConsequence, whose name
            // differs from the entity name through ToTable.
            modelBuilder.Entity("ConsequenceDanger", b =>
                                                     {
                                                         b.Property<ulong>("ConsequencesId")
                                                          .HasColumnType("INTEGER");

                                                         b.Property<ulong>("DangersId")
                                                          .HasColumnType("INTEGER");

                                                         // The key column order is (ConsequencesId,
                                                         // DangersId). Each pair is unique, and the key's
                                                         // index serves lookups by ConsequencesId.
                                                         b.HasKey("ConsequencesId", "DangersId");

                                                         // The extra index covers the second key column.
                                                         // Every join entity below follows the same pattern:
                                                         // a key over both ids and a separate index on the
                                                         // column that does not lead the key.
                                                         b.HasIndex("DangersId");

                                                         // The table name here must match the real table, or
                                                         // queries through this join entity address a table
                                                         // that does not exist.
                                                         b.ToTable("DangerToConsequence");
                                                     });

            // This join entity links DangerFactor and Danger in the table DangerToFactor. The key
            // leads with DangerFactorsId, so DangersId gets the separate index.
            modelBuilder.Entity("DangerDangerFactor", b =>
                                                      {
                                                          b.Property<ulong>("DangerFactorsId")
                                                           .HasColumnType("INTEGER");

                                                          b.Property<ulong>("DangersId")
                                                           .HasColumnType("INTEGER");

                                                          b.HasKey("DangerFactorsId", "DangersId");

                                                          b.HasIndex("DangersId");

                                                          b.ToTable("DangerToFactor");
                                                      });

            // This join entity links DangerSource and Danger in the table DangerToSource.
            // DangerSourcesId leads the key, so DangersId is indexed separately.
            modelBuilder.Entity("DangerDangerSource", b =>
                                                      {
                                                          b.Property<ulong>("DangerSourcesId")
                                                           .HasColumnType("INTEGER");

                                                          b.Property<ulong>("DangersId")
                                                           .HasColumnType("INTEGER");

                                                          b.HasKey("DangerSourcesId", "DangersId");

                                                          b.HasIndex("DangersId");

                                                          b.ToTable("DangerToSource");
                                                      });

            // Here the key leads with DangersId, so the separate index is on EstimateObjectsId
            // instead; which column gets the extra index follows the key order, not the Danger
            // side. The table is DangerToEstimateObject.
            modelBuilder.Entity("DangerEstimateObject", b =>
                                                        {
                                                            b.Property<ulong>("DangersId")
                                                             .HasColumnType("INTEGER");

                                                            b.Property<ulong>("EstimateObjectsId")
                                                             .HasColumnType("INTEGER");

                                                            b.HasKey("DangersId", "EstimateObjectsId");

                                                            b.HasIndex("EstimateObjectsId");

                                                            b.ToTable("DangerToEstimateObject");
                                                        });

            // This join entity links Danger and Exposure in the table DangerToExposure. DangersId
            // leads the key, so ExposuresId is indexed.
            modelBuilder.Entity("DangerExposure", b =>
                                                  {
                                                      b.Property<ulong>("DangersId")
                                                       .HasColumnType("INTEGER");

                                                      b.Property<ulong>("ExposuresId")
                                                       .HasColumnType("INTEGER");

                                                      b.HasKey("DangersId", "ExposuresId");

                                                      b.HasIndex("ExposuresId");

                                                      b.ToTable("DangerToExposure");
                                                  });

            // This describes the same table that Up creates, with the same name, key order and
            // extra index on DangerSourcesId. Any change here that Up does not make leaves the
            // described model and the real schema out of step.
            modelBuilder.Entity("DangerFactorDangerSource", b =>
                                                            {
                                                                b.Property<ulong>("DangerFactorsId")
                                                                 .HasColumnType("INTEGER");

                                                                b.Property<ulong>("DangerSourcesId")
                                                                 .HasColumnType("INTEGER");

                                                                // The key order must stay (DangerFactorsId,
                                                                // DangerSourcesId) to match the primary key built in
                                                                // Up.
                                                                b.HasKey("DangerFactorsId", "DangerSourcesId");

                                                                b.HasIndex("DangerSourcesId");

                                                                b.ToTable("DangerFactorToDangerSource");
                                                            });

            // This join entity links Danger and Frequency in the table DangerToFrequency, with
            // FrequenciesId indexed because DangersId leads the key.
            modelBuilder.Entity("DangerFrequency", b =>
                                                   {
                                                       b.Property<ulong>("DangersId")
                                                        .HasColumnType("INTEGER");

                                                       b.Property<ulong>("FrequenciesId")
                                                        .HasColumnType("INTEGER");

                                                       b.HasKey("DangersId", "FrequenciesId");

                                                       b.HasIndex("FrequenciesId");

                                                       b.ToTable("DangerToFrequency");
                                                   });

            // This join entity links Danger and Measure in the table DangerToMeasure, with the
            // extra index on MeasuresId.
            modelBuilder.Entity("DangerMeasure", b =>
                                                 {
                                                     b.Property<ulong>("DangersId")
                                                      .HasColumnType("INTEGER");

                                                     b.Property<ulong>("MeasuresId")
                                                      .HasColumnType("INTEGER");

                                                     b.HasKey("DangersId", "MeasuresId");

                                                     b.HasIndex("MeasuresId");

                                                     b.ToTable("DangerToMeasure");
                                                 });

            // This join entity links Danger and ProfStandardCode in the table
            // DangerToProfStandardCode. ProfStandardCode rows live in Directories, so this table's
            // second id refers to that shared table.
            modelBuilder.Entity("DangerProfStandardCode", b =>
                                                          {
                                                              b.Property<ulong>("DangersId")
                                                               .HasColumnType("INTEGER");

                                                              b.Property<ulong>("ProfStandardCodesId")
                                                               .HasColumnType("INTEGER");

                                                              b.HasKey("DangersId", "ProfStandardCodesId");

                                                              b.HasIndex("ProfStandardCodesId");

                                                              b.ToTable("DangerToProfStandardCode");
                                                          });

            // Company is mapped to its own Companies table. None of its string properties is
            // marked IsRequired, so each maps to a nullable TEXT column.
            modelBuilder.Entity("RiskManagement.Domain.Company.Company", b =>
                                                                         {
                                                                             // ValueGeneratedOnAdd means the database assigns Id
                                                                             // on insert, so new entities are saved with no id of
                                                                             // their own.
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

                                                                             b.Property<string>("RiskEstimate")
                                                                              .HasColumnType("TEXT");

                                                                             b.Property<string>("ShortName")
                                                                              .HasColumnType("TEXT");

                                                                             // Id is the single-column key. Department.CompanyId
                                                                             // refers to it.
                                                                             b.HasKey("Id");

                                                                             b.ToTable("Companies");
                                                                         });

            // Department is mapped to the Departments table and belongs to at most one company
            // through CompanyId.
            modelBuilder.Entity("RiskManagement.Domain.Company.Department", b =>
                                                                            {
                                                                                b.Property<ulong>("Id")
                                                                                 .ValueGeneratedOnAdd()
                                                                                 .HasColumnType("INTEGER");

                                                                                b.Property<string>("Address")
                                                                                 .HasColumnType("TEXT");

                                                                                // The nullable type makes the company link optional,
                                                                                // so a department row may have no company. The
                                                                                // relationship itself is configured at the
                                                                                // Department block further below.
                                                                                b.Property<ulong?>("CompanyId")
                                                                                 .HasColumnType("INTEGER");

                                                                                b.Property<string>("Name")
                                                                                 .HasColumnType("TEXT");

                                                                                b.Property<string>("Note")
                                                                                 .HasColumnType("TEXT");

                                                                                b.HasKey("Id");

                                                                                // This index speeds finding all departments of one
                                                                                // company, which is what the Company.Departments
                                                                                // collection loads.
                                                                                b.HasIndex("CompanyId");

                                                                                b.ToTable("Departments");
                                                                            });

            // Workplace is mapped to the Workplaces table and optionally points at both a
            // department and a profession-standard code.
            modelBuilder.Entity("RiskManagement.Domain.Company.Workplace", b =>
                                                                           {
                                                                               b.Property<ulong>("Id")
                                                                                .ValueGeneratedOnAdd()
                                                                                .HasColumnType("INTEGER");

                                                                               b.Property<string>("ClassifierCode")
                                                                                .HasColumnType("TEXT");

                                                                               b.Property<string>("Code")
                                                                                .HasColumnType("TEXT");

                                                                               // Dangers is a plain TEXT column on the workplace.
                                                                               // No key or relationship to the Dangers table is
                                                                               // declared for it.
                                                                               b.Property<string>("Dangers")
                                                                                .HasColumnType("TEXT");

                                                                               // The nullable department id makes a workplace's
                                                                               // department optional. It backs the
                                                                               // Department.Workplaces collection.
                                                                               b.Property<ulong?>("DepartmentId")
                                                                                .HasColumnType("INTEGER");

                                                                               // EmployeeCount is a non-nullable uint, so each
                                                                               // workplace row carries a count, with zero as the
                                                                               // lowest value the type allows.
                                                                               b.Property<uint>("EmployeeCount")
                                                                                .HasColumnType("INTEGER");

                                                                               // Equipment is stored as TEXT on the workplace
                                                                               // itself. No relationship to the Equipment directory
                                                                               // type is declared for it.
                                                                               b.Property<string>("Equipment")
                                                                                .HasColumnType("TEXT");

                                                                               b.Property<string>("Name")
                                                                                .HasColumnType("TEXT");

                                                                               // This nullable id refers to a ProfStandardCode,
                                                                               // which is stored in Directories, so it holds a
                                                                               // Directories.Id or NULL.
                                                                               b.Property<ulong?>("ProfStandardCodeId")
                                                                                .HasColumnType("INTEGER");

                                                                               b.HasKey("Id");

                                                                               b.HasIndex("DepartmentId");

                                                                               // This index supports loading workplaces by
                                                                               // profession-standard code and checking references
                                                                               // when a code row is deleted.
                                                                               b.HasIndex("ProfStandardCodeId");

                                                                               b.ToTable("Workplaces");
                                                                           });

            // Danger has its own Dangers table and is not part of the Directory hierarchy. Every
            // Danger join table therefore refers to Dangers.Id on one side and Directories.Id on
            // the other.
            modelBuilder.Entity("RiskManagement.Domain.Directory.Danger", b =>
                                                                          {
                                                                              b.Property<ulong>("Id")
                                                                               .ValueGeneratedOnAdd()
                                                                               .HasColumnType("INTEGER");

                                                                              b.Property<string>("Category")
                                                                               .HasColumnType("TEXT");

                                                                              // SQLite has no boolean type, so IsArchived is
                                                                              // stored as an INTEGER, 0 or 1.
                                                                              b.Property<bool>("IsArchived")
                                                                               .HasColumnType("INTEGER");

                                                                              b.Property<string>("Name")
                                                                               .HasColumnType("TEXT");

                                                                              b.HasKey("Id");

                                                                              b.ToTable("Dangers");
                                                                          });

            // Directory is the root of a table-per-hierarchy mapping. Each type below that calls
            // HasBaseType with this name shares the Directories table and its Id sequence.
            modelBuilder.Entity("RiskManagement.Domain.Directory.Directory", b =>
                                                                             {
                                                                                 b.Property<ulong>("Id")
                                                                                  .ValueGeneratedOnAdd()
                                                                                  .HasColumnType("INTEGER");

                                                                                 // Discriminator is required because it decides which
                                                                                 // CLR type each row loads as. For example, a row
                                                                                 // holding "DangerSource" materialises as a
                                                                                 // DangerSource, and one holding "Frequency" as a
                                                                                 // Frequency.
                                                                                 b.Property<string>("Discriminator")
                                                                                  .IsRequired()
                                                                                  .HasColumnType("TEXT");

                                                                                 // Value belongs to the base type, so every directory
                                                                                 // row, whatever its subtype, has this column.
                                                                                 b.Property<string>("Value")
                                                                                  .HasColumnType("TEXT");

                                                                                 b.HasKey("Id");

                                                                                 b.ToTable("Directories");

                                                                                 // Plain Directory rows that are not a subtype store
                                                                                 // "Directory" as their discriminator.
                                                                                 b.HasDiscriminator<string>("Discriminator").HasValue("Directory");
                                                                             });

            // Consequence adds one column, Factor, to the shared Directories table. Rows of other
            // subtypes leave that column empty.
            modelBuilder.Entity("RiskManagement.Domain.Directory.Consequence", b =>
                                                                               {
                                                                                   b.HasBaseType("RiskManagement.Domain.Directory.Directory");

                                                                                   // Consequence keeps the plain column name "Factor".
                                                                                   // Exposure and Frequency also have a Factor
                                                                                   // property, so they are given their own column names
                                                                                   // to avoid sharing this one.
                                                                                   b.Property<double>("Factor")
                                                                                    .HasColumnType("REAL");

                                                                                   b.HasDiscriminator().HasValue("Consequence");
                                                                               });

            // DangerFactor adds no columns; only the discriminator value "DangerFactor" tells its
            // rows apart. These rows are the targets of DangerFactorToDangerSource.DangerFactorsId
            // and DangerToFactor.
            modelBuilder.Entity("RiskManagement.Domain.Directory.DangerFactor", b =>
                                                                                {
                                                                                    b.HasBaseType("RiskManagement.Domain.Directory.Directory");

                                                                                    b.HasDiscriminator().HasValue("DangerFactor");
                                                                                });

            // DangerSource likewise adds no columns. Its rows are the targets of
            // DangerFactorToDangerSource.DangerSourcesId and DangerToSource.
            modelBuilder.Entity("RiskManagement.Domain.Directory.DangerSource", b =>
                                                                                {
                                                                                    b.HasBaseType("RiskManagement.Domain.Directory.Directory");

                                                                                    b.HasDiscriminator().HasValue("DangerSource");
                                                                                });

            // Equipment adds no columns of its own and is distinguished only by the discriminator
            // value "Equipment".
            modelBuilder.Entity("RiskManagement.Domain.Directory.Equipment", b =>
                                                                             {
                                                                                 b.HasBaseType("RiskManagement.Domain.Directory.Directory");

                                                                                 b.HasDiscriminator().HasValue("Equipment");
                                                                             });

            // EstimateObject adds no columns. Its rows are linked to dangers through
            // DangerToEstimateObject.
            modelBuilder.Entity("RiskManagement.Domain.Directory.EstimateObject", b =>
                                                                                  {
                                                                                      b.HasBaseType("RiskManagement.Domain.Directory.Directory");

                                                                                      b.HasDiscriminator().HasValue("EstimateObject");
                                                                                  });

            // Exposure adds its own factor column to the shared table.
            modelBuilder.Entity("RiskManagement.Domain.Directory.Exposure", b =>
                                                                            {
                                                                                b.HasBaseType("RiskManagement.Domain.Directory.Directory");

                                                                                // HasColumnName keeps this Factor apart from
                                                                                // Consequence's. For example, an Exposure row with
                                                                                // factor 0.5 stores 0.5 in Exposure_Factor, while
                                                                                // its Factor and Frequency_Factor columns stay
                                                                                // empty.
                                                                                b.Property<double>("Factor")
                                                                                 .HasColumnType("REAL")
                                                                                 .HasColumnName("Exposure_Factor");

                                                                                b.HasDiscriminator().HasValue("Exposure");
                                                                            });

            // Frequency adds its own factor column to the shared table.
            modelBuilder.Entity("RiskManagement.Domain.Directory.Frequency", b =>
                                                                             {
                                                                                 b.HasBaseType("RiskManagement.Domain.Directory.Directory");

                                                                                 // This is the third distinct factor column. A
                                                                                 // Frequency row's value lives only in
                                                                                 // Frequency_Factor, so renaming it here changes
                                                                                 // which column every Frequency reads.
                                                                                 b.Property<double>("Factor")
                                                                                  .HasColumnType("REAL")
                                                                                  .HasColumnName("Frequency_Factor");

                                                                                 b.HasDiscriminator().HasValue("Frequency");
                                                                             });

            // Measure adds no columns. Its rows are linked to dangers through DangerToMeasure.
            modelBuilder.Entity("RiskManagement.Domain.Directory.Measure", b =>
                                                                           {
                                                                               b.HasBaseType("RiskManagement.Domain.Directory.Directory");

                                                                               b.HasDiscriminator().HasValue("Measure");
                                                                           });

            // ProfStandardCode is the subtype that Workplace.ProfStandardCodeId and
            // DangerToProfStandardCode refer to.
            modelBuilder.Entity("RiskManagement.Domain.Directory.ProfStandardCode", b =>
                                                                                    {
                                                                                        b.HasBaseType("RiskManagement.Domain.Directory.Directory");

                                                                                        // Description exists only for this subtype, so for
                                                                                        // rows of any other subtype the column stays empty.
                                                                                        b.Property<string>("Description")
                                                                                         .HasColumnType("TEXT");

                                                                                        b.HasDiscriminator().HasValue("ProfStandardCode");
                                                                                    });

            // Relationships are declared in a second pass, after every entity type above exists,
            // since each one names types by string. Each join entity gets two required, cascading
            // foreign keys and no navigation properties of its own, as the null navigation names
            // show.
            modelBuilder.Entity("ConsequenceDanger", b =>
                                                     {
                                                         // ConsequencesId refers to Consequence, whose key is
                                                         // Directories.Id. Required means a link row cannot
                                                         // exist without both ends. Cascade means deleting a
                                                         // consequence removes its link rows but not the
                                                         // danger.
                                                         b.HasOne("RiskManagement.Domain.Directory.Consequence", null)
                                                          .WithMany()
                                                          .HasForeignKey("ConsequencesId")
                                                          .OnDelete(DeleteBehavior.Cascade)
                                                          .IsRequired();

                                                         // DangersId refers to the separate Dangers table.
                                                         // Deleting a danger removes its DangerToConsequence
                                                         // rows.
                                                         b.HasOne("RiskManagement.Domain.Directory.Danger", null)
                                                          .WithMany()
                                                          .HasForeignKey("DangersId")
                                                          .OnDelete(DeleteBehavior.Cascade)
                                                          .IsRequired();
                                                     });

            // The factor side uses the DangerFactor type, so only rows with that discriminator are
            // valid link targets in the model. The database key itself points at Directories.Id.
            modelBuilder.Entity("DangerDangerFactor", b =>
                                                      {
                                                          b.HasOne("RiskManagement.Domain.Directory.DangerFactor", null)
                                                           .WithMany()
                                                           .HasForeignKey("DangerFactorsId")
                                                           .OnDelete(DeleteBehavior.Cascade)
                                                           .IsRequired();

                                                          b.HasOne("RiskManagement.Domain.Directory.Danger", null)
                                                           .WithMany()
                                                           .HasForeignKey("DangersId")
                                                           .OnDelete(DeleteBehavior.Cascade)
                                                           .IsRequired();
                                                      });

            // Danger–source links cascade from both ends in the same way: deleting either the
            // source or the danger removes the DangerToSource row.
            modelBuilder.Entity("DangerDangerSource", b =>
                                                      {
                                                          b.HasOne("RiskManagement.Domain.Directory.DangerSource", null)
                                                           .WithMany()
                                                           .HasForeignKey("DangerSourcesId")
                                                           .OnDelete(DeleteBehavior.Cascade)
                                                           .IsRequired();

                                                          b.HasOne("RiskManagement.Domain.Directory.Danger", null)
                                                           .WithMany()
                                                           .HasForeignKey("DangersId")
                                                           .OnDelete(DeleteBehavior.Cascade)
                                                           .IsRequired();
                                                      });

            // In this block the Danger side is declared first, matching the key order (DangersId,
            // EstimateObjectsId). Both ends still cascade.
            modelBuilder.Entity("DangerEstimateObject", b =>
                                                        {
                                                            b.HasOne("RiskManagement.Domain.Directory.Danger", null)
                                                             .WithMany()
                                                             .HasForeignKey("DangersId")
                                                             .OnDelete(DeleteBehavior.Cascade)
                                                             .IsRequired();

                                                            b.HasOne("RiskManagement.Domain.Directory.EstimateObject", null)
                                                             .WithMany()
                                                             .HasForeignKey("EstimateObjectsId")
                                                             .OnDelete(DeleteBehavior.Cascade)
                                                             .IsRequired();
                                                        });

            // Removing an Exposure row or a Danger removes the DangerToExposure rows that refer to
            // it.
            modelBuilder.Entity("DangerExposure", b =>
                                                  {
                                                      b.HasOne("RiskManagement.Domain.Directory.Danger", null)
                                                       .WithMany()
                                                       .HasForeignKey("DangersId")
                                                       .OnDelete(DeleteBehavior.Cascade)
                                                       .IsRequired();

                                                      b.HasOne("RiskManagement.Domain.Directory.Exposure", null)
                                                       .WithMany()
                                                       .HasForeignKey("ExposuresId")
                                                       .OnDelete(DeleteBehavior.Cascade)
                                                       .IsRequired();
                                                  });

            // This is the model side of the table created in Up. The typed targets DangerFactor
            // and DangerSource restrict which directory rows may be linked, while the database
            // keys point only at Directories.
            modelBuilder.Entity("DangerFactorDangerSource", b =>
                                                            {
                                                                // This relationship is required and cascading,
                                                                // matching the first foreign key in Up.
                                                                b.HasOne("RiskManagement.Domain.Directory.DangerFactor", null)
                                                                 .WithMany()
                                                                 .HasForeignKey("DangerFactorsId")
                                                                 .OnDelete(DeleteBehavior.Cascade)
                                                                 .IsRequired();

                                                                // This relationship is required and cascading,
                                                                // matching the second foreign key in Up on
                                                                // DangerSourcesId.
                                                                b.HasOne("RiskManagement.Domain.Directory.DangerSource", null)
                                                                 .WithMany()
                                                                 .HasForeignKey("DangerSourcesId")
                                                                 .OnDelete(DeleteBehavior.Cascade)
                                                                 .IsRequired();
                                                            });

            // Deleting a frequency or a danger removes their DangerToFrequency link rows.
            modelBuilder.Entity("DangerFrequency", b =>
                                                   {
                                                       b.HasOne("RiskManagement.Domain.Directory.Danger", null)
                                                        .WithMany()
                                                        .HasForeignKey("DangersId")
                                                        .OnDelete(DeleteBehavior.Cascade)
                                                        .IsRequired();

                                                       b.HasOne("RiskManagement.Domain.Directory.Frequency", null)
                                                        .WithMany()
                                                        .HasForeignKey("FrequenciesId")
                                                        .OnDelete(DeleteBehavior.Cascade)
                                                        .IsRequired();
                                                   });

            // Deleting a measure or a danger removes their DangerToMeasure link rows.
            modelBuilder.Entity("DangerMeasure", b =>
                                                 {
                                                     b.HasOne("RiskManagement.Domain.Directory.Danger", null)
                                                      .WithMany()
                                                      .HasForeignKey("DangersId")
                                                      .OnDelete(DeleteBehavior.Cascade)
                                                      .IsRequired();

                                                     b.HasOne("RiskManagement.Domain.Directory.Measure", null)
                                                      .WithMany()
                                                      .HasForeignKey("MeasuresId")
                                                      .OnDelete(DeleteBehavior.Cascade)
                                                      .IsRequired();
                                                 });

            // Deleting a profession-standard code removes its DangerToProfStandardCode rows.
            // Workplaces pointing at the same code are governed by the optional relationship
            // further below instead.
            modelBuilder.Entity("DangerProfStandardCode", b =>
                                                          {
                                                              b.HasOne("RiskManagement.Domain.Directory.Danger", null)
                                                               .WithMany()
                                                               .HasForeignKey("DangersId")
                                                               .OnDelete(DeleteBehavior.Cascade)
                                                               .IsRequired();

                                                              b.HasOne("RiskManagement.Domain.Directory.ProfStandardCode", null)
                                                               .WithMany()
                                                               .HasForeignKey("ProfStandardCodesId")
                                                               .OnDelete(DeleteBehavior.Cascade)
                                                               .IsRequired();
                                                          });

            // Department's link to Company is optional: CompanyId is nullable and not marked
            // IsRequired. No OnDelete is set, so EF Core's default delete behaviour for optional
            // relationships applies.
            modelBuilder.Entity("RiskManagement.Domain.Company.Department", b =>
                                                                            {
                                                                                // WithMany("Departments") names the collection on
                                                                                // Company that holds these departments, and it is
                                                                                // declared as a navigation at the end.
                                                                                b.HasOne("RiskManagement.Domain.Company.Company", null)
                                                                                 .WithMany("Departments")
                                                                                 .HasForeignKey("CompanyId");
                                                                            });

            // Workplace has two optional relationships, to its department and to its
            // profession-standard code. Neither sets a delete behaviour.
            modelBuilder.Entity("RiskManagement.Domain.Company.Workplace", b =>
                                                                           {
                                                                               // This fills the Department.Workplaces collection,
                                                                               // keyed by the nullable DepartmentId.
                                                                               b.HasOne("RiskManagement.Domain.Company.Department", null)
                                                                                .WithMany("Workplaces")
                                                                                .HasForeignKey("DepartmentId");

                                                                               // Only Workplace gets a navigation here, named
                                                                               // ProfStandardCode. WithMany() without a name means
                                                                               // ProfStandardCode has no collection of workplaces.
                                                                               b.HasOne("RiskManagement.Domain.Directory.ProfStandardCode", "ProfStandardCode")
                                                                                .WithMany()
                                                                                .HasForeignKey("ProfStandardCodeId");

                                                                               // This registers ProfStandardCode as a navigation
                                                                               // property on Workplace, tied to the relationship
                                                                               // just configured.
                                                                               b.Navigation("ProfStandardCode");
                                                                           });

            // This declares the Departments collection that the Department relationship refers to
            // by name.
            modelBuilder.Entity("RiskManagement.Domain.Company.Company", b => { b.Navigation("Departments"); });

            // This declares the Workplaces collection on Department, the inverse of
            // Workplace.DepartmentId.
            modelBuilder.Entity("RiskManagement.Domain.Company.Department", b => { b.Navigation("Workplaces"); });
        }
    }
}
