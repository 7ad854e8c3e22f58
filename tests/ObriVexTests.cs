/*
 * Round-trips the export and import classes of ObriVex.Library through real files in a fresh
 * temporary folder: SQLite databases built with Sql, text tables written directly, and a Dialogs
 * object that is given the file paths to hand out and whose Shown list holds the messages that
 * appeared. Most tests export a source through Dialogs.Answer, check the backup, then edit or
 * reuse that backup and import it into a target, comparing the target's rows as flattened by Rows
 * or its lines as split by Lines. The last test runs every class against a missing file, empty
 * tables and files of the wrong kind.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using ObriVex.Library;
using Xunit;

namespace Going9.Tests
{
    public partial class ObriVexTests : IDisposable
    {
        /// <summary>
        /// Unique per instance, and xUnit builds a new instance for each test, so tests never share
        /// files; Dispose removes the folder and everything in it.
        /// </summary>
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "obrivex-" + Guid.NewGuid().ToString("N"));

        public ObriVexTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        string PathOf(string name)
        {
            return Path.Combine(m_dir, name);
        }

        /// <summary>
        /// Opens a new connection for each call, so a database file that does not exist yet is
        /// created by SQLite; several statements separated by semicolons run in one call.
        /// </summary>
        static void Sql(string db, string sql)
        {
            using (var conn = new SQLiteConnection("Data Source=" + db))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Flattens a query result: columns joined by "|" and rows by "\n", so ('zz', '你好', 'x',
        /// 'y', 1, 5, 1) reads "zz|你好|x|y|1|5|1" and an empty result reads "".
        /// </summary>
        static string Rows(string db, string sql)
        {
            using (var conn = new SQLiteConnection("Data Source=" + db))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    using (var reader = cmd.ExecuteReader())
                    {
                        var rows = new System.Collections.Generic.List<string>();
                        while (reader.Read())
                            rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetValue(i).ToString())));
                        return string.Join("\n", rows);
                    }
                }
            }
        }

        /// <summary>
        /// Shared schema for the Chinese tests; callers append their INSERT statements to it so one
        /// Sql call creates and fills the table.
        /// </summary>
        const string ChineseSeq = "CREATE TABLE ChineseSeq(keystroke TEXT, text TEXT, inputSubSeq1 TEXT, inputSubSeq2 TEXT, ime INTEGER, timestamp INTEGER, freq INTEGER);";

        [Fact]
        public void ChtSubseq_ExportsTheDatabaseAndImportsItsNewRows()
        {
            string db = PathOf("cht.db"), backup = PathOf("backup.tbl");
            Sql(db, ChineseSeq + "INSERT INTO ChineseSeq VALUES('ab', '你好', 'a', 'b', 1, 100, 3);");

            var export = new Dialogs(backup);
            export.Answer(() => new ExportChtSubseq(db).ExportTextFile());
            // The export is a byte-for-byte copy of the database file, not a text dump.
            Assert.Equal(File.ReadAllBytes(db), File.ReadAllBytes(backup));
            Assert.Equal("匯出成功", export.Shown.Last().Split(':')[0]);

            string target = PathOf("target.db");
            Sql(target, ChineseSeq + "INSERT INTO ChineseSeq VALUES('zz', '你好', 'x', 'y', 1, 5, 1);");
            Sql(backup, "INSERT INTO ChineseSeq VALUES('cd', '世界', 'c', 'd', 1, 200, 4);");
            // The target already has '你好' under the keystroke 'zz', and the backup holds 'ab'/'你好'
            // and 'cd'/'世界'; only the 'cd' row is added and the 'zz' row is kept, so a backup row
            // whose text is already present adds nothing even though its keystroke differs.
            Assert.True(new Dialogs(backup).Answer(() => new ImportChtSubseq(target).ImportTextFile()));
            Assert.Equal("zz|你好|x|y|1|5|1\ncd|世界|c|d|1|200|4", Rows(target, "SELECT * FROM ChineseSeq"));
        }

        [Theory]
        [InlineData("Acronym")]
        [InlineData("SubSeq")]
        public void EnglishTables_ExportTheDatabaseAndImportItsNewRows(string table)
        {
            string create = "CREATE TABLE " + table + "(seq TEXT, word TEXT, key TEXT, timestamp INTEGER, freq INTEGER);";
            string db = PathOf("eng.db"), backup = PathOf("backup.tbl"), target = PathOf("target.db");
            Sql(db, create + "INSERT INTO " + table + " VALUES('hw', 'hello world', 'k', 1, 2);INSERT INTO " + table + " VALUES('gm', 'good morning', 'k', 3, 4);");
            Sql(target, create + "INSERT INTO " + table + " VALUES('hw', 'hello world', 'other', 9, 9);");
            // Both English tables share one schema, so one test body covers the two class pairs,
            // chosen by the table name.
            Func<ExportBase> export = () => table == "Acronym" ? (ExportBase)new ExportEngAcro(db) : new ExportEngSubseq(db);
            Func<ImportBase> import = () => table == "Acronym" ? (ImportBase)new ImportEngAcro(target) : new ImportEngSubseq(target);

            new Dialogs(backup).Answer(() => export().ExportTextFile());
            Assert.Equal(File.ReadAllBytes(db), File.ReadAllBytes(backup));

            // The target's 'hw' row keeps its own key and numbers ('other', 9, 9) while 'gm' is
            // added, so rows already present are neither replaced nor duplicated.
            Assert.True(new Dialogs(backup).Answer(() => import().ImportTextFile()));
            Assert.Equal("hw|hello world|other|9|9\ngm|good morning|k|3|4", Rows(target, "SELECT * FROM " + table));
        }
    
        /// <summary>
        /// Splits on CRLF or LF; a file that ends with a newline yields a trailing "", which is why
        /// the expected arrays below end with one.
        /// </summary>
        static string[] Lines(string file)
        {
            return File.ReadAllText(file).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        }

        [Fact]
        public void Symbol_ExportsTheTableAndMergesABackupByKey()
        {
            string table = PathOf("Symbol.tbl"), backup = PathOf("symbol.txt");
            File.WriteAllText(table, "a\t甲 乙\nb\t丙");

            new Dialogs(backup).Answer(() => new ExportSymbol(table).ExportTextFile());
            // The export writes a header line and then the table's lines unchanged.
            Assert.Equal(new[] { "<!--Going9SymbolBackUp-Begin-->", "a\t甲 乙", "b\t丙", "" }, Lines(backup));

            File.WriteAllText(backup, "<!--Going9SymbolBackUp-Begin-->\na\t丁\nno tab here\nc\t戊  己\n");
            var import = new Dialogs(backup);
            Assert.False(import.Answer(() => new ImportSymbol(table).ImportTextFile()));

            // Merged by key: 'a' takes the backup's value, 'b' is kept from the table and 'c' is
            // added; each value list is rewritten with single spaces and a trailing space, so "戊
            // 己" becomes "戊 己 ".
            Assert.Equal(new[] { "a\t丁 ", "b\t丙 ", "c\t戊 己 " }, Lines(table));
            // The table's previous contents are saved as Symbol.bak beside it before being
            // rewritten.
            Assert.Equal("a\t甲 乙\nb\t丙", File.ReadAllText(PathOf("Symbol.bak")));
            Assert.Equal("file: 請選擇符號表資料備份檔", import.Shown[0]);
            // The log is named after the backup file without its extension and is placed in the
            // backup's folder.
            Assert.Contains("失敗行數為:\t第 3 行", File.ReadAllText(PathOf("symbol_ImportLog.txt")));
        }

        [Fact]
        public void UserPhrase_ExportsAndImportsTheNewPhrases()
        {
            string db = PathOf("phrase.db"), backup = PathOf("phrase.txt");
            Sql(db, "CREATE TABLE uddTable(uddkey TEXT, uddtext TEXT, timestamp INTEGER);INSERT INTO uddTable VALUES('a b', 'hello', 1);");

            var export = new Dialogs(backup);
            export.Answer(() => new ExportUserPhrase(db).ExportTextFile());
            // Spaces in the key are dropped on export: 'a b' is written as "ab".
            Assert.Equal(new[] { "<!--Going9PhraseBackUp-Begin-->", "ab\thello", "" }, Lines(backup));
            Assert.StartsWith("匯出成功: 片語資料已經成功匯出到", export.Shown.Last());

            File.AppendAllText(backup, "\ncd\tworld\nbroken line\n");
            long before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Assert.False(new Dialogs(backup).Answer(() => new ImportUserPhrase(db).ImportTextFile()));

            // The backup's "ab" line adds no second row next to 'a b', and 'cd' is inserted.
            Assert.Equal("a b|hello\ncd|world", Rows(db, "SELECT uddkey, uddtext FROM uddTable"));
            long stamp = long.Parse(Rows(db, "SELECT timestamp FROM uddTable WHERE uddkey = 'cd'"));
            // New rows are stamped with the current Unix time in seconds; the one-second margin on
            // each side absorbs a clock tick during the import.
            Assert.InRange(stamp, before - 1, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 1);
            Assert.Contains("失敗行數為:\t第 5 行", File.ReadAllText(PathOf("phrase_ImportLog.txt")));

            // A backup named in capitals keeps its text; the log goes beside it.
            string upper = PathOf("more.TXT");
            File.WriteAllText(upper, "<!--Going9PhraseBackUp-Begin-->\nef\tagain\nbroken line\n");
            Assert.False(new Dialogs(upper).Answer(() => new ImportUserPhrase(db).ImportTextFile()));
            Assert.StartsWith("<!--Going9PhraseBackUp-Begin-->", File.ReadAllText(upper));
            Assert.Contains("失敗行數為:\t第 3 行", File.ReadAllText(PathOf("more_ImportLog.txt")));
        }

        [Fact]
        public void ExportUserDict_WritesTheCustomWords()
        {
            string db = PathOf("user.db"), backup = PathOf("dict.txt");
            // Only the row with isCustom = 1 is expected in the export.
            Sql(db, "CREATE TABLE profile(keystrokes TEXT, pattern TEXT, isCustom INTEGER);"
                + "INSERT INTO profile VALUES('ㄧ-ㄦ', '一 二　', 1);INSERT INTO profile VALUES('ㄙ', '三', 0);");

            new Dialogs(backup).Answer(() => new ExportUserDict(db).ExportTextFile());

            // Both the ASCII space and the ideographic space in the pattern are removed, while the
            // key keeps its dash.
            Assert.Equal(new[] { "<!--Going9UserDictBackUp-Begin-->", "ㄧ-ㄦ\t一二", "" }, Lines(backup));
        }

        [Fact]
        public void ExportsAndImports_WarnOnMissingEmptyOrForeignData()
        {
            string missing = PathOf("missing.db");
            // Every export and import class, built by a factory so each one can be given the same
            // missing path.
            Func<string, object>[] all =
            {
                p => new ExportChtSubseq(p), p => new ExportEngAcro(p), p => new ExportEngSubseq(p), p => new ExportSymbol(p),
                p => new ExportUserDict(p), p => new ExportUserPhrase(p), p => new ImportChtSubseq(p), p => new ImportEngAcro(p),
                p => new ImportEngSubseq(p), p => new ImportSymbol(p), p => new ImportUserPhrase(p),
            };
            foreach (var make in all)
            {
                var dialogs = new Dialogs();
                object part = make(missing);
                // Exports return nothing, so only imports have a result to check; each must return
                // false.
                dialogs.Answer(() => { if (part is ExportBase) ((ExportBase)part).ExportTextFile(); else Assert.False(((ImportBase)part).ImportTextFile()); });
                // Exactly one message, a warning, for each class.
                Assert.Single(dialogs.Shown);
                Assert.StartsWith("警告: ", dialogs.Shown[0]);
            }
            // No class opened the missing path as a database, since a plain SQLite open would have
            // created the file.
            Assert.False(File.Exists(missing));

            string db = PathOf("empty.db"), backup = PathOf("backup.tbl"), dict = PathOf("dict.txt");
            Sql(db, ChineseSeq + "CREATE TABLE profile(keystrokes TEXT, pattern TEXT, isCustom INTEGER);");
            // Two paths, one for each export's file prompt; the assertion below drops the "file:"
            // entries so only the warnings are compared.
            var empty = new Dialogs(backup, dict);
            empty.Answer(() => { new ExportChtSubseq(db).ExportTextFile(); new ExportUserDict(db).ExportTextFile(); });
            Assert.Equal(new[] { "警告: 沒有中文記憶快打資料", "警告: 沒有使用者辭庫資料" }, empty.Shown.Where(s => !s.StartsWith("file:")));
            // An export with no rows writes no file at all.
            Assert.False(File.Exists(backup));
            Assert.False(File.Exists(dict));

            string text = PathOf("not-a-database.tbl"), plain = PathOf("plain.txt");
            File.WriteAllText(text, "this is not SQLite");
            File.WriteAllText(plain, "ab\thello\n");
            File.WriteAllText(PathOf("Symbol.tbl"), "a\t甲");
            Sql(PathOf("phrase.db"), "CREATE TABLE uddTable(uddkey TEXT, uddtext TEXT, timestamp INTEGER);");
            // One path per import, in the order they ask: a text file posing as a database, then a
            // text file that has no header line, given twice.
            var foreign = new Dialogs(text, plain, plain);
            foreign.Answer(() =>
            {
                Assert.False(new ImportChtSubseq(db).ImportTextFile());
                Assert.False(new ImportUserPhrase(PathOf("phrase.db")).ImportTextFile());
                Assert.False(new ImportSymbol(PathOf("Symbol.tbl")).ImportTextFile());
            });
            // Each of the three imports rejects its file with a warning of the same kind.
            Assert.Equal(3, foreign.Shown.Count(s => s.StartsWith("警告: ") && s.Contains("並非原始的")));
            // A rejected file changes nothing: the phrase table stays empty and the symbol table
            // keeps its text.
            Assert.Equal("", Rows(PathOf("phrase.db"), "SELECT * FROM uddTable"));
            Assert.Equal("a\t甲", File.ReadAllText(PathOf("Symbol.tbl")));
        }
    }
}
