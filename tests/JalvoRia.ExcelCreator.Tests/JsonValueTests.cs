/*
 * Tests for JsonValue, which turns a JSON array of rows into a grid. SetValue returns the column
 * count as X and the row count as Y. GetValue takes the column first, then the row, and gives null
 * outside the grid. GetJsonValue writes the grid back in a form that SetValue reads again.
 */
using JalvoRia.ExcelCreator.Xls;
using Xunit;

namespace JalvoRia.ExcelCreator.Tests
{
    public class JsonValueTests
    {
        [Fact]
        public void SetValueKeepsLineBreaksAndReturnsGridSize()
        {
            JsonValue json = new JsonValue();
            System.Drawing.Point size = json.SetValue("[[\"a\r\nb\",12.5,null],[\"x\",3,\"y\"]]");

            Assert.Equal(3, size.X);
            Assert.Equal(2, size.Y);
            Assert.Equal("a\r\nb", json.GetValue(0, 0));
            Assert.Equal(12.5m, System.Convert.ToDecimal(json.GetValue(1, 0)));
            Assert.Null(json.GetValue(2, 0));
            Assert.Equal("y", json.GetValue(2, 1));

            JsonValue back = new JsonValue();
            // In this round trip, the line break inside the string and the integer both survive
            // being written out and read back.
            back.SetValue(json.GetJsonValue());
            Assert.Equal("a\r\nb", back.GetValue(0, 0));
            Assert.Equal(3, System.Convert.ToInt32(back.GetValue(1, 1)));
        }

        [Fact]
        public void GetValueOutsideTheGridIsNull()
        {
            JsonValue json = new JsonValue();
            Assert.Null(json.GetValue(0, 0));
            json.SetValue("[[1,2]]");
            Assert.Null(json.GetValue(2, 0));
            Assert.Null(json.GetValue(0, 1));
            // An empty array gives a 0 by 0 size, and nothing from the earlier call stays
            // readable.
            Assert.Equal(new System.Drawing.Point(0, 0), json.SetValue("[]"));
            Assert.Null(json.GetValue(0, 0));
        }
    }
}
