/*
 * Maps a company's RiskEstimate to a single nullable column holding it as JSON, serialized and
 * read back with default System.Text.Json options.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Estimate;

namespace RiskManagement.DataAccess.Sqlite.TypeConfigurations;

public class CompanyEntityTypeConfiguration: IEntityTypeConfiguration<Company>
{
    /// <summary>
    /// Default options match JSON property names case-sensitively, so renaming a
    /// CompanyRiskEstimate property leaves values stored under the old name unread.
    /// </summary>
    public void Configure(EntityTypeBuilder<Company> builder)
    {
        // оценки у новой организации еще нет: столбец допускает NULL (см. ContextModelSnapshot)
        builder.Property(e => e.RiskEstimate).IsRequired(false).HasConversion(o => JsonSerializer.Serialize(o, typeof(CompanyRiskEstimate), (JsonSerializerOptions?)null), v => JsonSerializer.Deserialize<CompanyRiskEstimate>(v, (JsonSerializerOptions?)null));
    }
}
