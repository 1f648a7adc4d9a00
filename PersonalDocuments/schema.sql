-- index.mdb: the document library (SQLite in place of Jet)
CREATE TABLE doctypes (
	id INTEGER PRIMARY KEY AUTOINCREMENT,
	TypeName TEXT NOT NULL UNIQUE COLLATE NOCASE
);
CREATE TABLE docindexes (
	id INTEGER PRIMARY KEY AUTOINCREMENT,
	FileName TEXT NOT NULL,
	DocType TEXT NOT NULL,
	Keywords TEXT,
	DocDate DATETIME,
	StoredDate DATETIME
);
INSERT INTO doctypes (TypeName) VALUES ('Invoice'), ('Receipt'), ('Letter'), ('Contract'), ('Bank statement'), ('Other');
