/*
 * Builds the DbBase for a configuration key and registers it in a process-wide name list, choosing
 * the web or desktop subclass from the AppType application setting.
 */
using System;
using System.Configuration;

namespace NHHelper
{
    public enum NHDbType
    {
        Win,
        Web
    }

    public class DbFactory
    {
        private static NHDbList _list = new NHDbList();

        public static DbBase Create(string sessionKey)
        {
            string nhibernateConfig = ConfigurationManager.AppSettings[sessionKey];
            DbBase db = null;
            // Parsing ignores case, so "web" and "Web" both work; a missing setting or a name
            // outside the enum makes Enum.Parse throw.
            NHDbType dbType = (NHDbType)Enum.Parse(typeof(
                NHDbType), ConfigurationManager.AppSettings["AppType"], true);
            switch (dbType)
            {
                case NHDbType.Web:
                    db = CreateWeb(nhibernateConfig, sessionKey);
                    // Registration throws if a DbBase with the same name already exists, so each
                    // key can be created only once per process.
                    _list.Add(db);
                    break;
                case NHDbType.Win:
                    db = CreateWin(nhibernateConfig, sessionKey);
                    _list.Add(db);
                    break;
            }
            return db;
        }

        public static DbBase CreateWeb(string nhibernateConfig, string sessionKey)
        {
            return new DbWeb(nhibernateConfig, sessionKey);
        }

        public static DbBase CreateWin(string nhibernateConfig, string sessionKey)
        {
            return new DbWin(nhibernateConfig, sessionKey);
        }
    }
}
