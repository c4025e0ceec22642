/*
 * Stores log messages in a local SQLite file through Dapper and reads them back. The constructor
 * creates the file and the Logs table when the file is missing. After that, each call opens its
 * own connection, runs one statement and disposes the connection. AddLog binds a message's
 * properties to named parameters, and GetAllLogMessages maps every row back into a LogDbMessage.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Common.Constants;
using Common.Dependency.LogDatabase;
using Dapper;

namespace WelroTor.Lib.Services.LogDatabase
{
    public class LogDbService
        : ILogDbService
    {
        private string _dbFilePath => Const.GetPath[ConstPath.LogDatabase];
        private string _dbConnection => $"Data Source={_dbFilePath}";
        private string _dbTable => "Logs";

        public LogDbService()
        {
            CreateDb();
        }

        private void CreateDb()
        {
            // Only the file's existence is checked, so the table is created only together with a
            // new file and an existing file is used as it is.
            if (File.Exists(_dbFilePath))
                return;
            
            SQLiteConnection.CreateFile(_dbFilePath);
            using var dbConnection = new SQLiteConnection(_dbConnection);
            dbConnection.Open();
            dbConnection.Execute("create table " + _dbTable + "(Id integer primary key AUTOINCREMENT, TerminalName varchar(100) not null, " +
                                 "TimeGetMessage datetime not null, TypeMessage integer not null, MessageText text, " +
                                 "HelpAddress text, TerminalPath text)");
        }

        public void AddLog(ILogDbMessage logDbMessage)
        {
            using var dbConnection = new SQLiteConnection(_dbConnection);
            dbConnection.Open();
            var sql = "insert into " + _dbTable + "(" +
                      "TerminalName, " +
                      "TimeGetMessage, " +
                      "TypeMessage, " +
                      "MessageText, " +
                      "HelpAddress, " +
                      "TerminalPath" +
                      ") values (" +
                      "@TerminalName, " +
                      "@TimeGetMessage, " +
                      "@TypeMessage, " +
                      "@MessageText, " +
                      "@HelpAddress, " +
                      "@TerminalPath" +
                      ")";
            // Dapper fills each @name from the property of the same name on logDbMessage; Id is
            // not inserted, so AUTOINCREMENT assigns it.
            dbConnection.Execute(sql, logDbMessage);
        }

        public List<ILogDbMessage>? GetAllLogMessages()
        {
            using var dbConnection = new SQLiteConnection(_dbConnection);
            dbConnection.Open();
            var sql = $"SELECT * FROM {_dbTable}";
            // Rows map to LogDbMessage by column name and are then cast to the interface; an empty
            // table gives an empty list.
            return dbConnection.Query<LogDbMessage>(sql)?
                .OfType<ILogDbMessage>().ToList() ?? new List<ILogDbMessage>();
        }
    }
}
