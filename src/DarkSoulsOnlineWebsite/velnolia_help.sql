-- Run inside a database named velnolia_help.
CREATE TABLE dbo.items (id INT, item NVARCHAR(200), ds3name NVARCHAR(200), ds2name NVARCHAR(200));
CREATE TABLE dbo.topmenu (id INT, type NVARCHAR(20), name NVARCHAR(100), links NVARCHAR(1000));
CREATE TABLE dbo.settings (name NVARCHAR(100), value NVARCHAR(1000));
CREATE TABLE dbo.texts (name NVARCHAR(100), text NVARCHAR(4000));

INSERT INTO dbo.items (id, item, ds3name, ds2name) VALUES
(1, 'Separation crystal', 'Black Separation Crystal', 'Black Separation Crystal'),
(2, 'Summon sign', 'White Sign Soapstone', 'White Sign Soapstone');

INSERT INTO dbo.topmenu (id, type, name, links) VALUES
(1, 'view', 'Start', 'Start'),
(2, 'view', 'Rules', 'Rules'),
(3, 'view', 'Help', 'Help'),
(4, 'view', 'Donate', 'Donate'),
(5, 'view', 'Source', 'Source');

INSERT INTO dbo.settings (name, value) VALUES
('ds3linkTorrent', 'https://velnolia.example/ds3.torrent'),
('ds2linkTorrent', 'https://velnolia.example/ds2.torrent'),
('ds3linkHttp', 'https://velnolia.example/ds3.zip'),
('ds2linkHttp', 'https://velnolia.example/ds2.zip'),
('patchLink', 'https://velnolia.example/patch.zip'),
('sourceCodeLink', 'https://code.example/DarkSouls-PvP-LAN-Online');

INSERT INTO dbo.texts (name, text) VALUES
('rules', '1. No cheats or modified saves.
2. Bow before a duel.
3. No healing in duels.');
