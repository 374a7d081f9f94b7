/*
 * Offers the same static surface as Db, but over a second DbBase registered under the key
 * "nhibernateCorp.config". It therefore reads a different mapping file and keeps its own session
 * alongside Db's. Both facades register in DbFactory's shared name list, so their keys must
 * differ, or the second registration throws. A transaction begun through one facade covers only
 * that facade's session.
 */
using System.Collections;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Cfg;
using System.Data;

namespace NHHelper
{
    /// <summary>
    /// DB导出到外网时调用。
    /// db类，Session工厂类
    /// 2011-08-02 增加ADO.NET相关接口
    /// </summary>
    public sealed class DbCorp
    {
        /// <summary>
        /// Initialized once on first use of DbCorp; a missing or unparsable AppType setting makes
        /// the factory throw and leaves the type unusable.
        /// </summary>
        private static readonly DbBase db = DbFactory.Create("nhibernateCorp.config");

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

        /// <summary>
        /// NHHttpModule's end-of-request hook calls Db.CloseSession, not this method, so closing
        /// this session is left to the caller.
        /// </summary>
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
        public static IList ExecuteStoredProc(string spName, IList paramInfos, CommandType cmdType)
        {
            // Each item of paramInfos must be a ParamInfo; see DbBase.ExecuteStoredProc.
            return db.ExecuteStoredProc(spName, paramInfos, cmdType);
        }

        public static void TransCommit(List<TranParameter> list)
        {
            db.TransCommit(list);
        }

        public static DataTable ExecuteQuery(string sqlText, IList paramInfos, CommandType cmdType)
        {
            return db.ExecuteQuery(sqlText, paramInfos, cmdType);
        }
    }
}
