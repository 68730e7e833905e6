using RiskManagement.Application.Implementation.Enums;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Entities.Interfaces;

namespace RiskManagement.Application.Implementation.Services.DirectoryItemChangeHandlers
{
    /// <summary>
    /// Обработчики изменения в справочнике ОФВ для <see cref="DangerWrapper"/>.
    /// </summary>
    public class WorkplaceDangerChangeHandler
    {
        /// <summary>
        /// Обработать изменение выбранного элемента справочника.
        /// </summary>
        /// <param name="dangerWrapper">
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
        public void Handle(DangerWrapper dangerWrapper, IDirectoryItem item, DirectoryItemChangeType changeType, Action onHandle)
        {
            // Without a danger there is nothing to update, and onHandle is not invoked.
            if (dangerWrapper == null)
            {
                return;
            }
            bool handled = false;
            // Only danger source items are handled; other directory items are ignored.
            if (item is DangerSourceWrapper dangerSourceWrapper)
            {
                handled = HandleInternal(dangerWrapper, dangerSourceWrapper, changeType);
            }
            // onHandle runs only when at least one source was actually removed.
            if (handled)
            {
                onHandle?.Invoke();
            }
        }

        private bool HandleInternal(DangerWrapper dangerWrapper,
            DangerSourceWrapper item,
            DirectoryItemChangeType changeType)
        {
            // Only deletions matter; added or edited sources leave existing factors untouched.
            if (changeType != DirectoryItemChangeType.Delete)
            {
                return false;
            }
            bool anyRemoved = false;
            // The deleted source is removed from every factor that references it, not just the
            // first one found.
            foreach (DangerFactorWrapper child in dangerWrapper.DangerFactors)
            {
                if (child.DangerSources.Contains(item))
                {
                    child.DangerSources.Remove(item);
                    anyRemoved = true;
                }
            }
            return anyRemoved;
        }
    }
}
