using RiskManagement.Application.Implementation.Enums;
using RiskManagement.Entities.Directory;
using RiskManagement.Entities.Interfaces;

namespace RiskManagement.Application.Implementation.Services.DirectoryItemChangeHandlers
{
    /// <summary>
    /// Обработчики изменения в справочнике ОФВ для <see cref="Danger"/>.
    /// </summary>
    public class DangerChangeHandler
    {
        /// <summary>
        /// Обработать изменение выбранного элемента справочника.
        /// </summary>
        /// <param name="danger">
        /// ОФВ.
        /// </param>
        /// <param name="item">
        /// Элемент справочника.
        /// </param>
        /// <param name="changeType">
        /// Способ изменения (добавление, изменение, удаление).
        /// </param>
        /// <param name="onHandle">
        /// Действие, выполняемое при обработке изменения.
        /// </param>
        public void Handle(Danger danger, IDirectoryItem item, DirectoryItemChangeType changeType, Action? onHandle = null)
        {
            // A null danger is ignored and onHandle is not called.
            if (danger == null)
            {
                return;
            }
            bool handled = false;
            // Only danger sources are handled. Any other item type leaves handled false, so
            // onHandle never runs for it.
            if (item is DangerSource dangerSource)
            {
                handled = HandleInternal(danger, dangerSource, changeType);
            }
            if (handled)
            {
                onHandle?.Invoke();
            }
        }

        private bool HandleInternal(Danger danger,
            DangerSource item,
            DirectoryItemChangeType changeType)
        {
            // Only deletion matters. Adding or editing a source needs no cleanup in the danger.
            if (changeType != DirectoryItemChangeType.Delete)
            {
                return false;
            }
            bool anyRemoved = false;
            // Removing from each factor's own DangerSources is fine here, because the loop
            // enumerates danger.DangerFactors, a different collection.
            foreach (DangerFactor child in danger.DangerFactors)
            {
                if (child.DangerSources.Contains(item))
                {
                    child.DangerSources.Remove(item);
                    anyRemoved = true;
                }
            }
            // Returns false when no factor referenced the source, so the caller skips onHandle.
            return anyRemoved;
        }
    }
}
