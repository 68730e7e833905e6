using RiskManagement.Application.Implementation.Enums;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI.Abstractions;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.DesktopUI.Dialogs.Directories;
using RiskManagement.Entities.Directory;
using RiskManagement.Entities.Interfaces;
using System;
using System.Linq;
using System.Windows.Forms;

namespace RiskManagement.DesktopUI.Handlers.Directories
{
    /// <summary>
    /// Реализует методы обработки ввода для компонента частота воздействия, обрабатывая все события ввода для данного компонента.
    /// </summary>
    internal class FrequencyInputHandler : ADirectoryInputHandler<Danger, Frequency>
    {
        #region [Конструкторы]

        /// <summary>
        /// Основной конструктор.
        /// </summary>
        /// <param name="directoryRepository">Репозиторий для работы со справочниками.</param>
        /// <param name="input">Компонент группового ввода элементов справочника.</param>
        /// 
        /// <param name="autoCompleteSource">
        /// Коллекция строк, представляющих список автозаполнения для компонента ввода.
        /// </param>
        /// 
        /// <param name="dangerProvider">
        /// Функция, отдающая объект опасности, коллекция справочников которой изменяется при вводе.
        /// </param>
        /// 
        /// <param name="dangerChangeHandler">
        /// Метод, который будет вызван после завершения ввода. Может отсутствовать.
        /// </param>
        public FrequencyInputHandler(ISimpleDirectoryRepository<Frequency> directoryRepository,
            DirectoryItemGroup input,
            AutoCompleteStringCollection autoCompleteSource,
            Func<Danger> dangerProvider,
            Action<IDirectoryItem, DirectoryItemChangeType> dangerChangeHandler)
                : base(directoryRepository, input, autoCompleteSource, dangerProvider, dangerChangeHandler)
        {
        }

        #endregion

        #region [Методы]

        /// <summary>
        /// Обновляет список справочников компонента ввода.
        /// </summary>
        protected override void RefreshInputItemsInternal()
            => _input.SetItems(Danger.Frequencies.ToArray());

        /// <summary>
        /// Добавляет новый элемент справочника к компоненту ввода.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события с текстом добавляемого справочника.</param>
        protected override void Input_OnAdd(object sender, string e)
        {
            // Получение или создание справочника
            var directoryItem = _directoryRepository.Get(e);
            // Text not found in the repository opens a form to create a new item, prefilled with
            // the typed text.
            if (directoryItem is null)
            {
                // The form is disposed when the method exits, including the early return on
                // cancel.
                using var form = new FactorDirectoryItemForm();

                form.SetItem(new Frequency { Value = e });
                form.ShowDialog();

                // Any result other than OK abandons the add: the danger and the list stay
                // unchanged and no notification is sent.
                if (form.DialogResult != DialogResult.OK)
                    return;

                directoryItem = form.GetResult<Frequency>();
            }

            // Отмена добавления, если справочник уже существует
            if (!Danger.Frequencies.Contains(directoryItem))
                Danger.Frequencies.Add(directoryItem);

            // Refresh and notification run even when the item was already attached, so the handler
            // may receive Add for an existing item.
            RefreshInputItemsInternal();

            _changeHandler?.Invoke(directoryItem, DirectoryItemChangeType.Add);
        }

        /// <summary>
        /// Обработчик события ввода для редактирования элемента справочника.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Данные события.</param>
        protected override void Input_OnEdit(object sender, EventArgs e)
        {
            // With no selection, or a selection of another type, the cast yields null, and that
            // null goes to the form.
            var directoryItem = _input.SelectedItem as Frequency;
            using var form = new FactorDirectoryItemForm();

            form.SetItem(directoryItem);
            form.ShowDialog();

            // Редактирование
            if (form.DialogResult == DialogResult.OK)
            {
                // The returned value is not used; the refresh and the notification below use the
                // instance that was passed to the form.
                form.GetResult<Frequency>();

                RefreshInputItemsInternal();

                _changeHandler?.Invoke(directoryItem, DirectoryItemChangeType.Edit);
            }
        }

        /// <summary>
        /// Обработчик события ввода для удаления элемента справочника.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Данные события.</param>
        protected override void Input_OnDelete(object sender, EventArgs e)
        {
            // A null here (nothing selected) still reaches Remove and is reported to the handler
            // as Delete.
            var directoryItem = _input.SelectedItem as Frequency;
            Danger.Frequencies.Remove(directoryItem);

            RefreshInputItemsInternal();

            _changeHandler?.Invoke(directoryItem, DirectoryItemChangeType.Delete);
        }

        /// <summary>
        /// Отвечает, может ли обработчик обрабатывать определенный тип элементов справочника.
        /// </summary>
        /// <typeparam name="TDirectoryItemType">Тип проверяемого элемента справочника.</typeparam>
        /// <returns>
        /// True, если обработчик способен обрабатывать справочник, иначе - false.
        /// </returns>
        protected override bool CanHandleDirectoryItem<TDirectoryItemType>()
            => typeof(TDirectoryItemType) == typeof(Frequency);

        #endregion
    }
}
