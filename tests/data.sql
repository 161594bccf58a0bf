CREATE TABLE dbo.items (id INT, item NVARCHAR(200), ds3name NVARCHAR(200), ds2name NVARCHAR(200));
CREATE TABLE dbo.topmenu (id INT, type NVARCHAR(20), name NVARCHAR(100), links NVARCHAR(1000));
CREATE TABLE dbo.settings (name NVARCHAR(100), value NVARCHAR(1000));
CREATE TABLE dbo.texts (name NVARCHAR(100), text NVARCHAR(4000));
INSERT INTO dbo.items (id, item, ds3name, ds2name) VALUES (1, 'Item A', 'DS3 A', 'DS2 A'), (2, 'Item B', 'DS3 B', 'DS2 B');
INSERT INTO dbo.topmenu (id, type, name, links) VALUES
(1, 'a', 'Forum', 'https://forum.example/'),
(2, 'view', 'Rules', 'Rules'),
(3, 'dropdown', 'Mirrors', 'https://one.example/;https://two.example/'),
(4, 'unknown', 'Hidden', 'Hidden');
INSERT INTO dbo.settings (name, value) VALUES
('ds3linkTorrent', 'https://t.example/ds3'), ('ds2linkTorrent', 'https://t.example/ds2'),
('ds3linkHttp', 'https://h.example/ds3'), ('ds2linkHttp', 'https://h.example/ds2'),
('patchLink', 'https://p.example/patch'), ('sourceCodeLink', 'https://s.example/source');
INSERT INTO dbo.texts (name, text) VALUES ('rules', 'Rule one
Rule two');
