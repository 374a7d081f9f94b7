/*
 * Tests LZNHHelper's copying between field-based DTOs and mapped Item entities, its loading by id
 * and its conversion of entity lists to DataTables. ItemDto mirrors Item but holds Parent as an
 * int id, which is how DTO2DMN and DMN2DTO are seen to treat a related entity. Rows are saved
 * through Db or DbCorp and then read back through the helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using NHibernate;
using Xunit;

namespace NHHelper.Tests
{
    public class LZNHHelperTests
    {
        public class ItemDto
        {
            public int Id;
            public string Name;
            public DateTime Created;
            public int Parent;
            public string Tpbl;
        }

        [Fact]
        public void InitDTOSetsOnlyUnsetDates()
        {
            ItemDto unset = new ItemDto();
            ItemDto set = new ItemDto { Created = new DateTime(2021, 1, 2) };

            LZNHHelper.InitDTO(unset);
            LZNHHelper.InitDTO(set);

            // An unset date becomes 1900-01-01, and a date already set is left unchanged.
            Assert.Equal(new DateTime(1900, 1, 1), unset.Created);
            Assert.Equal(new DateTime(2021, 1, 2), set.Created);
        }

        [Fact]
        public void DTO2DMNCopiesFieldsAndLoadsTheRelatedEntityById()
        {
            Item parent = DbTests.NewItem("dto-parent");
            Db.TransInsert(parent);
            ItemDto dto = new ItemDto { Id = 7, Name = "dto", Parent = parent.Id };
            Item dmn = DbTests.NewItem("kept");

            // "Name" is excluded, so dmn keeps "kept", and dmn also keeps its Created although the
            // dto's is unset. The int Parent is loaded from Db as an Item that Db.Session does not
            // hold.
            LZNHHelper.DTO2DMN(dto, dmn, "Name");

            Assert.Equal(7, dmn.Id);
            Assert.Equal("kept", dmn.Name);
            Assert.Equal(new DateTime(2020, 5, 6), dmn.Created);
            Assert.Equal("dto-parent", dmn.Parent.Name);
            Assert.False(Db.Session.Contains(dmn.Parent));

            // Tpbl stays "kept" even though the dto carries "dto".
            dmn.Tpbl = "kept";
            LZNHHelper.DTO2DMN(new ItemDto { Tpbl = "dto" }, dmn);
            Assert.Equal("kept", dmn.Tpbl);

            Item corpParent = DbTests.NewItem("dto-corp-parent");
            DbCorp.TransInsert(corpParent);
            // The overload that takes a database loads the parent from DbCorp instead of Db.
            LZNHHelper.DTO2DMN(DbCorp.DB, new ItemDto { Parent = corpParent.Id }, dmn);
            Assert.Equal("dto-corp-parent", dmn.Parent.Name);
        }

        [Fact]
        public void DMN2DTOCopiesPropertiesOfTheSameTypeOnly()
        {
            Item dmn = DbTests.NewItem("dmn");
            dmn.Id = 3;
            dmn.Parent = DbTests.NewItem("parent");
            ItemDto dto = new ItemDto();

            // Parent is an Item in dmn but an int in the dto, so it is not copied and stays 0.
            LZNHHelper.DMN2DTO(dto, dmn);

            Assert.Equal(3, dto.Id);
            Assert.Equal("dmn", dto.Name);
            Assert.Equal(new DateTime(2020, 5, 6), dto.Created);
            Assert.Equal(0, dto.Parent);
        }

        [Fact]
        public void LoadObjectByIdGivesADetachedCopyOrFailsForAMissingId()
        {
            Item item = DbTests.NewItem("loaded");
            Db.TransInsert(item);
            // Clearing the session forces the load to read the row from the database instead of
            // returning the instance the session already holds.
            Db.Session.Clear();

            Item copy = (Item)LZNHHelper.LoadObjectById(Db.DB, typeof(Item), item.Id);
            Assert.Equal(typeof(Item), copy.GetType());
            Assert.Equal("loaded", copy.Name);
            Assert.False(Db.Session.Contains(copy));

            // Without a database, a missing id gives null. With one, the missing id throws
            // ObjectNotFoundException wrapped in TargetInvocationException.
            Assert.Null(LZNHHelper.LoadObjectById(typeof(Item), -1));
            Exception thrown = Assert.Throws<TargetInvocationException>(
                () => LZNHHelper.LoadObjectById(Db.DB, typeof(Item), -2));
            Assert.IsType<ObjectNotFoundException>(thrown.InnerException);
        }

        [Fact]
        public void DMNListToTableMakesAColumnPerSimplePropertyAndARowPerItem()
        {
            Item child = DbTests.NewItem("child");
            child.Parent = DbTests.NewItem("parent");
            child.Rank = 2;

            DataTable table = LZNHHelper.DMNListToTable(new List<Item> { DbTests.NewItem("first"), child });

            // Parent, an entity, gets no column, while the getter-only Label does. A null Rank
            // becomes DBNull, and an empty list gives no columns at all.
            Assert.Equal(new[] { "Id", "Name", "Created", "Rank", "Tpbl", "Label" },
                table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("child", table.Rows[1]["Name"]);
            Assert.Equal(DBNull.Value, table.Rows[0]["Rank"]);
            Assert.Equal(2, table.Rows[1]["Rank"]);
            Assert.Empty(LZNHHelper.DMNListToTable(new List<Item>()).Columns);
        }
    }
}
