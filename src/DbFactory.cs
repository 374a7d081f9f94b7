using System;
using System.Configuration;

namespace NHHelper
{
    public enum NHDbType
    {
        Win,
        Web
    }

    /// <summary>
    /// Registers every created database in a static list, so creating two with the same key throws.
    /// </summary>
    public class DbFactory
    {
        private static NHDbList _list = new NHDbList();

        public static DbBase Create(string sesstionKey)
        {
            // The key names an app setting holding the configuration file path, and also becomes
            // the session key.
            string nhibernateConfig = ConfigurationManager.AppSettings[sesstionKey];
            DbBase db = null;
            // AppType must be "Win" or "Web", case-insensitive; a missing or other value makes
            // Enum.Parse throw.
            NHDbType dbType = (NHDbType)Enum.Parse(typeof(
                NHDbType), ConfigurationManager.AppSettings["AppType"], true);
            switch (dbType)
            {
                case NHDbType.Web:
                    db = CreateWeb(nhibernateConfig, sesstionKey);
                    // Adding after construction means a failing constructor leaves nothing
                    // registered.
                    _list.Add(db);
                    break;
                case NHDbType.Win:
                    db = CreateWin(nhibernateConfig, sesstionKey);
                    _list.Add(db);
                    break;
            }
            return db;
        }

        public static DbBase CreateWeb(string nhibernateConfig, string sesstionKey)
        {
            return new DbWeb(nhibernateConfig, sesstionKey);
        }

        public static DbBase CreateWin(string nhibernateConfig, string sesstionKey)
        {
            return new DbWin(nhibernateConfig, sesstionKey);
        }
    }
}
