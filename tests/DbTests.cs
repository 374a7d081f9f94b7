/*
 * Tests Db and DbCorp against their databases: session reuse and replacement, the single-entity
 * Trans methods, how TransCommit treats a list of TranParameter, rollback on failure, and the
 * shape of what ExecuteQuery and ExecuteStoredProc return. NewItem and Count are helpers that
 * LZNHHelperTests also calls. Count goes through Db.ExecuteQuery, so every count reads Db's
 * database and never DbCorp's. After a failing transaction a test calls CloseSession before
 * counting, so the count runs on a fresh session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NHibernate;
using NHibernate.Exceptions;
using Xunit;

// Db's desktop session is one per process, so the tests take turns on it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NHHelper.Tests
{
    public class DbTests
    {
        internal static Item NewItem(string name)
        {
            Item item = new Item();
            item.Name = name;
            // A fixed date lets tests compare Created with the value read back, as the
            // stored-procedure test does.
            item.Created = new DateTime(2020, 5, 6);
            return item;
        }

        internal static int Count(string name)
        {
            return Db.ExecuteQuery("select id from item where name = :name",
                new ArrayList { new ParamInfo("name", name) }, CommandType.Text).Rows.Count;
        }

        [Fact]
        public void WinSessionIsReusedUntilReplacedOrClosed()
        {
            // Reading Session twice gives the same object. NewSession closes the current session
            // and takes its place. After CloseSession, the next read opens a new session.
            ISession first = Db.Session;
            Assert.Same(first, Db.Session);

            ISession second = Db.NewSession;
            Assert.False(first.IsOpen);
            Assert.Same(second, Db.Session);

            Db.CloseSession();
            Assert.False(second.IsOpen);
            Assert.True(Db.Session.IsOpen);
        }

        [Fact]
        public void TransMethodsReachTheDatabase()
        {
            Item item = NewItem("trans-insert");
            Db.TransInsert(item);
            Assert.Equal(1, Count("trans-insert"));

            item.Name = "trans-update";
            Db.TransUpdate(item);
            Assert.Equal(1, Count("trans-update"));

            // The item is already persistent, so the first TransInsertOrUpdate renames it and the
            // second inserts a new item. That makes two rows under the name, and deleting the item
            // leaves one.
            item.Name = "trans-save-or-update";
            Db.TransInsertOrUpdate(item);
            Db.TransInsertOrUpdate(NewItem("trans-save-or-update"));
            Assert.Equal(2, Count("trans-save-or-update"));

            Db.TransDelete(item);
            Assert.Equal(1, Count("trans-save-or-update"));
        }

        [Fact]
        public void FailingTransRollsBackAndRethrows()
        {
            Item item = NewItem("trans-kept");
            Db.TransInsert(item);
            // A null name makes the update fail in the database with GenericADOException. The row
            // from the earlier insert must survive the rollback, and CloseSession drops the failed
            // session before Count uses Db again.
            item.Name = null;

            Assert.Throws<GenericADOException>(() => Db.TransUpdate(item));
            Db.CloseSession();
            Assert.Equal(1, Count("trans-kept"));
        }

        [Fact]
        public void TransCommitExpandsCollectionsDropsNullsAndSkipsNone()
        {
            Item updated = NewItem("commit-old");
            Item deleted = NewItem("commit-deleted");
            Db.TransInsert(updated);
            Db.TransInsert(deleted);
            updated.Name = "commit-updated";

            // The two-item list becomes two inserts under the default action, and the null entity
            // is dropped. The None entry is never saved, and the update and delete act on the two
            // rows inserted above.
            Db.TransCommit(new List<TranParameter> {
                new TranParameter(new List<Item> { NewItem("commit-added"), NewItem("commit-added") }),
                new TranParameter(null, EntityAction.AddOrUpdate),
                new TranParameter(NewItem("commit-none"), EntityAction.None),
                new TranParameter(updated, EntityAction.Update),
                new TranParameter(deleted, EntityAction.Delete) });

            Assert.Equal(2, Count("commit-added"));
            Assert.Equal(0, Count("commit-none"));
            Assert.Equal(1, Count("commit-updated"));
            Assert.Equal(0, Count("commit-deleted"));
        }

        [Fact]
        public void TransCommitRollsBackTheWholeListOnOneFailure()
        {
            // The second entry's null name fails, which also undoes the first entry's insert, so
            // the count is zero.
            Assert.Throws<GenericADOException>(() => Db.TransCommit(new List<TranParameter> {
                new TranParameter(NewItem("commit-rolled-back")),
                new TranParameter(NewItem(null)) }));
            Db.CloseSession();
            Assert.Equal(0, Count("commit-rolled-back"));
        }

        [Fact]
        public void ExecuteStoredProcReturnsEveryColumnOfEveryRowInOneList()
        {
            Item first = NewItem("proc");
            Db.TransInsert(first);
            Db.TransInsert(NewItem("proc"));

            IList values = Db.ExecuteStoredProc("items_named",
                new ArrayList { new ParamInfo("p_name", "proc") }, CommandType.StoredProcedure);

            // id, name, created, parent_id for each of the two rows
            Assert.Equal(8, values.Count);
            // Values run row by row, four per row: indexes 0 to 3 are the first row, so index 5 is
            // the second row's name.
            Assert.Equal(first.Id, values[0]);
            Assert.Equal("proc", values[1]);
            Assert.Equal(new DateTime(2020, 5, 6), values[2]);
            Assert.Equal(DBNull.Value, values[3]);
            Assert.Equal("proc", values[5]);
        }

        [Fact]
        public void ExecuteQueryReturnsTheReadersColumnsAndRows()
        {
            Db.TransInsert(NewItem("query"));

            DataTable table = Db.ExecuteQuery("select name, created from item where name = :name",
                new ArrayList { new ParamInfo("name", "query") }, CommandType.Text);
            // Columns come from the reader, so they have names and types even when no row matches,
            // as the empty result's two columns show.
            Assert.Equal("name", table.Columns[0].ColumnName);
            Assert.Equal(typeof(DateTime), table.Columns[1].DataType);
            Assert.Equal("query", Assert.Single(table.Rows.Cast<DataRow>())["name"]);

            DataTable empty = Db.ExecuteQuery("select name, created from item where name = :name",
                new ArrayList { new ParamInfo("name", "no such name") }, CommandType.Text);
            Assert.Equal(2, empty.Columns.Count);
            Assert.Empty(empty.Rows);
        }

        [Fact]
        public void ReadersAreClosedSoTheSessionTakesMoreCommands()
        {
            Db.TransInsert(NewItem("reader"));
            IList param = new ArrayList { new ParamInfo("p_name", "reader") };

            // Queries, procedure calls and inserts alternate on one session, which checks that
            // each call's reader was closed. Each call also sees the latest insert: 4 values, then
            // 8.
            Assert.Equal(1, Count("reader"));
            Assert.Equal(4, Db.ExecuteStoredProc("items_named", param, CommandType.StoredProcedure).Count);
            Db.TransInsert(NewItem("reader"));
            Assert.Equal(8, Db.ExecuteStoredProc("items_named", param, CommandType.StoredProcedure).Count);
            Assert.Equal(2, Count("reader"));
        }

        [Fact]
        public void DbCorpIsASecondDatabaseBesideDb()
        {
            // The row goes only to DbCorp's database, so Count, which reads Db's, finds none.
            DbCorp.TransInsert(NewItem("corp"));

            Assert.NotSame(Db.Session, DbCorp.Session);
            Assert.Single(DbCorp.ExecuteQuery("select id from item where name = 'corp'", null, CommandType.Text).Rows);
            Assert.Equal(0, Count("corp"));
        }

        [Fact]
        public void DbFactoryRefusesASecondDatabaseUnderTheSameKey()
        {
            // Reading Db.DB first makes sure a database is registered under "nhibernate.config",
            // so creating it again must throw.
            Assert.NotNull(Db.DB);
            Assert.Throws<Exception>(() => DbFactory.Create("nhibernate.config"));
        }
    }
}
