<%@ WebHandler Language="C#" Class="CustomersHandler" %>

using System;
using System.Data;
using System.Web;
using Example;
using NHHelper;

/// <summary>
/// Saves the customer named by the request's "name" parameter on the request's session, then
/// answers with every name stored, one a line.
/// </summary>
public class CustomersHandler : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        string name = context.Request["name"];
        if (!string.IsNullOrEmpty(name))
        {
            Customer customer = new Customer();
            customer.Name = name;
            customer.Created = DateTime.Now;
            Db.TransInsert(customer);
        }

        context.Response.ContentType = "text/plain";
        DataTable table = Db.ExecuteQuery("select name from customer order by id", null, CommandType.Text);
        foreach (DataRow row in table.Rows)
        {
            context.Response.Write(row["name"] + "\n");
        }
    }

    public bool IsReusable
    {
        get { return true; }
    }
}
