/*
 * Keeps one NHibernate session per web request for a named database by storing it in
 * HttpContext.Current.Items under the session key. Different names, such as Db's and DbCorp's,
 * therefore hold separate sessions within the same request. The session opens lazily on first read
 * and lasts until CloseSession removes it or NewSession replaces it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using NHibernate;
using NHibernate.Cfg;

namespace NHHelper
{
    public sealed class DbWeb : DbBase
    {
        public DbWeb(string nhibernateConfig, string sessionKey)
        {
            this.sessionKey = sessionKey;
            // MapPath needs a current request, so the first use of a facade built on this class
            // must happen while a request is being handled.
            sessionFactory = configuration.Configure(HttpContext.Current.Request.MapPath(nhibernateConfig)).BuildSessionFactory();
        }

        public override ISession Session
        {
            get
            {
                ISession result;
                if (HttpContext.Current.Items.Contains(sessionKey))
                {
                    result = (ISession)HttpContext.Current.Items[sessionKey];
                }
                else
                {
                    result = sessionFactory.OpenSession();
                    HttpContext.Current.Items[sessionKey] = result;
                }
                return result;
            }
        }


        /// <summary>
        /// 创建一个新的Session
        /// </summary>
        public override ISession NewSession
        {
            get
            {
                ISession result;
                if (HttpContext.Current.Items.Contains(sessionKey))
                {
                    result = (ISession)HttpContext.Current.Items[sessionKey];
                    // The old session is closed and disposed before the new one takes its key, so
                    // entities loaded through it are detached afterwards.
                    result.Close();
                    result.Dispose();
                }
                result = sessionFactory.OpenSession();
                HttpContext.Current.Items[sessionKey] = result;

                return result;
            }
        }

        public override void CloseSession()
        {
            if (HttpContext.Current.Items.Contains(sessionKey))
            {
                ISession session = (ISession)HttpContext.Current.Items[sessionKey];
                session.Close();
                HttpContext.Current.Items.Remove(sessionKey);
            }
        }
    }
}
