/*
 * Checks how Utils reads dish strings whose name holds options in parentheses, written as
 * code:text parts split by '/'.
 */
using IECookBook;
using Xunit;

namespace ECookBook.Tests
{
    public class IECookBookUtilsTests
    {
        [Fact]
        public void GetPrintableStringStripsOptionCodes()
        {
            // The code before each colon is dropped in every '#'-separated record, and the other
            // fields stay as they are.
            Assert.Equal("1|饺子(猪肉/白菜/醋)|份|12|2|1|1#2|米饭|碗|2|1|1|2",
                Utils.GetPrintableString("1|饺子(A0012:猪肉/B0003:白菜/C:醋)|份|12|2|1|1#2|米饭|碗|2|1|1|2"));
        }

        [Theory]
        [InlineData("A", "猪肉")]
        [InlineData("b", "白菜")]
        [InlineData("C", "醋")]
        public void GetMenuOptionStringPicksTheRequestedOption(string type, string expected)
        {
            // The type letter picks the option whose code starts with it, and "b" finds B0003, so
            // case does not matter.
            Assert.Equal(expected, Utils.GetMenuOptionString(type, "1|饺子(A0012:猪肉/B0003:白菜/C:醋)|份|12"));
        }

        [Fact]
        public void GetMenuOptionStringTakesALoneSegmentAsOptionAAndIsEmptyWithoutOptions()
        {
            Assert.Equal("微辣", Utils.GetMenuOptionString("A", "1|鱼(微辣)|条|38"));
            Assert.Equal("", Utils.GetMenuOptionString("A", "2|米饭|碗|2"));
        }
    }
}
