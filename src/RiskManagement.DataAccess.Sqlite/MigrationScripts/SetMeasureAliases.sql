-- Общие меры, которые добавляются ко всем опасностям с нормами выдачи СИЗ.
UPDATE "Directories" SET "Alias" = 'use_protective_equipment'
WHERE "Discriminator" = 'Measure' AND "Value" = 'Применение средств индивидуальной защиты';

UPDATE "Directories" SET "Alias" = 'use_dermatological_protective_equipment'
WHERE "Discriminator" = 'Measure' AND "Value" = 'Применение дерматологических средств индивидуальной защиты';

INSERT INTO "Directories" ("Discriminator", "Value", "Alias")
SELECT 'Measure', 'Применение средств индивидуальной защиты', 'use_protective_equipment'
WHERE NOT EXISTS (SELECT 1 FROM "Directories" WHERE "Discriminator" = 'Measure' AND "Alias" = 'use_protective_equipment');

INSERT INTO "Directories" ("Discriminator", "Value", "Alias")
SELECT 'Measure', 'Применение дерматологических средств индивидуальной защиты', 'use_dermatological_protective_equipment'
WHERE NOT EXISTS (SELECT 1 FROM "Directories" WHERE "Discriminator" = 'Measure' AND "Alias" = 'use_dermatological_protective_equipment');
