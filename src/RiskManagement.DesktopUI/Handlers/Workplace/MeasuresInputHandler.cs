using AutoMapper;
using RiskManagement.Application.Implementation.Enums;
using RiskManagement.Application.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI.Abstractions;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.DesktopUI.Dialogs.Directories;
using RiskManagement.DesktopUI.Extensions;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Entities.Directory;
using RiskManagement.Entities.Interfaces;
using System;
using System.Linq;
using System.Windows.Forms;

namespace RiskManagement.DesktopUI.Handlers.Workplace
{
    /// <summary>
    /// Реализует методы обработки ввода для компонента мероприятий, обрабатывая все события ввода для данного компонента.
    /// </summary>
    internal class MeasuresInputHandler : ADirectoryInputHandler<DangerWrapper, Measure>
    {
        #region [Поля]

        /// <summary>
        /// Supplies the current company, whose lists fill the measure form's choices.
        /// </summary>
        private readonly IUiProvider _uiProvider;   // Объект для работы с пользовательским интерфейсом

        /// <summary>
        /// Converts between Measure and MeasureWrapper in both directions.
        /// </summary>
        private readonly IMapper _mapper;           // Объект сопоставления типов

        #endregion

        #region [Конструкторы]

        /// <summary>
        /// Основной конструктор.
        /// </summary>
        /// <param name="uiProvider">Объект для работы с пользовательским интерфейсом.</param>
        /// <param name="directoryRepository">Репозиторий для работы со справочниками.</param>
        /// 
        /// <param name="input">Компонент группового ввода элементов справочника.</param>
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
        /// 
        /// <param name="mapper">Объект сопоставления типов.</param>
        public MeasuresInputHandler(IUiProvider uiProvider,
            ISimpleDirectoryRepository<Measure> directoryRepository,
            DirectoryItemGroup input,
            AutoCompleteStringCollection autoCompleteSource,
            Func<DangerWrapper> dangerProvider,
            Action<IDirectoryItem, DirectoryItemChangeType> dangerChangeHandler,
            IMapper mapper) : base(directoryRepository, input, autoCompleteSource, dangerProvider, dangerChangeHandler) =>
        (_uiProvider, _mapper) = (uiProvider, mapper);

        #endregion

        #region [Методы]

        /// <summary>
        /// Обновляет список справочников компонента ввода.
        /// </summary>
        protected override void RefreshInputItemsInternal()
            => _input.SetItems(Danger?.Measures.ToArray() ?? Array.Empty<MeasureWrapper>());

        /// <summary>
        /// Добавляет новый элемент справочника к компоненту ввода.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события с текстом добавляемого справочника.</param>
        protected override void Input_OnAdd(object sender, string e)
        {
            // Получение или создание справочника
            var directoryItem = _directoryRepository.Get(e);
            // Nothing is added and no handler is called when the repository returns null for the
            // text.
            if (directoryItem is null)
                return;

            // Преобразование в объект обертки
            var directoryItemWrapper = _mapper.Map<MeasureWrapper>(directoryItem);

            // Отмена добавления, если справочник уже существует
            if (Danger?.Measures.Contains(directoryItemWrapper) != true)
                Danger?.Measures.Add(directoryItemWrapper);

            // The refresh runs whether or not the item was actually added, so the control mirrors
            // Danger.Measures.
            RefreshInputItemsInternal();

            // Subscribers are notified even when the duplicate check skipped the add.
            _changeHandler?.Invoke(directoryItemWrapper, DirectoryItemChangeType.Add);
        }

        /// <summary>
        /// Обработчик события ввода для редактирования элемента справочника.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Данные события.</param>
        protected override void Input_OnEdit(object sender, EventArgs e)
        {
            // The cast relies on the control holding only MeasureWrapper items, which is all
            // RefreshInputItemsInternal gives it.
            var measure = (MeasureWrapper)_input.SelectedItem;

            // Both option lists are read from the current company. Without a company each list is
            // empty rather than null.
            using var form = new MeasureForm(
                _uiProvider.Company?.GetPeriodicities(Constants.Measures.Periodicities) ?? Array.Empty<string>(),
                _uiProvider.Company?.GetPeriodicities(Constants.Measures.Responsibles) ?? Array.Empty<string>());

            // The form receives a mapped Measure, so cancelling leaves the wrapper as it was.
            form.SetItem(_mapper.Map<Measure>(measure));
            form.ShowDialog();

            // Редактирование
            if (form.DialogResult == DialogResult.OK)
            {
                // The result is only read on OK. Mapping it into the same wrapper keeps the
                // wrapper's position in Danger.Measures.
                var editedItem = form.GetResult<Measure>();
                _mapper.Map(editedItem, measure);

                // The list is redrawn before subscribers are told about the edit.
                RefreshInputItemsInternal();

                _changeHandler?.Invoke(measure, DirectoryItemChangeType.Edit);
            }
        }

        /// <summary>
        /// Обработчик события ввода для удаления элемента справочника.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Данные события.</param>
        protected override void Input_OnDelete(object sender, EventArgs e)
        {
            // The selection is read before removal, so the same object can still be handed to the
            // change handler.
            var delitedItem = (MeasureWrapper)_input.SelectedItem;
            Danger?.Measures.Remove(delitedItem);

            RefreshInputItemsInternal();

            // Called after removal and refresh, with the wrapper that is no longer in the
            // collection.
            _changeHandler?.Invoke(delitedItem, DirectoryItemChangeType.Delete);
        }

        /// <summary>
        /// Отвечает, может ли обработчик обрабатывать определенный тип элементов справочника.
        /// </summary>
        /// <typeparam name="TDirectoryItemType">Тип проверяемого элемента справочника.</typeparam>
        /// <returns>
        /// True, если обработчик способен обрабатывать справочник, иначе - false.
        /// </returns>
        protected override bool CanHandleDirectoryItem<TDirectoryItemType>()
            => typeof(TDirectoryItemType) == typeof(Measure);

        #endregion
    }
}
