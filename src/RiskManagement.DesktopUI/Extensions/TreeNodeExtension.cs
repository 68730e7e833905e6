namespace RiskManagement.DesktopUI.Extensions;

/// <summary>
/// Navigation helpers for the TreeView hierarchy.
/// </summary>
public static class TreeNodeExtension
{
    /// <summary> Объект ближайшего родительского узла, имеющий тип <typeparamref name="T"/>, или null. </summary>
    public static T FindParent<T>(this TreeNode node) where T : class
    {
        // The search starts at the parent, so the node's own Tag is never returned. A null node
        // yields null.
        for (var parent = node?.Parent; parent != null; parent = parent.Parent)
        {
            // The nearest matching ancestor wins. Tags of other types, or null, are skipped on the
            // way to the root.
            if (parent.Tag is T tag)
                return tag;
        }

        return null;
    }
}
