/*
 * Copies values between DTOs, which hold data in public fields, and domain objects, which hold it
 * in public properties, matching members by exact name through reflection. Going from DTO to
 * domain object, ignored names and unset DateTime values are skipped, and a field whose type
 * differs from the property becomes a loaded related entity. The opposite direction copies only
 * matching types and logs the rest. Loaded entities come back as fresh copies made by DMN2DMN.
 * Lists of domain objects can be turned into a DataTable of their simple-typed properties.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

using log4net;

namespace NHHelper
{
    [Serializable]
    public class LZNHHelper
    {
        /// <summary>
        /// DTO转换DMN时忽略的属性名称。
        /// </summary>
        public const string DTO_TO_DMN_IGNORE = "Fbr,Fbrq,Dlzh,Czry,Czmk,Czsj,Shzt,Shsj,Tpbl";

        private readonly static ILog log = LogManager.GetLogger(typeof(LZNHHelper));


        /// <summary>
        /// 初始化DTO的属性
        /// </summary>
        /// <param name="dto"></param>
        public static void InitDTO(object dto)
        {
            // Only public fields are examined; a DateTime field still at DateTime.MinValue is set
            // to 1 January 1900, while nullable DateTime fields are left alone because their type
            // differs.
            Type t = dto.GetType();
            FieldInfo[] fields = t.GetFields();
            foreach (FieldInfo f in fields)
            {
                if (f.FieldType == typeof(DateTime)
                    && f.GetValue(dto).Equals(DateTime.MinValue))
                {
                    f.SetValue(dto, DateTime.Parse("1900-1-1"));
                }
            }
        }

        /// <summary>
        /// DTO转换为DMN
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="dmn"></param>
        public static void DTO2DMN(object dto, object dmn)
        {
            // Uses the DTO_TO_DMN_IGNORE name list and the database behind Db.
            DTO2DMN(dto, dmn, DTO_TO_DMN_IGNORE);
        }


        /// <summary>
        /// DTO转换为DMN
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="dmn"></param>
        /// <param name="ignoreStr">忽略的属性名称，以逗号隔开</param>
        public static void DTO2DMN(object dto, object dmn, string ignoreStr)
        {
            List<string> ignoreList = new List<string>();
            // A null, empty or whitespace-only string gives an empty ignore list. Entries are
            // matched exactly as split, spaces included, so names must be separated by bare
            // commas.
            if (!(string.IsNullOrEmpty(ignoreStr) || ignoreStr.Trim().Length <= 0))
            {
                ignoreList.AddRange(ignoreStr.Split(new char[1] { ',' }));
            }

            DTO2DMN(Db.DB, dto, dmn, ignoreList);
        }

        public static void DTO2DMN(DbBase db, object dto, object dmn)
        {
            // Unlike the two-argument overload, this one ignores no names.
            DTO2DMN(db, dto, dmn, new List<string>());
        }

        /// <summary>
        /// DTO转换为DMN
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="dmn"></param>
        /// <param name="ignoreList">忽略的属性名称的List</param>
        public static void DTO2DMN(DbBase db, object dto, object dmn, List<string> ignoreList)
        {
            // Walks the domain object's public properties and looks up a public DTO field of the
            // same name; ignored properties are skipped, and a property with no such field is only
            // logged.
            Type t1 = dto.GetType();
            Type t2 = dmn.GetType();
            PropertyInfo[] properties = t2.GetProperties();
            foreach (PropertyInfo p in properties)
            {
                FieldInfo f = t1.GetField(p.Name);

                if (ignoreList != null && ignoreList.Contains(p.Name))
                {
                    continue;
                }

                if (f != null)
                {
                    // With equal types the value is copied, except that a DateTime still at
                    // MinValue is skipped and the property keeps its current value.
                    if (p.PropertyType == f.FieldType)
                    {
                        // 排除空的时间格式
                        if (f.FieldType == typeof(DateTime)
                            && f.GetValue(dto).Equals(DateTime.MinValue))
                        {
                            continue;
                        }

                        p.SetValue(dmn, f.GetValue(dto), null);
                    }
                    else
                    {
                        // Type mismatch is taken to mean the field holds an id of the related
                        // entity; it is loaded from db and a copy assigned. A load failure assigns
                        // null, but only through the overload using Db; with another db the
                        // exception propagates.
                        p.SetValue(dmn, db == Db.DB ? LoadObjectById(p.PropertyType, f.GetValue(dto))
                            : LoadObjectById(db, p.PropertyType, f.GetValue(dto)), null);
                    }
                }
                else
                {
                    log.Warn(string.Format("未找到DMN对应的属性： {0}。", p.Name));
                }
            }
        }

        /// <summary>
        /// DMN转换为DTO
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="dmn"></param>
        public static void DMN2DTO(object dto, object dmn)
        {
            // Each domain property is written into the DTO field of the same name only when the
            // types are equal; there is no ignore list, no DateTime check and no entity lookup,
            // and mismatches or missing fields are only logged.
            Type t1 = dto.GetType();
            Type t2 = dmn.GetType();
            PropertyInfo[] properties = t2.GetProperties();
            foreach (PropertyInfo p in properties)
            {
                FieldInfo f = t1.GetField(p.Name);

                if (f != null)
                {
                    if (p.PropertyType == f.FieldType)
                    {
                        f.SetValue(dto, p.GetValue(dmn, null));
                    }
                    else
                    {
                        log.Warn(string.Format("属性类型不一致： {0}： ({1}, {2})。", p.Name, p.PropertyType.Name, f.FieldType.Name));
                    }
                }
                else
                {
                    log.Warn(string.Format("未找到DTO对应的DMN属性： {0}。", p.Name));
                }
            }
        }

        /// <summary>
        /// 根据Id加载持久化对象
        /// 使用Load方法加载。
        /// </summary>
        /// <param name="type">持久化对象的类型</param>
        /// <param name="id">ID</param>
        /// <returns>持久化对象</returns>
        public static object LoadObjectById(Type type, object id)
        {
            // Loads through Db's database and turns any failure into null; the overload it calls
            // has already logged the error.
            object result = null;
            try
            {
                result = LoadObjectById(Db.DB, type, id);
            }
            catch
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// 根据Id加载持久化对象
        /// 使用Load方法加载。
        /// </summary>
        /// <param name="type">持久化对象的类型</param>
        /// <param name="id">ID</param>
        /// <returns>持久化对象</returns>
        public static object LoadObjectById(DbBase db, Type type, object id)
        {
            try
            {
                if (id == null) return null;


                // Load may return a proxy bound to the session; copying its properties into a new
                // instance made by the type's parameterless constructor gives an object that does
                // not depend on the session.
                object dmn = db.Session.Load(type, id);
                object dmnClone = type.Assembly.CreateInstance(type.FullName);
                DMN2DMN(dmn, dmnClone);

                return dmnClone;
            }
            catch (Exception e)
            {
                log.Error("根据Id加载持久化对象时发生错误：", e);
                throw;
            }
        }


        /// <summary>
        /// Copies every writable public property of the destination type from the source;
        /// read-only properties are skipped.
        /// </summary>
        public static void DMN2DMN(object dmnsrc, object dmndest)
        {
            // Properties are taken from the destination's type, so the source must be of that type
            // or expose the same properties, or reading them throws.
            Type t2 = dmndest.GetType();
            PropertyInfo[] properties = t2.GetProperties();
            foreach (PropertyInfo p in properties)
            {
                if (p.CanWrite)
                    p.SetValue(dmndest, p.GetValue(dmnsrc, null), null);
            }
        }

        /// <summary>
        /// DMN列表转换为DataTable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable DMNListToTable(System.Collections.IEnumerable list)
        {
            // A null list gives a table with no columns and no rows.
            DataTable table = new DataTable();
            BuilderTable(table, list);

            return table;
        }

        /// <summary>
        /// 构造DataTable, 数据表的列
        /// </summary>
        /// <param name="table"></param>
        /// <param name="list"></param>
        private static void BuilderTable(DataTable table, System.Collections.IEnumerable list)
        {
            // The columns and the property set come from the first element's type and are reused
            // for every later element. A property is kept only when its type name lacks "IList"
            // and the type lives in the same module as string. So int, DateTime or string
            // properties become columns, while collections and entity references do not. Null
            // values are stored as DBNull.
            if (list == null) return;

            Type t = null;
            PropertyInfo[] pis = null;
            bool bFirstRow = true;
            foreach (object dmn in list)
            {
                if (t == null)
                    t = dmn.GetType();

                if (pis == null)
                    pis = t.GetProperties();

                if (bFirstRow)
                {
                    BuilderTable(table, pis);

                    bFirstRow = false;
                }

                // The row is added before its cells are filled; values assigned afterwards still
                // land in the table.
                DataRow r = table.NewRow();
                table.Rows.Add(r);

                foreach (PropertyInfo p in pis)
                {
                    if (p != null)
                    {
                        if (p.PropertyType.Name.IndexOf("IList") == -1
                            && p.PropertyType.Module.Equals(typeof(string).Module))
                        {
                            r[p.Name] = p.GetValue(dmn, null) ?? DBNull.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same property filter as the row loop, so every cell written there has a
        /// matching column.
        /// </summary>
        private static void BuilderTable(DataTable table, PropertyInfo[] piList)
        {
            foreach (PropertyInfo p in piList)
            {
                if (p.PropertyType.Name.IndexOf("IList") == -1 &&
                    p.PropertyType.Module.Equals(typeof(string).Module))
                {
                    // A Nullable property type cannot be a DataColumn type, so its underlying
                    // type is taken.
                    DataColumn c = new DataColumn(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
                    table.Columns.Add(c);
                }
            }
        }
    }
}
