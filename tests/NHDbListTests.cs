/*
 * Checks that NHDbList's by-name index, keyed by each database's config file name, stays in step
 * with Add, Remove and Clear.
 */
using System;
using Xunit;

namespace NHHelper.Tests
{
    public class NHDbListTests
    {
        [Fact]
        public void NameIndexFollowsAddRemoveAndClear()
        {
            NHDbList list = new NHDbList();
            list.Add(Db.DB);
            list.Add(DbCorp.DB);
            Assert.Same(DbCorp.DB, list["nhibernateCorp.config"]);

            // A duplicate Add throws and leaves the count at two.
            Assert.Throws<Exception>(() => list.Add(Db.DB));
            Assert.Equal(2, list.Count);

            Assert.True(list.Remove(Db.DB));
            Assert.Throws<Exception>(() => list["nhibernate.config"]);
            list.Add(Db.DB);

            list.Clear();
            Assert.Empty(list);
            list.Add(DbCorp.DB);
            Assert.Same(DbCorp.DB, list["nhibernateCorp.config"]);
        }
    }
}
