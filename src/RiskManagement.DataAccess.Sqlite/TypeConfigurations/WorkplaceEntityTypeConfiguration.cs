/*
 * Stores a workplace's Equipment and Dangers lists each as one JSON text column, converted with
 * default System.Text.Json options on write and read.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Wrappers;

namespace RiskManagement.DataAccess.Sqlite.TypeConfigurations;

public class WorkplaceEntityTypeConfiguration: IEntityTypeConfiguration<Workplace>
{		
    public void Configure(EntityTypeBuilder<Workplace> builder)
    {
        builder.Property(e => e.Equipment).HasConversion(o => JsonSerializer.Serialize(o, typeof(List<EquipmentWrapper>), (JsonSerializerOptions?)null), v => JsonSerializer.Deserialize<List<EquipmentWrapper>>(v, (JsonSerializerOptions?)null));
        // Because the list is a single column value, removing one danger means changing the list
        // and saving the whole workplace, as DirectoryChangeService does through the company
        // repository.
        builder.Property(e => e.Dangers).HasConversion(o => JsonSerializer.Serialize(o, typeof(List<DangerWrapper>), (JsonSerializerOptions?)null), v => JsonSerializer.Deserialize<List<DangerWrapper>>(v, (JsonSerializerOptions?)null));
    }
}
