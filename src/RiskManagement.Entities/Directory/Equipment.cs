/*
 * Directory entry for equipment that adds a Type text to the base fields.
 */
namespace RiskManagement.Entities.Directory;

public class Equipment : Directory
{
    public string Type { get; set; } = null!;
}
