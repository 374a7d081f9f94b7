/*
 * Saves one Customer per command-line name in a single Db transaction, then prints Db's customers
 * twice: once as a DataTable and once from a stored function's flat list of values. It then loads
 * each saved customer by id from Db and inserts it into DbCorp, and prints DbCorp's table. The
 * copy loop reads the ids the commit gave the customers, so the commit has to come first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using NHHelper;

namespace Example
{
    /// <summary>
    /// Desktop caller (AppType Win): saves one customer per name given, prints the customers back
    /// from Db and copies the new ones into DbCorp.
    /// </summary>
    public class Program
    {
        private const string SELECT_CUSTOMERS = "select id, name, created from customer order by id";

        public static void Main(string[] args)
        {
            // With no names there is nothing to save, so it prints the usage line and stops before
            // either database is touched.
            if (args.Length == 0)
            {
                Console.WriteLine("usage: mono Desktop.exe NAME [NAME ...]");
                return;
            }

            List<Customer> customers = new List<Customer>();
            foreach (string name in args)
            {
                Customer customer = new Customer();
                customer.Name = name;
                customer.Created = DateTime.Now;
                customers.Add(customer);
            }
            // One TranParameter carries the whole list. The tests show TransCommit expands a
            // collection into its items, so each customer is added and one failure rolls back all
            // of them.
            List<TranParameter> list = new List<TranParameter>();
            list.Add(new TranParameter(customers, EntityAction.Add));
            Db.TransCommit(list);

            Console.WriteLine("Db, through ExecuteQuery:");
            Print(Db.ExecuteQuery(SELECT_CUSTOMERS, null, CommandType.Text));

            // The stored function returns the three columns of each row in one flat list.
            Console.WriteLine("Db, through ExecuteStoredProc:");
            IList values = Db.ExecuteStoredProc("list_customers", null, CommandType.StoredProcedure);
            // Stepping by three reads each row's id, name and created; two customers give six
            // values, printed from i=0 and i=3. The loop assumes the count is a multiple of three.
            for (int i = 0; i < values.Count; i += 3)
            {
                Console.WriteLine("{0}\t{1}\t{2}", values[i], values[i + 1], values[i + 2]);
            }

            foreach (Customer customer in customers)
            {
                // The loaded copy is detached from Db's session, as the tests show, and DbCorp
                // inserts it into its own database.
                DbCorp.TransInsert(LZNHHelper.LoadObjectById(Db.DB, typeof(Customer), customer.Id));
            }
            Console.WriteLine("DbCorp, through ExecuteQuery:");
            Print(DbCorp.ExecuteQuery(SELECT_CUSTOMERS, null, CommandType.Text));
        }

        /// <summary>
        /// Writes each row's values tab-separated, one line per row; an empty table prints nothing.
        /// </summary>
        private static void Print(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                Console.WriteLine(string.Join("\t", row.ItemArray));
            }
        }
    }
}
