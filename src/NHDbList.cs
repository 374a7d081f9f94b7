/*
 * Extends List<DbBase> with a hashtable keyed by each item's Name, which gives lookup by name and
 * refuses two items with the same name. Add, Remove and Clear hide the list methods rather than
 * override them, so calls made through a List<DbBase> reference bypass the hashtable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Cfg;

namespace NHHelper
{
    public class NHDbList : List<DbBase>
    {
        private Hashtable hash = new Hashtable();

        public NHDbList()
            : base()
        { }

        public DbBase this[string name]
        {
            get
            {
                // An unknown name throws instead of returning null.
                if (hash.Contains(name))
                    return (DbBase)hash[name];
                else
                    throw new Exception("获取的对象不存在！");
            }
        }

        new public void Add(DbBase item)
        {
            if (hash.Contains(item.Name))
            {
                throw new Exception("添加失败，集合中已经存在相同名称的项目！");
            }

            base.Add(item);
            hash.Add(item.Name, item);
        }

        new public Boolean Remove(DbBase item)
        {
            if (hash.Contains(item.Name))
            {
                hash.Remove(item.Name);
            }
            return base.Remove(item);

        }

        new public void Clear()
        {
            hash.Clear();
            base.Clear();
        }
    }
}
