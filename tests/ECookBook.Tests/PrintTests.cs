/*
 * Checks Print.GenNumber: whole values such as "3.0" lose their fraction, and others keep one
 * place, so "2.36" gives "2.4".
 */
using Xunit;

namespace ECookBook.Tests
{
    public class PrintTests
    {
        [Theory]
        [InlineData("3.0", "3")]
        [InlineData("25", "25")]
        [InlineData("2.36", "2.4")]
        public void GenNumberDropsTheFractionOfWholeValuesAndKeepsOnePlaceOtherwise(string number, string expected)
        {
            Assert.Equal(expected, Printer.Print.GenNumber(number));
        }
    }
}
