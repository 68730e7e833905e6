-- Соответствие новых опасностей старым: id - новая опасность, old_ids - JSON-массив идентификаторов старых опасностей,
-- danger_name - наименование новой опасности. Таблицу читает и удаляет миграция FixDangersInStoredJsons.
-- Новый перечень опасностей в поставку не входит, поэтому таблица создается пустой и старые опасности остаются.
CREATE TABLE IF NOT EXISTS __danger_mapping (
    id INTEGER NULL,
    old_ids TEXT NOT NULL,
    danger_name TEXT NOT NULL
);
