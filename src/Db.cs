/*
 * Exposes one DbBase through static members so callers never hold the instance, and each property
 * and method passes its arguments straight to that instance. The instance is built from the
 * appSettings key "nhibernate.config". DbFactory uses that key both to find the mapping file path
 * and as the session name. The AppType setting decides whether sessions live per web request or
 * per process.
 */
using System.Collections;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Cfg;
using System.Data;

namespace NHHelper
{
    /// <summary>
    /// db类，Session工厂类
    /// 2011-08-02 增加ADO.NET相关接口
    /// </summary>
    public sealed class Db
    {
        /// <summary>
        /// Built once by the static initializer on first use of Db; if the factory throws here, the
        /// type fails to initialize and every later access to Db throws as well.
        /// </summary>
        private static readonly DbBase db = DbFactory.Create("nhibernate.config");

        /// <summary>
        /// db
        /// </summary>
        public static DbBase DB
        {
            get { return db; }
        }

        /// <summary>
        /// Session
        /// </summary>
        public static ISession Session
        {
            get
            {
                return db.Session;
            }
        }

        /// <summary>
        /// NewSession,创建一个新的Session
        /// </summary>
        public static ISession NewSession
        {
            get
            {
                // Reading this property closes any current session under this name and opens a
                // replacement, so a plain property read has a side effect.
                return db.NewSession;
            }
        }

        public static ISessionFactory SessionFactory
        {
            get
            {
                return db.SessionFactory;
            }
        }

        public static Configuration Configuration
        {
            get
            {
                return db.Configuration;
            }
        }

        public static void CloseSession()
        {
            db.CloseSession();
        }


        // entities Transaction related methods
        public static void TransInsert(object item)
        {
            db.TransInsert(item);
        }

        public static void TransInsertOrUpdate(object item)
        {
            db.TransInsertOrUpdate(item);
        }

        public static void TransUpdate(object item)
        {
            db.TransUpdate(item);
        }

        public static void TransDelete(object item)
        {
            db.TransDelete(item);
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="spName"></param>
        /// <param name="paramInfos">列表，使用Pair类创建</param>
        /// <param name="cmdType">CommandType.StoreProcedure</param>
        /// <returns></returns>
        public static IList ExecuteStoredProc(string spName, 
            IList paramInfos, CommandType cmdType)
        {
            return db.ExecuteStoredProc(spName, paramInfos, cmdType);
        }

        public static void TransCommit(List<TranParameter> list)
        {
            db.TransCommit(list);
        }

        public static DataTable ExecuteQuery(string sqlText,
            IList paramInfos, CommandType cmdType)
        {
            return db.ExecuteQuery(sqlText, paramInfos, cmdType);
        }
    }
}
