-- LibDal: the SQLite database of the direct-print edition (desks, desk types, users, printers).
CREATE TABLE IF NOT EXISTS desktype (id INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS desk (id TEXT PRIMARY KEY, name TEXT NOT NULL, desktypeid INTEGER REFERENCES desktype(id));
CREATE TABLE IF NOT EXISTS user (userid TEXT PRIMARY KEY, name TEXT NOT NULL, password TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS printer (id INTEGER PRIMARY KEY, printerdevice TEXT NOT NULL, printeraddress TEXT NOT NULL);
