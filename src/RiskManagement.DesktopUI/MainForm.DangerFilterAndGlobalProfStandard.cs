/*
 * Keeps the danger list in step with the search box and the archive switch. It also stores the
 * profession standard code chosen globally and mirrors it into the globalProfStandard field and
 * the enabled state of its drop button.
 */
using RiskManagement.DesktopUI.Abstractions;
using RiskManagement.DesktopUI.Extensions;
using RiskManagement.DesktopUI.Handlers;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DesktopUI
{
    public partial class MainForm
    {
        /// <summary> Событие изменения элементов директории опасности. </summary>
        private event EventHandler? DangerItemsChanged;

        /// <summary> Событие перезаполнения директорий. </summary>
        private event EventHandler? DirectoriesUpdated;

        /// <summary> Проф.Стандарт, выбранный глобально без выбора компании или рабочего места. </summary>
        public ProfStandardCode? GlobalProfStandardCode
        {
            get => _globalProfStandardCode;
        }

        /// <summary> Фильтрует листинг опасностей по введенным значениям. </summary>
        public void FilterDangers()
        {
            // The selection is remembered before the list is refilled with the repository's
            // suggestions; these include archived dangers only when _showArchivedDangers is set.
            var selected = dangerList.SelectedItem as Danger;
            var danger = _dangerRepository.Suggest(dangerSearch.Text, o => _showArchivedDangers || !o.IsArchived);
            dangerList.Items.Clear();
            dangerList.Items.AddRange(danger.ToArray());

            // Reselection happens only when the selected danger is the one held in _danger. It is
            // matched by Id because the refilled items need not be the same objects.
            if (selected == null || selected.Id != _danger?.Id)
            {
                return;
            }

            foreach (var item in dangerList.Items)
            {
                if (item is not Danger itemAsDanger
                    || itemAsDanger.Id != selected.Id)
                {
                    continue;
                }

                dangerList.SelectedItem = item;
                break;
            }
        }

        /// <summary> Устанавливает либо сбрасывает код профстандарта глобально без выбора компании или рабочего места. </summary>
        public void SetGlobalProfStandardCode(ProfStandardCode? profStandardCode = null, bool? enabled = true)
        {
            _globalProfStandardCode = profStandardCode;
            globalProfStandard.Text = profStandardCode?.ToString() ?? string.Empty;

            // With enabled given, the field takes that value, and the drop button is on only when
            // enabled and a code is set. With null, the field is on only while no code is set and
            // the button only while one is, so SetGlobalProfStandardCode(code, null) locks the
            // field and enables the button.
            if (enabled.HasValue)
            {
                globalProfStandard.Enabled = enabled.Value;
                dropGlobalProfStandard.Enabled = !enabled.Value ? enabled.Value : _globalProfStandardCode != null;
            }
            else
            {
                globalProfStandard.Enabled = _globalProfStandardCode == null;
                dropGlobalProfStandard.Enabled = _globalProfStandardCode != null;
            }
            // Forces the danger list to repaint after the global code changes.
            dangerList.Invalidate();
        }
    }
}
