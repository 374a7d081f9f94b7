<%@ WebHandler Language="C#" Class="SessionCheck" %>

using System.Web;
using NHibernate;
using NHHelper;

/// <summary>
/// The tests' own handler: answers whether the previous request's Db.Session is still open.
/// </summary>
public class SessionCheck : IHttpHandler
{
    private static ISession previous;

    public void ProcessRequest(HttpContext context)
    {
        context.Response.Write(previous == null ? "none" : previous.IsOpen ? "open" : "closed");
        previous = Db.Session;
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
