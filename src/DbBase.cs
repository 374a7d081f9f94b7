/*
 * Holds the NHibernate configuration and session factory for one named database and puts common
 * write and raw-command operations on top of whatever session a subclass supplies. Subclass
 * constructors build the session factory and decide how long a session lives. Every operation here
 * reads the abstract Session property again at each step, so it relies on getting the same cached
 * session back each time. Entity writes each run in their own transaction. The ADO.NET methods run
 * commands on the session's connection and then flush and clear the session.
 */
using NHibernate;
using NHibernate.Cfg;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace NHHelper
{
    public abstract class DbBase
    {
        protected readonly Configuration configuration = new Configuration();

        /// <summary>
        /// Subclasses use this as the key for storing the session, and NHDbList uses it as the
        /// lookup name; the factory sets it to the appSettings key.
        /// </summary>
        protected string sessionKey = "";

        protected ISessionFactory sessionFactory = null;

        protected DbBase()
        {
        }

        #region Properties
        public string Name
        {
            get { return sessionKey; }
            set { sessionKey = value; }
        }

        public virtual ISessionFactory SessionFactory
        {
            get { return sessionFactory; }
        }

        public virtual Configuration Configuration
        {
            get { return configuration; }
        }

        public abstract ISession Session { get; }

        public abstract ISession NewSession { get; }

        public abstract void CloseSession();
        #endregion


        #region NHibernate事务相关
        // entities Transaction related methods
        public void TransInsert(object item)
        {
            // Each single-entity write has the same shape: begin, act, commit; on any exception
            // the transaction is rolled back and the original exception is rethrown with its stack
            // intact.
            ITransaction trans = Session.BeginTransaction();
            try
            {
                Session.Save(item);
                trans.Commit();
            }
            catch
            {
                trans.Rollback();
                throw;
            }
        }

        public void TransInsertOrUpdate(object item)
        {
            ITransaction trans = Session.BeginTransaction();
            try
            {
                Session.SaveOrUpdate(item);
                trans.Commit();
            }
            catch
            {
                trans.Rollback();
                throw;
            }
        }

        public virtual void TransUpdate(object item)
        {
            ITransaction trans = Session.BeginTransaction();
            try
            {
                Session.Update(item);
                trans.Commit();
            }
            catch
            {
                trans.Rollback();
                throw;
            }
        }

        public virtual void TransDelete(object item)
        {
            ITransaction trans = Session.BeginTransaction();
            try
            {
                Session.Delete(item);
                trans.Commit();
            }
            catch
            {
                trans.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Applies a whole batch in one transaction. The list is first flattened, then each entry
        /// is saved, deleted, updated or save-or-updated by its Action, and a failure at any entry
        /// rolls back every earlier one. For example, [(three orders, Add), (null, Delete),
        /// (customer, Update)] flattens to three saves and one update.
        /// </summary>
        public void TransCommit(List<TranParameter> list)
        {
            ITransaction trans = Session.BeginTransaction();
            try
            {
                // Flattening runs inside the try, so a null list still rolls back the transaction
                // that was just begun before the exception leaves.
                list = GetNewList(list);

                foreach (TranParameter param in list)
                {
                    switch (param.Action)
                    {
                        case EntityAction.Add:
                            Session.Save(param.Entity);
                            break;
                        case EntityAction.Delete:
                            Session.Delete(param.Entity);
                            break;
                        case EntityAction.Update:
                            Session.Update(param.Entity);
                            break;
                        case EntityAction.AddOrUpdate:
                            Session.SaveOrUpdate(param.Entity);
                            break;
                    }
                }

                trans.Commit();
            }
            catch
            {
                trans.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Expands each entry whose Entity is enumerable into one entry per element with the same
        /// action, keeps other non-null entries as they are and drops entries whose Entity is null;
        /// order is kept.
        /// </summary>
        private List<TranParameter> GetNewList(List<TranParameter> list)
        {
            List<TranParameter> newList = new List<TranParameter>();
            foreach (TranParameter param in list)
            {
                if (param.Entity is IEnumerable)
                {
                    foreach (object obj in (IEnumerable)param.Entity)
                    {
                        newList.Add(new TranParameter(obj, param.Action));
                    }
                }
                else if (param.Entity != null)
                {
                    newList.Add(param);
                }
            }
            return newList;
        }
        #endregion

		#region ADO.NET相关
        /// <summary>
        /// Runs a command on the session's own connection and returns every value of every row in
        /// one flat list, row by row and column by column. A result of 2 rows and 3 columns gives 6
        /// values with no row boundaries. Only the first result set is read. Each item of
        /// paramInfos must be a ParamInfo because the loop casts to it; a null list adds no
        /// parameters.
        /// </summary>
        public virtual IList ExecuteStoredProc(string spName, IList paramInfos, CommandType cmdType)
        {
            IList result = new ArrayList();
            IDbCommand command = Session.Connection.CreateCommand();
            command.CommandText = spName;
            command.CommandType = cmdType;

            if (paramInfos != null)
            {
                foreach (ParamInfo paramInfo in paramInfos)
                {
                    IDbDataParameter param = command.CreateParameter();
                    param.ParameterName = paramInfo.Name;
                    param.Value = paramInfo.Value;
                    command.Parameters.Add(param);
                }
            }

            IDataReader dataReader = null;
            try
            {
                dataReader = command.ExecuteReader();
                while (dataReader != null && dataReader.Read())
                {
                    int count = dataReader.FieldCount;
                    for (int i = 0; i < count; i++)
                    {
                        result.Add(dataReader.GetValue(i));
                    }
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                // Runs whether or not the command succeeded: pending session changes are flushed,
                // then the session is cleared, which detaches every entity it was tracking.
                Session.Flush();
                Session.Clear();
            }


            return result;
        }


        /// <summary>
        /// Sets up the command the same way as ExecuteStoredProc, but copies the rows into a
        /// DataTable whose columns take the reader's names and field types; database nulls arrive
        /// as DBNull values.
        /// </summary>
        public virtual DataTable ExecuteQuery(string sqlText, IList paramInfos, CommandType cmdType)
        {
            IDbCommand command = Session.Connection.CreateCommand();
            command.CommandText = sqlText;
            command.CommandType = cmdType;

            if (paramInfos != null)
            {
                foreach (ParamInfo paramInfo in paramInfos)
                {
                    IDbDataParameter param = command.CreateParameter();
                    param.ParameterName = paramInfo.Name;
                    param.Value = paramInfo.Value;
                    command.Parameters.Add(param);
                }
            }

            DataTable table = null;
            IDataReader dataReader = null;
            try
            {
                dataReader = command.ExecuteReader();
                if (dataReader != null)
                {
                    table = BuilderDataTable(dataReader);
                }
                while (dataReader != null && dataReader.Read())
                {
                    int count = dataReader.FieldCount;
                    DataRow row = table.NewRow();
                    for (int i = 0; i < count; i++)
                    {
                        row[i] = dataReader.GetValue(i);
                    }

                    table.Rows.Add(row);

                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                Session.Flush();
                Session.Clear();
            }

            return table;
        }

        /// <summary>
        /// Builds an empty table named "table1" with one column per reader field, in field order,
        /// so row values can be assigned by index.
        /// </summary>
        private DataTable BuilderDataTable(IDataReader reader)
        {
            DataTable table = new DataTable("table1");
            for (int i = 0; i < reader.FieldCount; i++)
            {
                DataColumn column = new DataColumn(reader.GetName(i), reader.GetFieldType(i));
                table.Columns.Add(column);
            }

            return table;
        }
        #endregion
    }
}
