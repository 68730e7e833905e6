/*
 * Builds and navigates the company tree in companyTree, where each node's Tag holds a Company,
 * Department, Workplace or, under a workplace, a danger wrapper. BuildTree fills the tree top-down
 * by recursion. GetTreePath turns the selected node into the list of Tags from root to leaf, and
 * RestoreTreePath walks such a list back down. Matching is by type and Id rather than by
 * reference, so it also finds nodes whose Tags are different objects with the same Id. Each node's
 * image index comes from the type of its Tag.
 */
using RiskManagement.DesktopUI.Abstractions;
using RiskManagement.DesktopUI.Extensions;
using RiskManagement.DesktopUI.Handlers;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DesktopUI
{
    public partial class MainForm
    {
        /// <summary>
        /// Called with only companies, it clears the tree, adds one root node per company in name
        /// order and recurses into each. Called with a node, it fills that node's children from the
        /// collection of the node's Tag. newNodes is shared across the whole recursion and collects
        /// only children passed to the add callback, never the root company nodes. Both the add and
        /// the edit callbacks recurse, so grandchildren are filled as well.
        /// </summary>
        public IReadOnlyCollection<TreeNode> BuildTree(IReadOnlyCollection<Company> companies, TreeNode node = null, List<TreeNode> newNodes = null)
        {
            if (newNodes == null)
            {
                newNodes = new List<TreeNode>();
            }

            if (node == null)
            {
                companyTree.Nodes.Clear();
                foreach (var company in companies.OrderBy(static o => o.Name))
                {
                    var companyNode = new TreeNode()
                    {
                        Text = company.Name,
                        Tag = company,
                    };
                    companyTree.Nodes.Add(companyNode);
                    BuildTree(companies, companyNode, newNodes);
                }
            }
            else
            {
                if (node.Tag is Company company)
                {
                    FillNode(
                        items: company.Departments.OrderBy(static o => o.Name),
                        node: node,
                        getNodeName: static o => o.Name,
                        onNodeAdd: o =>
                        {
                            newNodes.Add(o);
                            BuildTree(companies, o, newNodes);
                        },
                        onNodeEdit: o =>
                        {
                            BuildTree(companies, o, newNodes);
                        },
                        onNodeRemove: null,
                        checkExistence: true);
                }
                else if (node.Tag is Department department)
                {
                    FillNode(
                        items: department.Workplaces.OrderBy(static o => o.Name),
                        node: node,
                        getNodeName: static o => o.Name,
                        onNodeAdd: o =>
                        {
                            newNodes.Add(o);
                            BuildTree(companies, o, newNodes);
                        },
                        onNodeEdit: o =>
                        {
                            BuildTree(companies, o, newNodes);
                        },
                        onNodeRemove: null,
                        checkExistence: true);
                }
                else if (node.Tag is Workplace workplace)
                {
                    FillNode(
                        items: workplace.Dangers.OrderBy(static o => o.Name),
                        node: node,
                        getNodeName: static o => o.Name,
                        onNodeAdd: o =>
                        {
                            newNodes.Add(o);
                            BuildTree(companies, o, newNodes);
                        },
                        onNodeEdit: o =>
                        {
                            BuildTree(companies, o, newNodes);
                        },
                        onNodeRemove: null,
                        checkExistence: false);
                }
            }

            // The root call (node null) skips this; each company node gets its index in its own
            // recursive call, after its children are filled.
            if (node != null)
            {
                node.ImageIndex = GetNodeImageIndex(node);
            }

            return newNodes;
        }

        /// <summary> Возвращает путь к выбранному в компании элементу. </summary>
        public IReadOnlyCollection<object> GetTreePath()
        {
            var node = companyTree.SelectedNode;
            if (node == null)
            {
                return Array.Empty<object>();
            }

            // Tags are gathered from the selected node up to the root and then reversed, so a
            // danger selected under a workplace yields [company, department, workplace, danger].
            // With nothing selected the result is empty.
            var list = new List<object>();
            while (true)
            {
                list.Add(node.Tag);
                if (node.Parent == null)
                {
                    list.Reverse();
                    return list;
                }

                node = node.Parent;
            }
        }

        /// <summary> Восстанавливает путь к выбранному в компании элементу. </summary>
        public TreeNode RestoreTreePath(IReadOnlyCollection<object> path)
        {
            // Each path item is looked up only among the nodes of the current level, starting with
            // the roots, by the same Tag type and an equal Id; an item of another type never
            // matches.
            var nodes = companyTree.Nodes;
            TreeNode foundNode = null;
            foreach (var item in path)
            {
                foreach (TreeNode node in nodes)
                {
                    if (item is Company comp)
                    {
                        if (node.Tag is Company tagComp)
                        {
                            if (comp.Id == tagComp.Id)
                            {
                                foundNode = node;
                                break;
                            }
                        }
                    }
                    if (item is Department dep)
                    {
                        if (node.Tag is Department tagDep)
                        {
                            if (dep.Id == tagDep.Id)
                            {
                                foundNode = node;
                                break;
                            }
                        }
                    }
                    if (item is Workplace wp)
                    {
                        if (node.Tag is Workplace tagWp)
                        {
                            if (wp.Id == tagWp.Id)
                            {
                                foundNode = node;
                                break;
                            }
                        }
                    }
                    if (item is DangerWrapper danger)
                    {
                        if (node.Tag is DangerWrapper tagDan)
                        {
                            if (danger.Id == tagDan.Id)
                            {
                                foundNode = node;
                                break;
                            }
                        }
                    }
                }

                if (foundNode == null)
                {
                    break;
                }

                // The next path item is searched among the children of the node matched last.
                nodes = foundNode.Nodes;
            }

            // With an empty path or no matching root node, null is returned and the selection is
            // left as it was.
            if (foundNode != null)
            {
                companyTree.SelectedNode = foundNode;
            }

            return foundNode;
        }

        /// <summary>
        /// Expands every ancestor up to the root by recursion; the node itself is expanded only
        /// when it has no parent.
        /// </summary>
        private void ExpandToRoot(TreeNode node)
        {
            if (node.Parent != null)
            {
                node.Parent.Expand();
                ExpandToRoot(node.Parent);
            }
            else
            {
                node.Expand();
            }
        }
        /// <summary>
        /// Maps the Tag type to an image slot: Company 0, Department 1, Workplace 2, and 3 for
        /// anything else, including danger nodes and a null Tag.
        /// </summary>
        private int GetNodeImageIndex(TreeNode node)
        {
            if (node.Tag is Company)
            {
                return 0;
            }

            if (node.Tag is Department)
            {
                return 1;
            }

            if (node.Tag is Workplace)
            {
                return 2;
            }

            return 3;
        }
    }
}
