/*
 * Wraps one shared Mono.Data.Sqlite connection to the app database and builds SQL text for table
 * creation, inserts, updates, deletes and selects. GetInstance is the entry point: each call
 * closes the previous connection and opens a new one from AppConst.DatabasePath, so readers handed
 * out earlier become unusable. Every query goes through one of the ExecuteQuery overloads. Each of
 * these disposes the last reader, creates a fresh command and returns the new reader, or logs and
 * returns null when execution fails. Most methods bind values as named parameters, while table,
 * column, operator and ordering names are spliced into the SQL text as given.
 */
using UnityEngine;
using Mono.Data.Sqlite;
using System;

public class DataBaseProxy
{
    /// <summary>
    /// One connection, command and reader are shared by every method, and only one reader is live
    /// at a time because each query disposes the previous one.
    /// </summary>
    private SqliteConnection dbConnection;
    private SqliteCommand dbCommand;
    private SqliteDataReader reader;
    /// <summary>
    /// Singleton slot, filled lazily by GetInstance.
    /// </summary>
    private static DataBaseProxy dataBase;

    private DataBaseProxy()
    {
    }

    /// <summary>
    /// Because the connection is reopened on every call, a caller should get the instance, run its
    /// queries and finish reading before anything else calls GetInstance.
    /// </summary>
    public static DataBaseProxy GetInstance()
    {
        if (dataBase == null)
        {
            dataBase = new DataBaseProxy();
        }
        //先关闭上一次打开的连接
        if (dataBase.dbConnection != null)
        {
            // Disposes the old command and reader and closes the old connection before it is
            // replaced.
            dataBase.CloseSqlConnection();
        }
        //数据库文件位置
        dataBase.dbConnection = new SqliteConnection(AppConst.DatabasePath);
        //调用启动打开数据库的方法
        dataBase.OpenDB();
        return dataBase;
    }

    /// <summary>
    /// 启动打开数据库的方法
    /// </summary>
	public void OpenDB()
    {
        try
        {
            // A failure to open, such as a bad path, is only logged; the connection stays closed
            // and later ExecuteReader calls throw and are logged in ExecuteQuery.
            dbConnection.Open();  //打开数据库;
        }
        catch (Exception ex)
        {
            GlobalMethods.Debug_LogError(ex.Message);
        }
    }

    /// <summary>
    /// 关闭数据库
    /// </summary>
    public void CloseSqlConnection()
    {
        // Each member is set to null after release, so a second call, or the check in GetInstance,
        // finds nothing left to close.
        if (dbCommand != null)
        {
            dbCommand.Dispose();
        }
        dbCommand = null;
        if (reader != null)
        {
            reader.Dispose();
        }
        reader = null;
        if (dbConnection != null)
        {
            dbConnection.Close();
        }
        dbConnection = null;
        GC.Collect();
    }

    /// <summary>
    /// 查询语句
    /// </summary>
    /// <param name="_sqlQuery"></param>
    /// <returns></returns>
    public SqliteDataReader ExecuteQuery(string _sqlQuery)
    {
        // Any reader returned by an earlier call is disposed here, so callers must finish reading
        // before they issue the next query.
        if (reader != null)
        {
            reader.Dispose();
        }
        reader = null;
        //执行方法产生查询结果集
        dbCommand = dbConnection.CreateCommand();
        dbCommand.CommandText = _sqlQuery;
        try
        {
            // On an exception, reader stays null and null is returned, so callers must check the
            // result before reading.
            reader = dbCommand.ExecuteReader();
        }
        catch (Exception ex)
        {
            GlobalMethods.Debug_LogError(ex.Message);
        }
        return reader;
    }

    /// <summary>
    /// 带参数的查询语句
    /// </summary>
    /// <param name="_sqlQuery"></param>
    /// <param name="_parameters"></param>
    /// <returns></returns>
    private SqliteDataReader ExecuteQuery(string _sqlQuery, SqliteParameter[] _parameters)
    {
        if (reader != null)
        {
            reader.Dispose();
        }
        reader = null;
        dbCommand = dbConnection.CreateCommand();
        dbCommand.CommandText = _sqlQuery;
        // Parameters are attached to the freshly created command, so none carry over from an
        // earlier query.
        foreach (SqliteParameter parameter in _parameters)
        {
            dbCommand.Parameters.Add(parameter);
        }
        try
        {
            reader = dbCommand.ExecuteReader();
        }
        catch (Exception ex)
        {
            GlobalMethods.Debug_LogError(ex.Message);
        }
        return reader;
    }

    /// <summary>
    /// 创建字符串参数
    /// </summary>
    /// <param name="_name"></param>
    /// <param name="_value"></param>
    /// <returns></returns>
    private static SqliteParameter CreateParameter(string _name, string _value)
    {
        // A null value is bound as an empty string, never as SQL NULL.
        return new SqliteParameter(_name, _value ?? string.Empty);
    }

    /// <summary>
    /// 读取表中的所有数据
    /// </summary>
    /// <param name="_tableName"></param>
    /// <param name="_orderByItem">要排序的选项</param>
    /// <returns></returns>
    public SqliteDataReader ReadFullTable(string _tableName, string _orderByItem)
    {
        // The order column is double-quoted so SQLite reads it as an identifier; ("Users", "age")
        // gives SELECT * FROM Users ORDER BY "age".
        string query = "SELECT * FROM " + _tableName;
        if (!string.IsNullOrEmpty(_orderByItem))
        {
            query += " ORDER BY \"" + _orderByItem + "\" ";
        }
        return ExecuteQuery(query);
    }

    /// <summary>
    /// 判断某个表是否存在
    /// </summary>
    /// <param name="_tableName"></param>
    /// <returns></returns>
    public bool HasTable(string _tableName)
    {
        // Counts sqlite_master rows of type table with the given name, which is bound as @name.
        string query = "SELECT count(*) FROM sqlite_master WHERE type=\"table\" AND name=@name;";

        try
        {
            // If the query failed, reader is null and Read throws; the catch below turns that into
            // false.
            reader = ExecuteQuery(query, new SqliteParameter[] { CreateParameter("@name", _tableName) });
            int tableCount = 0;
            // count(*) yields exactly one row, so the loop stores that one value.
            while (reader.Read())
            {
                tableCount = reader.GetInt32(0);
            }
            reader.Close();
            if (tableCount > 0)
                return true;
            else
                return false;
        }
        catch (Exception ex)
        {
            GlobalMethods.Debug_LogError(ex.Message);
            return false;
        }
    }

    /// <summary>
    /// 插入数据表
    /// </summary>
    /// <param name="_tableName"></param>
    /// <param name="_values"></param>
    /// <returns></returns>
    public SqliteDataReader InsertInto(string _tableName, string[] _values)
    {
        SqliteParameter[] parameters = new SqliteParameter[_values.Length];
        // Uses positional VALUES with no column list, so _values needs at least one entry and one
        // entry per table column, in declaration order. For example, {"1","Tom"} builds INSERT
        // INTO T VALUES(@v0,@v1) with @v0="1" and @v1="Tom".
        string query = "INSERT INTO " + _tableName + " VALUES(@v0";
        parameters[0] = CreateParameter("@v0", _values[0]);

        for (int i = 1; i < _values.Length; ++i)
        {
            query += ",@v" + i;
            parameters[i] = CreateParameter("@v" + i, _values[i]);
        }
        query += ")";
        return ExecuteQuery(query, parameters);
    }

    /// <summary>
    /// 大量插入数据表 避免报错
    /// </summary>
    /// <param name="_tableName"></param>
    /// <param name="_values"></param>
    /// <returns></returns>
    public SqliteDataReader InsertIntoHuge(string _tableName, string[] _values)
    {
        // Each element is already a complete parenthesised row literal, and the elements are
        // joined with commas into one multi-row statement. For example, {"(1,'a')","(2,'b')"}
        // becomes INSERT INTO T VALUES (1,'a'),(2,'b'). The text is not parameterised, so the
        // caller supplies the quoting.
        string query = "INSERT INTO " + _tableName + " VALUES " + _values[0];
        for (int i = 1; i < _values.Length; ++i)
        {
            query += "," + _values[i];
        }
        return ExecuteQuery(query);
    }

    /// <summary>
    /// 优化大量插入数据库
    /// </summary>
    /// <param name="_tableName"></param>
    /// <param name="_values"></param>
    public void InsertIntoHuge2(string _tableName, string[] _values)
    {
        // All rows run inside one transaction: either every row is committed, or on any error all
        // are rolled back and the exception is rethrown to the caller.
        SqliteTransaction tra = dbConnection.BeginTransaction();//事务
        SqliteCommand com = new SqliteCommand(dbConnection);
        try
        {
            // Verbatim regex for a literal "$$", the field separator inside each row string;
            // "1$$Tom$$5" splits into three fields.
            string separator = @"\$\$";
            com.CommandText = "INSERT INTO " + _tableName + " VALUES (@0";//查询语句
            string[] firstRowFields = System.Text.RegularExpressions.Regex.Split(_values[0], separator, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // The first row fixes the column count. A later row with fewer fields throws
            // IndexOutOfRange, which triggers the rollback, and extra fields are ignored.
            int valuesCount = firstRowFields.Length;//类属个数

            // Parameters are created once, typed as strings, and only their values change per row,
            // so one command serves every insert.
            com.Parameters.Add(new SqliteParameter("@0", System.Data.DbType.String));
            //为Sql语句加参数化
            for (int i = 1; i < valuesCount; i++)
            {
                com.CommandText += ",@" + i;
                com.Parameters.Add(new SqliteParameter("@" + i, System.Data.DbType.String));
            }
            com.CommandText += ")";
            //为参数赋值
            for (int j = 0; j < _values.Length; ++j)
            {
                string[] values = System.Text.RegularExpressions.Regex.Split(_values[j], separator, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                for (int i = 0; i < valuesCount; ++i)
                {
                    com.Parameters["@" + i].Value = values[i];
                }
                com.ExecuteNonQuery();
            }
            tra.Commit();//提交事务
        }
        catch (Exception ex)
        {
            GlobalMethods.Debug_LogError(ex.Message);
            tra.Rollback();//回滚事务
            throw;
        }
        if (com != null)
        {
            com.Dispose();
        }
        com = null;
    }

    /// <summary>
    /// 更新表
    /// </summary>
    /// <param name="_tableName"></param>
    /// <param name="_cols"></param>
    /// <param name="_colsValues"></param>
    /// <param name="_selectKey"></param>
    /// <param name="_selectValue"></param>
    /// <returns></returns>
    public SqliteDataReader UpdateInto(string _tableName, string[] _cols, string[] _colsValues, string _selectKey, string _selectValue)
    {
        // One extra slot holds the WHERE value. Cols {name,age}, values {Tom,5}, key id and value
        // 3 give UPDATE T SET name =@v0, age =@v1 WHERE id = @selectValue with three parameters.
        // _cols needs at least as many entries as _colsValues.
        SqliteParameter[] parameters = new SqliteParameter[_colsValues.Length + 1];
        string query = "UPDATE " + _tableName + " SET " + _cols[0] + " =@v0";
        parameters[0] = CreateParameter("@v0", _colsValues[0]);

        for (int i = 1; i < _colsValues.Length; ++i)
        {
            query += ", " + _cols[i] + " =@v" + i;
            parameters[i] = CreateParameter("@v" + i, _colsValues[i]);
        }
        query += " WHERE " + _selectKey + " = @selectValue ";
        parameters[_colsValues.Length] = CreateParameter("@selectValue", _selectValue);
        return ExecuteQuery(query, parameters);
    }

    /// <summary>
    /// 删除表
    /// </summary>
    /// <param name="_tableName"></param>
    /// <returns></returns>
    public SqliteDataReader DeleteTable(string _tableName)
    {
        // The table name is wrapped in double quotes, so it is read as an identifier even if it
        // holds spaces or a keyword.
        string query = "DROP TABLE " + '"' + _tableName + '"';
        return ExecuteQuery(query);
    }

    /// <summary>
    /// 根据表中的某项，或多项来删除信息
    /// </summary>
    /// <param name="_tableName"></param>
    /// <param name="_cols"></param>
    /// <param name="_colsValues"></param>
    /// <returns></returns>
    public SqliteDataReader DeleteInfoByOR(string _tableName, string[] _cols, string[] _colsValues)
    {
        // Every row matching any one of the column/value pairs is deleted; each value is bound to
        // its own @d parameter.
        SqliteParameter[] parameters = new SqliteParameter[_colsValues.Length];
        string query = "DELETE FROM " + _tableName + " WHERE " + _cols[0] + " = @d0";
        for (int i = 0; i < _colsValues.Length; i++)
        {
            query += " OR " + _cols[i] + " = @d" + i;
            parameters[i] = CreateParameter("@d" + i, _colsValues[i]);
        }
        return ExecuteQuery(query, parameters);
    }

    /// <summary>
    /// 根据多项项来删除信息
    /// </summary>
    /// <param name="_tableName"></param>
    /// <param name="_cols"></param>
    /// <param name="_colsValues"></param>
    /// <returns></returns>
    public SqliteDataReader DeleteInfoByAND(string _tableName, string[] _cols, string[] _colsValues)
    {
        // A row is deleted only when every listed column equals its value; each value is bound to
        // its own @d parameter.
        SqliteParameter[] parameters = new SqliteParameter[_colsValues.Length];
        string query = "DELETE FROM " + _tableName + " WHERE " + _cols[0] + " = @d0";
        for (int i = 0; i < _colsValues.Length; i++)
        {
            query += " AND " + _cols[i] + " = @d" + i;
            parameters[i] = CreateParameter("@d" + i, _colsValues[i]);
        }
        return ExecuteQuery(query, parameters);
    }

    /// <summary>
    /// 统计表的总行数
    /// </summary>
    /// <param name="_tableName"></param>
    /// <returns></returns>
    public SqliteDataReader TableCount(string _tableName)
    {
        // Returns a reader whose single row holds the count in column 0, which is how HasTable
        // reads its own count query.
        string query = "SELECT count(*) FROM " + _tableName;
        return ExecuteQuery(query);
    }

    /// <summary>
    /// 特殊的插入数据的方法
    /// </summary>
    /// <param name="_tableName"></param>
    /// <param name="_cols"></param>
    /// <param name="_values"></param>
    /// <returns></returns>
    public SqliteDataReader InsertIntoSpecific(string _tableName, string[] _cols, string[] _values)
    {
        // Columns and values must pair one to one, and both need at least one entry because index
        // 0 is read unconditionally.
        if (_cols.Length != _values.Length)
        {
            throw new SqliteException("columns.Length != values.Length");
        }
        // Cols {name,age} with values {Tom,5} give INSERT INTO T(name, age) VALUES (@v0, @v1).
        string query = "INSERT INTO " + _tableName + "(" + _cols[0];

        for (int i = 1; i < _cols.Length; ++i)
        {
            query += ", " + _cols[i];
        }
        SqliteParameter[] parameters = new SqliteParameter[_values.Length];
        query += ") VALUES (@v0";
        parameters[0] = CreateParameter("@v0", _values[0]);
        for (int i = 1; i < _values.Length; ++i)
        {
            query += ", @v" + i;
            parameters[i] = CreateParameter("@v" + i, _values[i]);
        }
        query += ")";
        return ExecuteQuery(query, parameters);
    }

    /// <summary>
    /// 删除表中所有的内容
    /// </summary>
    /// <param name="_tableName"></param>
    /// <returns></returns>
    public SqliteDataReader DeleteContents(string _tableName)
    {
        // Removes every row but keeps the table and its schema, unlike DeleteTable.
        string query = "DELETE FROM " + _tableName;
        return ExecuteQuery(query);
    }

    /// <summary>
    /// 创建表
    /// </summary>
    /// <param name="_name"></param>
    /// <param name="_col"></param>
    /// <param name="_colType"></param>
    /// <returns></returns>
    public SqliteDataReader CreateTable(string _name, string[] _col, string[] _colType)
    {
        // {id,name} with {INTEGER,TEXT} yields CREATE TABLE T (id INTEGER, name TEXT).
        if (_col.Length != _colType.Length)
        {
            throw new SqliteException("columns.Length != colType.Length");
        }
        string query = "CREATE TABLE " + _name + " (" + _col[0] + " " + _colType[0];
        for (int i = 1; i < _col.Length; ++i)
        {
            query += ", " + _col[i] + " " + _colType[i];
        }
        query += ")";
        return ExecuteQuery(query);
    }

    /// <summary>
    /// 查询表中满足条件的项
    /// </summary>
    /// <param name="_tableName"></param>
    /// <param name="_items"></param>
    /// <param name="_col"></param>
    /// <param name="_operation"></param>
    /// <param name="_values"></param>
    /// <param name="_orderByItem"></param>
    /// <returns></returns>
    public SqliteDataReader SelectWhere(string _tableName, string[] _items, string[] _col, string[] _operation, string[] _values, string _orderByItem, string _groupId = null, string _andOR = "OR ", bool Combined = false)
    {
        // The three condition arrays must be the same length, and _items needs at least one entry;
        // empty condition arrays give a query with no WHERE clause.
        if (_col.Length != _operation.Length || _operation.Length != _values.Length)
        {
            throw new SqliteException("col.Length != operation.Length != values.Length");
        }
        SqliteParameter[] parameters = new SqliteParameter[_values.Length];
        string query = "SELECT " + _items[0];
        for (int i = 1; i < _items.Length; ++i)
        {
            query += ", " + _items[i];
        }
        query += " FROM " + _tableName;
        if (_col.Length > 0)
        {
            // Each operator is inserted between column and placeholder with no spaces, for example
            // "age" + ">=" + "@w0".
            query += " WHERE " + _col[0] + _operation[0] + "@w0 ";
            parameters[0] = CreateParameter("@w0", _values[0]);
            for (int i = 1; i < _col.Length; ++i)
            {
                // _andOR is placed directly before the next column name, so it needs its trailing
                // space. Cols {age,name}, ops {">","="}, values {3,Tom} and "AND " give WHERE
                // age>@w0 AND name=@w1.
                query += _andOR + _col[i] + _operation[i] + "@w" + i + " ";//去除了and才正确 
                parameters[i] = CreateParameter("@w" + i, _values[i]);
            }
        }
        if (Combined == true)
        {
            // GROUP BY is added before ORDER BY, as SQL requires; _groupId is only used when
            // Combined is true.
            query = query + " Group BY \"" + _groupId + "\" ";
        }
        if (!string.IsNullOrEmpty(_orderByItem))
        {
            query += " ORDER BY \"" + _orderByItem + "\" ";
        }
        return ExecuteQuery(query, parameters);
    }

    /// <summary>
    /// 模糊查询并排序
    /// </summary>
    /// <param name="_tableName"></param>
    /// <param name="_items"></param>
    /// <param name="_col"></param>
    /// <param name="_values"></param>
    /// <param name="_orderByItem"></param>
    /// <returns></returns>
    public SqliteDataReader SelectLikeSorted(string _tableName, string[] _items, string[] _col, string _value, string _orderByItem, bool other = false)
    {
        string query = "SELECT " + _items[0];
        for (int i = 1; i < _items.Length; ++i)
        {
            query += ", " + _items[i];
        }
        // One @value parameter is reused by every LIKE clause, and the columns are joined with OR,
        // so a row matches if any listed column contains the value anywhere.
        query += " FROM " + _tableName + " WHERE " + _col[0] + " LIKE '%' || @value || '%' ";

        for (int i = 1; i < _col.Length; ++i)
        {

            query += " OR " + _col[i] + " LIKE '%' || @value || '%' ";

        }
        if (other)
        {
            // The previous clause ends with a space, so this text joins correctly; rows are
            // grouped by their id column.
            query += "group by id";
        }
        if (!string.IsNullOrEmpty(_orderByItem))
        {
            // The CASE gives rows whose sort column starts with the value the '1' branch and other
            // matches the '2' branch. SQLite's + is numeric addition, so for text columns the keys
            // come out as 1 and 2, and prefix matches sort first.
            query += " ORDER BY " + "CASE WHEN " + _orderByItem + " LIKE @value || '%' then '1'+" + _orderByItem + " else '2'+" + _orderByItem + " end ";
        }
        return ExecuteQuery(query, new SqliteParameter[] { CreateParameter("@value", _value) });
    }
}
