/*
 * Pins down how ObjectLib fills an HtmlSelect, DropDownList or RadioButtonList from a DataSet, a
 * DataTable or a DataRow array, using a three-row code/name table built fresh for each call. The
 * Items helper flattens a control into "text=value" pairs and puts an asterisk after each selected
 * item, so one assertion checks text, value, order and selection together. The same control is
 * refilled several times in a row, which also shows that each fill replaces the earlier items and
 * selection instead of adding to them.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Velveria.Framework.Util;
using Xunit;

namespace Velveria.Framework.Tests
{
    public class ObjectLibTests
    {
        /// <summary>
        /// A new table is built on every call so no fill sees rows left by another; the spaces
        /// around the first name let the assertions tell which overloads trim the text.
        /// </summary>
        private static DataTable Table()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("code");
            dt.Columns.Add("name");
            dt.Rows.Add("1", " Seoul ");
            dt.Rows.Add("2", "Busan");
            dt.Rows.Add("3", "Daegu");
            return dt;
        }

        private static DataSet Set()
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(Table());
            return ds;
        }

        private static string Items(ListItemCollection items)
        {
            return string.Join(",", items.Cast<ListItem>().Select(item => item.Text + "=" + item.Value + (item.Selected ? "*" : "")));
        }

        [Fact]
        public void OverloadsWithoutPlaceholderReadEachRow()
        {
            HtmlSelect select = new HtmlSelect();
            // These overloads put column 0 in the text and column 1 in the value, untrimmed, and
            // select by exact value, so " Seoul " with its spaces selects the first row.
            ObjectLib.Makeddl(Set(), select, " Seoul ");
            Assert.Equal("1= Seoul *,2=Busan,3=Daegu", Items(select.Items));
            // With no selection argument nothing ends up selected, and the count stays at three
            // because the old items are cleared first.
            ObjectLib.Makeddl(Set(), select);
            Assert.Equal("1= Seoul ,2=Busan,3=Daegu", Items(select.Items));

            DropDownList list = new DropDownList();
            ObjectLib.Makeddl(Set(), list, "Busan");
            Assert.Equal("1= Seoul ,2=Busan*,3=Daegu", Items(list.Items));
            ObjectLib.Makeddl(Set(), list);
            Assert.Equal(3, list.Items.Count);
            ObjectLib.Makeddl(Table(), list, "Busan");
            Assert.Equal("1= Seoul ,2=Busan*,3=Daegu", Items(list.Items));
        }

        [Fact]
        public void FillsADropDownListWithPlaceholderAndSelection()
        {
            DropDownList list = new DropDownList();
            // With the placeholder flag set, the placeholder text and value come first; column 1
            // becomes the trimmed text and column 0 the value, so " Seoul " shows as "Seoul" with
            // value "1".
            ObjectLib.Makeddl(Table(), list, "2", true, "선택", "");
            Assert.Equal("선택=,Seoul=1,Busan=2*,Daegu=3", Items(list.Items));
            // Here the two ints pick the columns: column 0 gives each value and column 1 the text.
            ObjectLib.Makeddl(Set(), 0, 1, list, "1", false, null, null);
            Assert.Equal("Seoul=1*,Busan=2,Daegu=3", Items(list.Items));
            ObjectLib.Makeddl(Set(), 0, 1, list, false, null, null);
            Assert.Equal("Seoul=1,Busan=2,Daegu=3", Items(list.Items));
            ObjectLib.Makeddl(Table(), 0, 1, list, "2", false, null, null);
            Assert.Equal("Seoul=1,Busan=2*,Daegu=3", Items(list.Items));
            ObjectLib.Makeddl(Table(), 0, 1, list, false, null, null);
            Assert.Equal("Seoul=1,Busan=2,Daegu=3", Items(list.Items));
            // The DataRow array from Select keeps only rows whose code sorts after '1', so just
            // two items come out.
            ObjectLib.Makeddl(Table().Select("code > '1'"), list, "3", false, null, null);
            Assert.Equal("Busan=2,Daegu=3*", Items(list.Items));
        }

        [Fact]
        public void FillsAnHtmlSelectWithPlaceholderAndSelection()
        {
            HtmlSelect select = new HtmlSelect();
            // An empty selection value matches the placeholder, whose value is also empty, so the
            // placeholder is the selected item.
            ObjectLib.Makeddl(Table(), select, "", true, "All", "");
            Assert.Equal("All=*,Seoul=1,Busan=2,Daegu=3", Items(select.Items));
            ObjectLib.Makeddl(Set(), select, "3", false, null, null);
            Assert.Equal("Seoul=1,Busan=2,Daegu=3*", Items(select.Items));
            ObjectLib.Makeddl(Set(), 0, 1, select, false, null, null);
            Assert.Equal("Seoul=1,Busan=2,Daegu=3", Items(select.Items));
            ObjectLib.Makeddl(Table(), 0, 1, select, "2", false, null, null);
            Assert.Equal("Seoul=1,Busan=2*,Daegu=3", Items(select.Items));
            ObjectLib.Makeddl(Table(), 0, 1, select, false, null, null);
            Assert.Equal("Seoul=1,Busan=2,Daegu=3", Items(select.Items));
        }

        [Fact]
        public void FillsARadioButtonList()
        {
            RadioButtonList radio = new RadioButtonList();
            ObjectLib.MakeRdbl(Table(), radio, "3", false, null, null);
            Assert.Equal("Seoul=1,Busan=2,Daegu=3*", Items(radio.Items));
            // The placeholder keeps its own value "0", and with no selection argument no item is
            // selected.
            ObjectLib.MakeRdbl(Table(), 0, 1, radio, true, "None", "0");
            Assert.Equal("None=0,Seoul=1,Busan=2,Daegu=3", Items(radio.Items));
            ObjectLib.MakeRdbl(Table(), 0, 1, radio, "1", false, null, null);
            Assert.Equal("Seoul=1*,Busan=2,Daegu=3", Items(radio.Items));
        }

        [Fact]
        public void SelectionOfAMissingValueThrowsAndANullControlIsSkipped()
        {
            // A selection value that no item carries ends in a NullReferenceException, as does a
            // selection against a table with no columns; a null control is passed over without an
            // exception.
            Assert.Throws<NullReferenceException>(() => ObjectLib.Makeddl(Table(), new DropDownList(), "9", false, null, null));
            Assert.Throws<NullReferenceException>(() => ObjectLib.MakeRdbl(new DataTable(), new RadioButtonList(), "1", false, null, null));
            ObjectLib.Makeddl(Table(), (DropDownList)null, "9", false, null, null);
        }
    }
}
