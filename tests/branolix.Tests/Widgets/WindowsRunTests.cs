using System;
using branolix.m.Sdk;
using Xunit;

namespace branolix.Tests.Widgets
{
    public class WindowsRunTests
    {
        /// <summary>
        /// The Windows Run box starts what is typed through the widget's StartProcess asking it to
        /// throw, so that a failed start reaches the box's message (027 MainWindow.xaml.cs).
        /// </summary>
        [Fact]
        public void A_command_that_cannot_start_is_reported_to_the_caller()
        {
            var widget = new Widget();

            Assert.ThrowsAny<Exception>(() => widget.StartProcess("/no/such/program", "", "", true, true));
        }
    }
}
