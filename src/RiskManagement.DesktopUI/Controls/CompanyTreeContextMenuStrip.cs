/*
 * Builds one context menu for the organization tree and, each time the menu opens, shows only the
 * entries whose node type matches the Tag of the selected node. The constructor registers commands
 * for four node kinds in display order and records each item's tag type and command in _entries.
 * It then attaches the menu to the tree and hooks right mouse presses, so the node under the
 * cursor becomes selected before the menu opens. OnOpening reads that selection, shows or hides
 * each entry, and enables commands by their Available flag.
 */
using System.ComponentModel;
using RiskManagement.Application.Implementation.Commands.Company;
using RiskManagement.Application.Implementation.Commands.Department;
using RiskManagement.Application.Implementation.Commands.Workplace;
using RiskManagement.Application.Implementation.Commands.WorkplaceDanger;
using RiskManagement.Application.Interfaces;
using RiskManagement.Entities.Company.Wrappers;
using CompanyEntity = RiskManagement.Entities.Company.Company;
using DepartmentEntity = RiskManagement.Entities.Company.Department;
using WorkplaceEntity = RiskManagement.Entities.Company.Workplace;

namespace RiskManagement.DesktopUI.Controls;

/// <summary>
/// Контекстное меню дерева организаций: предлагает команды групп для типа выбранного узла.
/// Подключается к дереву само; правый щелчок сначала выбирает узел.
/// </summary>
public class CompanyTreeContextMenuStrip : ContextMenuStrip
{
    private readonly TreeView _tree;
    /// <summary>
    /// Holds one entry per menu item, in insertion order. Separators are stored with a null
    /// command, so they are only shown or hidden, never enabled or disabled.
    /// </summary>
    private readonly List<(ToolStripItem Item, Type TagType, ICommand Command)> _entries = new();

    public CompanyTreeContextMenuStrip(TreeView tree,
        CompanyCommandGroup companyCommandGroup,
        DepartmentCommandGroup departmentCommandGroup,
        WorkplaceCommandGroup workplaceCommandGroup,
        WorkplaceDangerCommandGroup workplaceDangerCommandGroup)
    {
        _tree = tree;
        Name = "companyTreeContextMenu";

        AddCommand<CompanyEntity>("createDepartment", "Добавить подразделение", companyCommandGroup.CreateDepartmentCommand);
        AddCommand<CompanyEntity>("pasteDepartment", "Вставить подразделение", companyCommandGroup.PasteDepartmentCommand, "Ctrl+V");
        AddCommand<CompanyEntity>("pasteBatchDepartment", "Вставить подразделения из буфера...", companyCommandGroup.PasteBatchDepartmentCommand, "Ctrl+Shift+V");
        AddCommand<CompanyEntity>("createReports", "Сформировать отчеты...", companyCommandGroup.CreateReportsCommand);
        AddCommand<CompanyEntity>("measureParametersBatchAssign", "Параметры мероприятий...", companyCommandGroup.MeasureParametersBatchAssignCommand);
        AddSeparator<CompanyEntity>();
        AddCommand<CompanyEntity>("deleteCompany", "Удалить организацию", companyCommandGroup.DeleteCompanyCommand);

        AddCommand<DepartmentEntity>("copyDepartment", "Копировать подразделение", departmentCommandGroup.CopyDepartmentCommand, "Ctrl+C");
        AddCommand<DepartmentEntity>("createWorkplace", "Добавить рабочее место", departmentCommandGroup.CreateWorkplaceCommand);
        AddCommand<DepartmentEntity>("pasteWorkplace", "Вставить рабочее место", departmentCommandGroup.PasteWorkplaceCommand, "Ctrl+V");
        AddCommand<DepartmentEntity>("pasteBatchWorkplace", "Вставить рабочие места из буфера...", departmentCommandGroup.PasteBatchWorkplaceCommand, "Ctrl+Shift+V");
        AddSeparator<DepartmentEntity>();
        AddCommand<DepartmentEntity>("deleteDepartment", "Удалить подразделение", departmentCommandGroup.DeleteDepartmentCommand);

        AddCommand<WorkplaceEntity>("copyWorkplace", "Копировать рабочее место", workplaceCommandGroup.CopyWorkplaceCommand, "Ctrl+C");
        AddCommand<WorkplaceEntity>("pasteWorkplaceDanger", "Вставить опасность", workplaceCommandGroup.PasteWorkplaceDangerCommand, "Ctrl+V");
        AddCommand<WorkplaceEntity>("pasteBatchWorkplaceDanger", "Вставить опасности из буфера...", workplaceCommandGroup.PasteBatchWorkplaceDangerCommand, "Ctrl+Shift+V");
        AddSeparator<WorkplaceEntity>();
        AddCommand<WorkplaceEntity>("deleteWorkplace", "Удалить рабочее место", workplaceCommandGroup.DeleteWorkplaceCommand);

        AddCommand<DangerWrapper>("copyWorkplaceDanger", "Копировать опасность", workplaceDangerCommandGroup.CopyWorkplaceDangerCommand, "Ctrl+C");
        AddSeparator<DangerWrapper>();
        AddCommand<DangerWrapper>("deleteWorkplaceDanger", "Удалить опасность", workplaceDangerCommandGroup.DeleteWorkplaceDangerCommand);

        _tree.ContextMenuStrip = this;
        _tree.MouseDown += (_, e) =>
        {
            if (e.Button != MouseButtons.Right)
                return;

            var node = _tree.GetNodeAt(e.X, e.Y);
            // Selecting the clicked node here lets OnOpening, which reads SelectedNode, offer the
            // commands for the right-clicked node rather than the previously selected one. A click
            // on empty space keeps the old selection.
            if (node != null && node != _tree.SelectedNode)
                _tree.SelectedNode = node;
        };
    }

    protected override void OnOpening(CancelEventArgs e)
    {
        var tag = _tree.SelectedNode?.Tag;

        foreach (var (item, tagType, command) in _entries)
        {
            // IsInstanceOfType also matches subclasses of the tag type. For a department node, for
            // example, only the five department commands and their separator become available, and
            // all company, workplace and danger items are hidden.
            item.Available = tag != null && tagType.IsInstanceOfType(tag);
            // Enabled is refreshed only for visible command items, so a hidden item keeps whatever
            // state it had from an earlier opening.
            if (item.Available && command != null)
                item.Enabled = command.Available;
        }

        // The menu does not open at all when nothing is available, for example when no node is
        // selected or the selected node's Tag is none of the four registered types.
        e.Cancel = !_entries.Any(o => o.Item.Available);

        base.OnOpening(e);
    }

    private void AddCommand<TTag>(string name, string text, ICommand command, string shortcut = null)
    {
        // The shortcut is display text only; this class does not bind the keys.
        var item = new ToolStripMenuItem(text) { Name = name + "MenuItem", ShortcutKeyDisplayString = shortcut };
        // The command is awaited inside an async click handler, so the UI thread is free while the
        // command's awaited work is pending.
        item.Click += async (_, _) => await command.ExecuteAsync();

        Items.Add(item);
        _entries.Add((item, typeof(TTag), command));
    }

    private void AddSeparator<TTag>()
    {
        var separator = new ToolStripSeparator();

        Items.Add(separator);
        _entries.Add((separator, typeof(TTag), null));
    }
}
