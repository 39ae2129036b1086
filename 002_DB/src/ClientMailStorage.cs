/*
 * Keeps the player's mail in a local SQLite database and turns rows back into mail entry objects.
 * Initialize must run first: it opens the database, adds the config version and player uid to the
 * table names, and creates the mail, contacts and last-mail-time tables. Storing and updating
 * build one INSERT or UPDATE statement from an entry's fields, with the entry's data kept in a
 * JSON column. GenerateQuery turns a MailQueryArg into a filtered SELECT, newest id first. Each
 * loaded row goes through GetMailForType, which picks the entry class from the type column, and
 * then ApplyData with the parsed JSON. Storing mail from a hashtable also records a sender other
 * than the local user as an interacted username.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;


public class ClientMailStorage : IMailStorage
{
    /// <summary>
    /// File name passed to SqliteDatabase. The tables of every player go into this one file, and
    /// the uid suffixes keep them apart.
    /// </summary>
    private const string mailDb = "mail.db";
    /// <summary>
    /// Base name only. ConfigVersion appends the player uid, so this must not be used before
    /// Initialize.
    /// </summary>
    private string interactedUsersTableName = "users";
    /// <summary>
    /// Base name of the one-column table that holds the newest mail time. ConfigVersion appends the
    /// uid.
    /// </summary>
    private string lastMailTimeTable = "lastMailTime";
    /// <summary>
    /// Column names used when statements are built and rows are read. The default table definition
    /// and the index also spell some of these names as literals, so a rename must change those
    /// places too.
    /// </summary>
    private const string idKey = "id";
    private const string timeKey = "time";
    private const string typeKey = "type";
    private const string jsonKey = "json";
    private const string readKey = "read";
    private const string favKey = "fav";
    private const string fromUIDKey = "fromUID";
    private const string toUIDKey = "toUID";
    private const string subjectKey = "subject";
    private const string mailStatusKey = "status";

    /// <summary>
    /// Game config keys. When an entry exists, it supplies the table version or a custom CREATE
    /// statement for the mail table.
    /// </summary>
    private const string MAIL_VERSION_CONFIG_KEY = "mail_version";
    private const string MAIL_INIT_SQL_CONFIG_KEY = "mail_init_sql";

    /// <summary>
    /// Null until Initialize runs, and every query method needs it.
    /// </summary>
    private SqliteDatabase db;
    /// <summary>
    /// The base name is changed in ConfigVersion by appending the config version and the player
    /// uid. For example, version "1" and uid 42 give "mail142". Because of this, each player and
    /// each table version gets its own table; the contacts and the last mail time get the uid too.
    /// </summary>
    private string mailTableName = "mail";
    /// <summary>
    /// CREATE statement for the mail table. ConfigVersion sets it once the table name has its final
    /// form.
    /// </summary>
    private string initSQL;

    #region public method
    public ClientMailStorage() { }

    /// <summary>
    /// Builds an entry from a raw hashtable and inserts it. The type field must be a string that
    /// holds an integer, because int.Parse throws on null or non-numeric text. A sender other than
    /// the local user's own name goes to the contacts table, so a player's own mail never lists
    /// that player.
    /// </summary>
    public AbstractMailEntry StoreMail(Hashtable mail)
    {
        AbstractMailEntry entry = GetMailForType(int.Parse(mail[typeKey] as string));
        entry.ApplyData(mail);

        ExecuteStoreMailQuery(entry, true);
        if (!string.IsNullOrEmpty(entry.sender) && entry.sender != PlayerData.inst.userData.userName)
        {
            AddInteractedUsername(entry.sender);
        }

        return entry;
    }

    /// <summary>
    /// Inserts an entry that is already built. Unlike the hashtable overload, it does not record
    /// the sender.
    /// </summary>
    public void StoreMail(AbstractMailEntry mailEntry)
    {
        ExecuteStoreMailQuery(mailEntry, true);
    }

    public void Initialize()
    {
        db = new SqliteDatabase(mailDb);
        // The table names must get their suffixes before InitializeDatabase creates tables under
        // those names.
        ConfigVersion();
        InitializeDatabase();
    }

    /// <summary>
    /// Runs the query built from the arguments and converts each row. A row that lacks one of the
    /// columns GetMailFromDataRow reads adds null to the list; it is not skipped.
    /// </summary>
    public List<AbstractMailEntry> GetMailList(MailQueryArg arguments)
    {
        List<AbstractMailEntry> result = new List<AbstractMailEntry>();
        string query = GenerateQuery(arguments);

        var data = db.ExecuteQuery(query).Rows;
        foreach (var entry in data)
        {
            result.Add(GetMailFromDataRow(entry));
        }

        return result;
    }

    public AbstractMailEntry RetrieveMail(long mailId)
    {
        // An empty result returns null. The null check below covers a null row.
        var rows = db.ExecuteQuery("SELECT * FROM "
                                        + mailTableName
                                        + " WHERE id=" + mailId).Rows;
        if (rows.Count == 0)
            return null;
        DataRow query = rows[0];
        if (query == null)
            return null;
        return GetMailFromDataRow(query);
    }

    /// <summary>
    /// Removes the row with this id. A delete that matches no row is not an error.
    /// </summary>
    public void DeleteMail(long mailId)
    {
        db.ExecuteNonQuery("DELETE FROM " + mailTableName
                           + " WHERE id=" + mailId);
    }

    /// <summary>
    /// Reads every stored name into a set, so duplicates collapse. A null table gives an empty set,
    /// and rows with no name column are skipped.
    /// </summary>
    public HashSet<string> InteractedUsernames()
    {
        var uids = new HashSet<string>();
        DataTable data = db.ExecuteQuery("SELECT name FROM "
                                         + interactedUsersTableName);
        if(data == null) return uids;

        foreach (var entry in data.Rows)
        {
            object name = string.Empty;
            if (entry.TryGetValue("name", out name))
            {
                uids.Add(name as string);
            }
        }

        return uids;
    }

    /// <summary>
    /// Inserts the prepared name only when the set from InteractedUsernames does not already hold
    /// that text.
    /// </summary>
    public void AddInteractedUsername(string name)
    {
        StringBuilder builder = new StringBuilder();
        Utils.SerializeString(SanitizeString(name), builder);
        string sanitizedName = SanitizeString(builder.ToString());

        if(!InteractedUsernames().Contains(sanitizedName))
            db.ExecuteNonQuery("INSERT INTO " + interactedUsersTableName + " (name) VALUES ('"
                          + sanitizedName + "')");
    }

    /// <summary>
    /// Reads the first row of the last-mail-time table. The time value is unboxed as int, so the
    /// column must come back as an int. A row without the column gives 0.
    /// </summary>
    public int GetLastMailTime()
    {
        DataRow queryResult = db.ExecuteQuery("SELECT time FROM "
                                              + lastMailTimeTable
                                              + " LIMIT 1").Rows[0];
        object time = 0;
        if (queryResult.TryGetValue(timeKey, out time))
        {
            return (int) time;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Counts unread mail by fetching all rows with read=0, since ExecuteQuery returns rows and not
    /// a count.
    /// </summary>
    public int GetUnreadCount()
    {
        DataTable queryResult = db.ExecuteQuery("SELECT * FROM " + mailTableName + " WHERE read=" + 0);
        return queryResult.Rows.Count;
    }

    /// <summary>
    /// The stored time is replaced by matching its current value, because the table has no key
    /// column. For example, a stored 100 and p = 250 give UPDATE ... SET time=250 WHERE time=100.
    /// </summary>
    public void UpdateLastMailTime(long p)
    {
        int lastTime = GetLastMailTime();
        db.ExecuteNonQuery("UPDATE " + lastMailTimeTable + " SET "
                           + timeKey + "=" + p + " WHERE "
                           + timeKey + "=" + lastTime);
    }

    /// <summary>
    /// Uses the same statement builder as StoreMail in UPDATE mode. It matches on mailID and leaves
    /// id, time and type as they are.
    /// </summary>
    public void UpdateMailEntry(AbstractMailEntry mail)
    {
        ExecuteStoreMailQuery(mail, false);
    }
    #endregion public method

    #region private method

    private List<long> GetListForDataTable(DataTable queryResult)
    {
        List<long> result = new List<long>();
        foreach (var entry in queryResult.Rows)
        {
            object data;
            if (entry.TryGetValue(idKey, out data))
            {
                result.Add((int) data);
            }
        }
        return result;
    }

    /// <summary>
    /// Starts from SELECT * on the mail table and adds one condition for each active argument. The
    /// first condition gets WHERE and later ones get AND, because inQualifier is set after every
    /// argument. ORDER BY id DESC and any LIMIT come last. For example, ReadStatus false and then
    /// RetrievalLimit 20 give "SELECT * FROM mail142 WHERE read=0 ORDER BY id DESC LIMIT 20".
    /// </summary>
    private string GenerateQuery(MailQueryArg arguments)
    {
        string query = "SELECT * FROM " + mailTableName;
        string orderPart = " ORDER BY " + idKey + " " + "DESC";
        bool inQualifier = false;

        foreach (var arg in arguments.activeArguments)
        {
            switch (arg)
            {
                // The subject is escaped and then serialized exactly as ExecuteStoreMailQuery
                // stores it, so the equality check compares like with like.
                case MailQueryArg.MailQueryArgs.Subject:
                    StringBuilder builder = new StringBuilder();
                    Utils.SerializeString(SanitizeString(arguments.subject), builder);
                    string sanitizedSubject = builder.ToString();

                    query += inQualifier ? " AND " : " WHERE ";
                    query += subjectKey + "='" + sanitizedSubject + "'";
                    break;
                // UIDs are compared as quoted text because they are stored in STRING columns.
                case MailQueryArg.MailQueryArgs.FromUID:
                    query += inQualifier ? " AND " : " WHERE ";
                    query += fromUIDKey + "='" + SanitizeString(Convert.ToString(arguments.fromUID) ?? string.Empty) + "'";
                    break;
                case MailQueryArg.MailQueryArgs.ToUID:
                    query += inQualifier ? " AND " : " WHERE ";
                    query += toUIDKey + "='" + SanitizeString(Convert.ToString(arguments.toUID) ?? string.Empty) + "'";
                    break;
                case MailQueryArg.MailQueryArgs.FavStatus:
                    query += inQualifier ? " AND " : " WHERE ";
                    int fav = arguments.favStatus ? 1 : 0;
                    query += favKey + "=" + fav;
                    break;
                case MailQueryArg.MailQueryArgs.ReadStatus:
                    query += inQualifier ? " AND " : " WHERE ";
                    int read = arguments.readStatus ? 1 : 0;
                    query += readKey + "=" + read;
                    break;
                case MailQueryArg.MailQueryArgs.MailState:
                    query += inQualifier ? " AND " : " WHERE ";
                    int status = arguments.mailState;
                    query += mailStatusKey + "=" + status;
                    break;
                case MailQueryArg.MailQueryArgs.RetrievalLimit:
                    orderPart += " LIMIT " + arguments.retrievalLimit;
                    break;
                // Pages backwards by keeping only ids smaller than startId, which fits the
                // descending order.
                case MailQueryArg.MailQueryArgs.StartMailId:
                    query += inQualifier ? " AND " : " WHERE ";
                    query += idKey + " < " + arguments.startId;
                    break;
                // Keeps only mail whose time is later than startCtime.
                case MailQueryArg.MailQueryArgs.StartCtime:
                    query += inQualifier ? " AND " : " WHERE ";
                    query += timeKey + " > " + arguments.startCtime;
                    break;
                // The types are joined with OR inside parentheses so they combine correctly with
                // the AND conditions. For example, types 1 and 2 give "(type=1 OR type=2)".
                case MailQueryArg.MailQueryArgs.TypeList:
                    query += inQualifier ? " AND " : " WHERE ";
                    query += "(";

                    bool useOr = false;
                    foreach (var validType in arguments.validTypes)
                    {
                        if (useOr)
                            query += " OR ";
                        useOr = true;
                        query += typeKey + "=" + (int) validType;
                    }

                    query += ")";
                    break;
            }
            inQualifier = true;
        }

        return query + orderPart;
    }

    /// <summary>
    /// Rebuilds an entry only when all five columns are present; otherwise it returns null. The
    /// casts need int values from the database. The JSON column is parsed into a Hashtable for
    /// ApplyData. The read and fav flags are set after ApplyData, so the column values are the ones
    /// left on the entry.
    /// </summary>
    private AbstractMailEntry GetMailFromDataRow(DataRow row)
    {
        object type = 0;
        object data = string.Empty;
        object read = 0;
        object favourite = 0;
        object mailStatus = 0;

        if (row.TryGetValue(typeKey, out type)
            && row.TryGetValue(jsonKey, out data)
            && row.TryGetValue(readKey, out read)
            && row.TryGetValue(favKey, out favourite)
            && row.TryGetValue(mailStatusKey, out mailStatus))
        {
            AbstractMailEntry result = GetMailForType((int) type);
            result.ApplyData(Utils.Json2Object(data as string, true) as Hashtable);
            result.isRead = ((int) read == 1);
            result.isFavorite = ((int) favourite == 1);
            return result;
        }

        return null;
    }

    /// <summary>
    /// Builds a single INSERT or UPDATE for the entry. Text values have their single quotes doubled
    /// and then go inside quotes, while numeric values are written bare. The subject is serialized
    /// after escaping, which matches the Subject filter in GenerateQuery.
    /// </summary>
    private void ExecuteStoreMailQuery(AbstractMailEntry mailEntry, bool insert)
    {
        string dataJson = SanitizeString(Utils.Object2Json(mailEntry.data));
        int type = (int) mailEntry.type;
        long time = mailEntry.timeAsInt;
        long mailId = mailEntry.mailID;
        int read = mailEntry.isRead ? 1 : 0;
        int favourite = mailEntry.isFavorite ? 1 : 0;
        string fromUID = SanitizeString(mailEntry.fromUID.ToString());
        string toUID = SanitizeString(mailEntry.toUID.ToString());
        StringBuilder builder = new StringBuilder();
        Utils.SerializeString(SanitizeString(mailEntry.subject), builder);
        string subject = builder.ToString();
        MailStatus mailStatus = mailEntry.status;

        string queryString = String.Empty;
        if (insert)
        {
            queryString = "INSERT INTO " + mailTableName
                          + " (" + idKey + ", "
                          + timeKey + ", "
                          + mailStatusKey + ", "
                          + typeKey + ", "
                          + readKey + ", "
                          + favKey + ", "
                          + fromUIDKey + ", "
                          + toUIDKey + ", "
                          + subjectKey + ", "
                          + jsonKey + ") " + "VALUES ("
                          + mailId + ", "
                     + time + ", "
                     + mailStatus + ", "
                          + type + ", "
                          + read + ", "
                          + favourite + ",'"
                          + fromUID + "','"
                          + toUID + "','"
                          + subject + "','"
                          + dataJson + "')";
        }
        else
        {
            queryString = "UPDATE " + mailTableName + " SET "
                          + readKey + "=" + read + ", "
                          + favKey + "=" + favourite + ", "
                          + mailStatusKey + "=" + mailStatus + ", "
                          + fromUIDKey + "='" + fromUID + "', "
                          + toUIDKey + "='" + toUID + "', "
                          + subjectKey + "='" + subject + "', "
                          + jsonKey + "='" + dataJson + "' "
                          + "WHERE "
                          + idKey + "=" + mailId;
        }

        db.ExecuteNonQuery(queryString);
    }

    /// <summary>
    /// Doubles every single quote so the text can sit inside a single-quoted SQL literal. For
    /// example, it's becomes it''s. Regex.Replace throws on null input.
    /// </summary>
    public string SanitizeString(string input)
    {
        return Regex.Replace(input, "[']", "''");
    }

    /// <summary>
    /// Maps the stored type number to an entry class. Normal mail becomes PlayerMessage, the four
    /// system kinds become SystemMessage, and the three battle and scout reports become WarMessage.
    /// Any other value, including an unknown one, becomes OtherReportMessage.
    /// </summary>
    private AbstractMailEntry GetMailForType(int type)
    {
        MailType mailType = (MailType) type;
        AbstractMailEntry result;
        switch (mailType)
        {
            case MailType.MAIL_TYPE_NORMAL:
                result = new PlayerMessage();
                break;
            case MailType.MAIL_TYPE_SYSTEM_NOTICE:
            case MailType.MAIL_TYPE_SYSTEM_NOTICE_MULTI_LANG:
            case MailType.MAIL_TYPE_SYSTEM_VERSION:
            case MailType.MAIL_TYPE_SYSTEM_INTEGRAL_REWARD:
                result = new SystemMessage();
                break;
            case MailType.MAIL_TYPE_PVP_BATTLE_REPORT:
            case MailType.MAIL_TYPE_PVP_SCOUT_REPORT:
            case MailType.MAIL_TYPE_PVE_BATTLE_REPORT:
                result = new WarMessage();
                break;
            default:
                result = new OtherReportMessage();
                break;
        }

        return result;
    }

    /// <summary>
    /// The default CREATE statements use IF NOT EXISTS, so tables that already exist keep their
    /// rows when this runs at startup.
    /// </summary>
    private void InitializeDatabase()
    {
        CreateMailTable();
        CreateUserTable();
        CreateLastMailTimeTable();
    }

    /// <summary>
    /// Each suffix is appended to the field's current value, so running this a second time would
    /// add it twice; Initialize calls it once. initSQL is built last because MailInitSQL puts the
    /// finished table name into the statement.
    /// </summary>
    private void ConfigVersion()
    {
        mailTableName += MailTableVersion() + PlayerData.inst.uid;
        interactedUsersTableName += PlayerData.inst.uid;
        lastMailTimeTable += PlayerData.inst.uid;
        initSQL = MailInitSQL();
    }

    public void DebugTables()
    {
        DataTable queryResult = db.ExecuteQuery("SELECT * FROM " + mailTableName);
        foreach (var entry in queryResult.Rows)
        {
            string output = "MAIL INFO: ";
            foreach (var key in entry.Keys)
            {
                object value;
                entry.TryGetValue(key, out value);
                output += "[Key: " + key + ", value:" + value.ToString() + "], ";
            }
        }
    }

    /// <summary>
    /// Drops the three tables of the current player.
    /// </summary>
    private void DeleteTables()
    {
        db.ExecuteNonQuery("DROP TABLE IF EXISTS " + mailTableName);
        db.ExecuteNonQuery("DROP TABLE IF EXISTS " + interactedUsersTableName);
        db.ExecuteNonQuery("DROP TABLE IF EXISTS " + lastMailTimeTable);
    }

    /// <summary>
    /// Runs the configured or default CREATE statement, then creates an index over the columns that
    /// GenerateQuery filters on.
    /// </summary>
    private void CreateMailTable()
    {
        db.ExecuteNonQuery(initSQL);
        string indexName = "index";
        string indexSql = "CREATE INDEX IF NOT EXISTS '" + indexName + "'" +
                          " ON " + mailTableName + " " +
                          " (id, status, fav, type, fromUID, toUID, subject)";
        db.ExecuteNonQuery(indexSql);
    }

    private void CreateUserTable()
    {
        string tableSQL = "CREATE TABLE IF NOT EXISTS " + interactedUsersTableName + " ("
                          + "name" + " STRING, "
                              + "uid" + " INT)";
        db.ExecuteNonQuery(tableSQL);
    }

    /// <summary>
    /// Creates the one-column time table and inserts a 0 row, so GetLastMailTime has a row to read.
    /// </summary>
    private void CreateLastMailTimeTable()
    {
        db.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS " + lastMailTimeTable + " ("
                           + timeKey + " INT)");
        db.ExecuteNonQuery("INSERT INTO " + lastMailTimeTable + " (" + timeKey + ") " +
                           "VALUES (0)");
    }

    /// <summary>
    /// Uses the config's mail_version value when the entry exists, and "1" otherwise. Changing the
    /// version points the client at a differently named mail table.
    /// </summary>
    private string MailTableVersion()
    {
        if (ConfigManager.inst.DB_GameConfig.GetData(MAIL_VERSION_CONFIG_KEY) != null)
        {
            return ConfigManager.inst.DB_GameConfig.GetData(MAIL_VERSION_CONFIG_KEY).ValueString;
        }
        else
        {
            return "1";
        }
    }

    /// <summary>
    /// A configured statement is a format string whose {0} is replaced with the full mail table
    /// name. Without one, the default schema stores id, time, status, read, fav and type as INT,
    /// and the UIDs, subject and JSON as STRING.
    /// </summary>
    private string MailInitSQL()
    {
        if (ConfigManager.inst.DB_GameConfig.GetData(MAIL_INIT_SQL_CONFIG_KEY) != null)
        {
            string sql = ConfigManager.inst.DB_GameConfig.GetData(MAIL_INIT_SQL_CONFIG_KEY).ValueString;
            return string.Format(sql, mailTableName);
        }
        else
        {
            return "CREATE TABLE IF NOT EXISTS " + mailTableName + " (" +
                             "id" + " INT, " +
                             timeKey + " INT, " +
                             mailStatusKey + " INT, " +
                             readKey + " INT, " +
                             favKey + " INT, " +
                             typeKey + " INT, " +
                             fromUIDKey + " STRING, " +
                             toUIDKey + " STRING, " +
                             subjectKey + " STRING, " +
                             jsonKey + " STRING)";
        }
    }
    #endregion private method
}
