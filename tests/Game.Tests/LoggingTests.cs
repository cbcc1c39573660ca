/*
 * Checks that Client.ConfigureLogging leaves log4net's repository for the Client assembly marked
 * configured, with a console appender attached to its root logger.
 */
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Xunit;

namespace Game.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void ClientConfiguresLog4NetFromTheShippedConsoleConfig()
        {
            Client.Instance.ConfigureLogging();

            var hierarchy = (Hierarchy)LogManager.GetRepository(typeof(Client).Assembly);
            Assert.True(hierarchy.Configured);
            Assert.Contains(hierarchy.Root.Appenders.Cast<IAppender>(), a => a is ConsoleAppender);
        }
    }
}
