/*
 * Runs DataBaseProxy against a real SQLite file, a fresh one for each test. The constructor points
 * AppConst.DatabaseFilePath at a GUID-named temp file before calling GetInstance. Dispose closes
 * the connection, deletes the file and restores the app's path. xUnit builds a new instance of the
 * class for every test, so each test starts with an empty database. Column reads a reader's first
 * column into strings, and bulk rows are given as "$$"-separated fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;
using Xunit;

// DataBaseProxy on a real SQLite file, as UpdateLocalDatabase and the search views use it.
public class DataBaseProxyTests : IDisposable
{
    readonly string file = Path.Combine(Path.GetTempPath(), "dbproxy-" + Guid.NewGuid().ToString("N") + ".db");
    /// <summary>
    /// Saved at construction, before the constructor changes the path, so Dispose can put it back.
    /// </summary>
    readonly string appFile = AppConst.DatabaseFilePath;
    readonly DataBaseProxy db;

    public DataBaseProxyTests()
    {
        AppConst.DatabaseFilePath = file;
        // Called after the path change so that the connection opens the temp file.
        db = DataBaseProxy.GetInstance();
    }

    public void Dispose()
    {
        // Closed first so the file is released before File.Delete.
        db.CloseSqlConnection();
        File.Delete(file);
        AppConst.DatabaseFilePath = appFile;
    }

    static List<string> Column(SqliteDataReader reader)
    {
        // Reads only column 0 and closes the reader once it is drained.
        var values = new List<string>();
        while (reader.Read()) values.Add(reader.GetString(0));
        reader.Close();
        return values;
    }

    List<string> Versions(string name)
    {
        // Passes one condition Name = name, so the "OR " join never combines anything; the two
        // nulls sit in the positions that later tests fill with column names.
        return Column(db.SelectWhere("VersionTable", new[] { "Version" }, new[] { "Name" }, new[] { "=" }, new[] { name }, null, null, "OR "));
    }

    [Fact]
    public void VersionTableCreateInsertSelectUpdate()
    {
        Assert.False(db.HasTable("VersionTable"));
        db.CreateTable("VersionTable", new[] { "Name", "Version", "Date" }, new[] { "text", "text", "text" });
        Assert.True(db.HasTable("VersionTable"));
        // Values go in column order: Name, Version, Date.
        db.InsertInto("VersionTable", new[] { "TiJianVersion", "-1", "2013/06" });
        db.InsertInto("VersionTable", new[] { "ZhiLiaoVersion", "-1", "2013/06" });
        // Sets Version to v7 only where Name is ZhiLiaoVersion; the TiJianVersion row keeps -1.
        db.UpdateInto("VersionTable", new[] { "Version" }, new[] { "v7" }, "Name", "ZhiLiaoVersion");
        Assert.Equal(new[] { "-1" }, Versions("TiJianVersion"));
        Assert.Equal(new[] { "v7" }, Versions("ZhiLiaoVersion"));
        Assert.Empty(Versions("Other"));
        // A missing table gives null instead of throwing.
        Assert.Null(db.TableCount("Missing"));
    }

    void FillMedicines()
    {
        db.CreateTable("diag_3d_medicines", new[] { "id", "drug_id", "parent_id", "is_lower", "level", "name" },
            new[] { "text", "text", "text", "text", "text", "text" });
        // Each string splits at "$$" into the six columns; in "3$$$$d1$$1$$2$$青霉素" the two
        // adjacent separators leave drug_id empty and parent_id d1.
        db.InsertIntoHuge2("diag_3d_medicines", new[] {
            "1$$d1$$0$$0$$1$$抗生素", "2$$d2$$0$$0$$1$$降压药",
            "3$$$$d1$$1$$2$$青霉素", "4$$$$d1$$1$$2$$头孢", "5$$$$d2$$1$$2$$硝苯地平" });
    }

    [Fact]
    public void HugeInsertThenSelectWithAndOrGroup()
    {
        FillMedicines();
        // level = 1 AND is_lower = 0 matches only rows 1 and 2, ordered by id.
        Assert.Equal(new[] { "1", "2" }, Column(db.SelectWhere("diag_3d_medicines", new[] { "id" },
            new[] { "level", "is_lower" }, new[] { "=", "=" }, new[] { "1", "0" }, "id", null, "AND ")));
        // parent_id d1 OR d2 gives rows 3, 4 and 5.
        Assert.Equal(new[] { "3", "4", "5" }, Column(db.SelectWhere("diag_3d_medicines", new[] { "id" },
            new[] { "parent_id", "parent_id" }, new[] { "=", "=" }, new[] { "d1", "d2" }, "id", null, "OR ")));
        // is_lower = 1 yields d1, d1, d2, and grouping by parent_id collapses them to d1, d2.
        Assert.Equal(new[] { "d1", "d2" }, Column(db.SelectWhere("diag_3d_medicines", new[] { "parent_id" },
            new[] { "is_lower" }, new[] { "=" }, new[] { "1" }, "parent_id", "parent_id", "OR ", true)));
        // Row 4's empty drug_id reads back as "", not as null.
        Assert.Equal(new[] { "" }, Column(db.SelectWhere("diag_3d_medicines", new[] { "drug_id" },
            new[] { "id" }, new[] { "=" }, new[] { "4" }, null)));
    }

    [Fact]
    public void FailedHugeInsertRollsBackAndThrows()
    {
        db.CreateTable("t", new[] { "a", "b" }, new[] { "text", "text" });
        // "2" has one field for a two-column table, so the insert throws and the "1$$x" row of the
        // same call is rolled back.
        Assert.Throws<IndexOutOfRangeException>(() => db.InsertIntoHuge2("t", new[] { "1$$x", "2" }));
        db.InsertIntoHuge2("t", new[] { "3$$y" });
        // Closing and reopening reads the file itself, so the single row "3" shows that the
        // rollback reached the file.
        db.CloseSqlConnection();
        Assert.Equal(new[] { "3" }, Column(DataBaseProxy.GetInstance().ReadFullTable("t", null)));
    }

    [Fact]
    public void LikeSearchPutsPrefixMatchesFirst()
    {
        db.CreateTable("diag_3d_new_lab_exams", new[] { "id", "name" }, new[] { "text", "text" });
        db.InsertIntoHuge2("diag_3d_new_lab_exams", new[] { "a1$$全血细胞计数", "a2$$血常规", "a3$$尿常规", "a4$$血糖" });
        // Of the four names, a2 血常规 and a4 血糖 start with "血", a1 contains it later, and a3 lacks
        // it; prefix matches come first, in an order the test does not check.
        List<string> found = Column(db.SelectLikeSorted("diag_3d_new_lab_exams", new[] { "id", "name" }, new[] { "name" }, "血", "name", true));
        Assert.Equal(3, found.Count);
        Assert.Equal(new[] { "a2", "a4" }, new SortedSet<string>(found.GetRange(0, 2)));
        Assert.Equal("a1", found[2]);
        Assert.Equal(new[] { "a3" }, Column(db.SelectLikeSorted("diag_3d_new_lab_exams", new[] { "id" }, new[] { "name" }, "尿", null)));
    }

    [Fact]
    public void DeleteByOrRemovesEveryMatch()
    {
        FillMedicines();
        // Deletes where id = 1 OR parent_id = d2, which removes rows 1 and 5.
        db.DeleteInfoByOR("diag_3d_medicines", new[] { "id", "parent_id" }, new[] { "1", "d2" });
        // id != "" matches every row, since no id is empty.
        Assert.Equal(new[] { "2", "3", "4" }, Column(db.SelectWhere("diag_3d_medicines", new[] { "id" },
            new[] { "id" }, new[] { "!=" }, new[] { "" }, "id")));
    }
}
