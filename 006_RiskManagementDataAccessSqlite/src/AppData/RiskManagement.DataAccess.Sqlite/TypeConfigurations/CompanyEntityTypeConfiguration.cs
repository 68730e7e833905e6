using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Estimate;

namespace RiskManagement.DataAccess.Sqlite.TypeConfigurations;

public class CompanyEntityTypeConfiguration: IEntityTypeConfiguration<Company>
{
    public void Configure(EntityTypeBuilder<Company> builder)
    {
        builder.Property(e => e.RiskEstimate).HasConversion(o => JsonSerializer.Serialize(o, typeof(CompanyRiskEstimate), (JsonSerializerOptions?)null), v => JsonSerializer.Deserialize<CompanyRiskEstimate>(v, (JsonSerializerOptions?)null));
    }
}
