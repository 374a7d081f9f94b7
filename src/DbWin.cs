/*
 * Keeps one NHibernate session for a named database in an instance field for desktop applications,
 * with the mapping file resolved against the application's startup folder. Every caller of the
 * same instance shares that session until CloseSession or NewSession discards it.
 */
using System.Web;
using NHibernate;
using NHibernate.Cfg;

namespace NHHelper
{
    public sealed class DbWin: DbBase
    {
        private ISession session = null;

        public DbWin(string nhibernateConfig, string sessionKey)
        {
            this.sessionKey = sessionKey;
            // A separator is added only when the configured path lacks a leading backslash: with
            // startup folder C:\App, both "nh.config" and "\nh.config" give C:\App\nh.config.
            string pathSlash = "\\";
            if (nhibernateConfig != null && nhibernateConfig.Length > 0
                && nhibernateConfig[0] == '\\')
            {
                pathSlash = "";
            }

            string path = string.Format("{0}{1}{2}", System.Windows.Forms.Application.StartupPath, pathSlash, nhibernateConfig);
            sessionFactory = configuration.Configure(path).BuildSessionFactory();
        }

        public override ISession Session
        {
            get
            {
                // Opened on first read and reused by every later read.
                if (session == null)
                {
                    session = sessionFactory.OpenSession();
                }
                return session;
            }
        }


        /// <summary>
        /// 创建一个新的Session
        /// </summary>
        public override ISession NewSession
        {
            get
            {
                if (session != null)
                {
                    session.Close();
                    session.Dispose();
                    session = null;
                }

                session = sessionFactory.OpenSession();
                return session;
            }
        }

        public override void CloseSession()
        {
            if (session != null)
            {
                session.Close();
                session.Dispose();
                session = null;
            }
        }
    }
}
