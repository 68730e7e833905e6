/*
 * Base type for directory entries, holding an Id, the Value text and an optional Alias.
 */
namespace RiskManagement.Entities.Directory;

public class Directory
{
    public ulong Id { get; set; }

    public string Value { get; set; } = null!;

    public string? Alias { get; set; }

    public override string ToString() => Value ?? string.Empty;

    /// <summary>
    /// Matches any Directory subclass that has the same Id and Value; hashing on Id alone keeps the
    /// hashes of equal objects equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is Directory model)) return false;

        return model.Id == Id && model.Value == Value;
    }

    public override int GetHashCode() => Id.GetHashCode();
}
