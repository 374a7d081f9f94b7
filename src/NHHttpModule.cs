/*
 * Closes Db's per-request session when each web request ends, whether or not the request's code
 * closed it; CloseSession does nothing when no session was opened.
 */
using System;
using System.Web;
using NHibernate;

namespace NHHelper
{
    public class NHHttpModule : IHttpModule
    {
        #region IHttpModule 成员

        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            context.EndRequest += new EventHandler(EndRequest);
        }

        /// <summary>
        /// 自动关闭CloseSession，防止内存泄露
        /// 必须注册模块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void EndRequest(object sender, EventArgs e)
        {
            Db.CloseSession();
        }

        #endregion
    }
}
