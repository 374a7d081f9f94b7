/*
 * Calls the web example over HTTP at the webUrl app setting. It checks that a name saved by one
 * request is listed by the next request and that each request's session is closed when the request
 * ends.
 */
using System.Configuration;
using System.Net;
using Xunit;

namespace NHHelper.Tests
{
    /// <summary>
    /// Runs against the web example served by run.sh (fastcgi-mono-server4 behind nginx), with
    /// SessionCheck.ashx beside its handler.
    /// </summary>
    public class WebTests
    {
        private static string Get(string page)
        {
            return new WebClient().DownloadString(ConfigurationManager.AppSettings["webUrl"] + page);
        }

        [Fact]
        public void EachRequestSavesOnItsOwnSessionClosedAtItsEnd()
        {
            // Random names keep the Contains checks from matching rows left by earlier runs.
            string first = "web-" + System.Guid.NewGuid().ToString("N");
            string second = "web-" + System.Guid.NewGuid().ToString("N");

            Assert.Contains(first + "\n", Get("Customers.ashx?name=" + first));
            string answer = Get("Customers.ashx?name=" + second);
            Assert.Contains(first + "\n", answer);
            Assert.Contains(second + "\n", answer);

            Get("SessionCheck.ashx");
            Assert.Equal("closed", Get("SessionCheck.ashx"));
        }
    }
}
