/*
 * Fills ASP.NET list controls (HtmlSelect, DropDownList and RadioButtonList) from the rows of a
 * DataSet's first table, a DataTable or a DataRow array, turning each row into one ListItem. Every
 * overload follows the same steps: do nothing when the control is null, clear its items,
 * optionally insert a leading item, then append one item per row in row order. Overloads that take
 * selectedValue then reset the selection and mark the item whose value equals it. The overloads
 * share no state; they differ only in source type, control type, which columns supply text and
 * value, and whether values are trimmed.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Web.UI;

namespace Velveria.Framework.Util
{
    /// <summary>
    /// All members are static and the class has no fields, so calls need no instance and can run in
    /// any order; each call rebuilds the target control's whole item list.
    /// </summary>
    public class ObjectLib
    {

        #region Makeddl
        /// <summary>
        /// Fills the list from the first table of the DataSet.
        /// </summary>
        /// <param name="ds">data source</param>
        /// <param name="hddlobject">HtmlSelect list to fill</param>
        /// <param name="selectedValue">value to select</param>
        public static void Makeddl(System.Data.DataSet ds, System.Web.UI.HtmlControls.HtmlSelect hddlobject, String selectedValue)
        {
            // The null check covers only the control; ds is first read inside it, so a null
            // DataSet, or one with no tables, throws only when a control is given.
            if (hddlobject != null)
            {
                // Clearing first means that repeated calls on the same control replace the list
                // instead of appending a second copy of the rows.
                hddlobject.Items.Clear();
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    // In this group column 0 becomes the text and column 1 the value, untrimmed,
                    // so a row {"3","Red"} yields text "3" and value "Red"; a DBNull cell becomes
                    // an empty string through ToString.
                    hddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(ds.Tables[0].Rows[i][0].ToString(), ds.Tables[0].Rows[i][1].ToString())
                    );
                }
                // Resetting the index drops any selection state on the control, so the item marked
                // next is the one left selected.
                hddlobject.SelectedIndex = -1;
                // selectedValue must equal some item's value exactly, padding included;
                // FindByValue returns null when none matches or the table had no rows, and setting
                // Selected on that null throws NullReferenceException. With duplicate values the
                // first match wins.
                hddlobject.Items.FindByValue(selectedValue).Selected = true;
            }
        }

        /// <summary>
        /// Same fill as the overload above without the selection step, so there is no requirement
        /// on a matching value and an empty table simply leaves an empty list.
        /// </summary>
        public static void Makeddl(System.Data.DataSet ds, System.Web.UI.HtmlControls.HtmlSelect hddlobject)
        {
            if (hddlobject != null)
            {
                hddlobject.Items.Clear();
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    hddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(ds.Tables[0].Rows[i][0].ToString(), ds.Tables[0].Rows[i][1].ToString())
                    );
                }
            }
        }

        /// <summary>
        /// Fills the list from the first table of the DataSet.
        /// </summary>
        /// <param name="ds">data source</param>
        /// <param name="ddlobject">DropDownList to fill</param>
        /// <param name="selectedValue">value to select</param>
        public static void Makeddl(System.Data.DataSet ds, System.Web.UI.WebControls.DropDownList ddlobject, String selectedValue)
        {
            // A null DropDownList makes the call a no-op; a null ds is only reached, and only
            // throws, past this check.
            if (ddlobject != null)
            {
                ddlobject.Items.Clear();
                // Rows.Count bounds the loop, so a first table with zero rows adds nothing and
                // leaves the FindByValue step below with nothing to find.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    ddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(ds.Tables[0].Rows[i][0].ToString(), ds.Tables[0].Rows[i][1].ToString())
                    );
                }
                ddlobject.SelectedIndex = -1;
                // The same exact, untrimmed match rule applies here: a cell holding "5 " is found
                // only by "5 ", not by "5".
                ddlobject.Items.FindByValue(selectedValue).Selected = true;
            }
        }

        /// <summary>
        /// Fills the list from the first table of the DataSet.
        /// </summary>
        /// <param name="ds">data source</param>
        /// <param name="ddlobject">DropDownList to fill</param>
        public static void Makeddl(System.Data.DataSet ds, System.Web.UI.WebControls.DropDownList ddlobject)
        {
            if (ddlobject != null)
            {
                // Only the items are replaced; other control settings and any selection made later
                // by the caller are left alone.
                ddlobject.Items.Clear();
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    ddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(ds.Tables[0].Rows[i][0].ToString(), ds.Tables[0].Rows[i][1].ToString())
                    );
                }
            }
        }

        /// <summary>
        /// Reads dt directly instead of ds.Tables[0]; otherwise it matches the DataSet overload,
        /// including column 0 as text, column 1 as value and the throw when selectedValue matches
        /// nothing.
        /// </summary>
        public static void Makeddl(System.Data.DataTable dt, System.Web.UI.WebControls.DropDownList ddlobject, String selectedValue)
        {
            if (ddlobject != null)
            {
                ddlobject.Items.Clear();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(dt.Rows[i][0].ToString(), dt.Rows[i][1].ToString())
                    );
                }
                ddlobject.SelectedIndex = -1;
                ddlobject.Items.FindByValue(selectedValue).Selected = true;
            }
        }

        #region ComboBox
        /// <summary>
        /// From here on, overloads without column numbers swap the columns: column 1 gives the text
        /// and column 0 the value, both trimmed, so a row {" 3 ","Red "} yields text "Red" and
        /// value "3".
        /// </summary>
        public static void Makeddl(System.Data.DataSet ds, System.Web.UI.HtmlControls.HtmlSelect hddlobject, String selectedValue, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (hddlobject != null)
            {
                hddlobject.Items.Clear();
                // The leading item is added only when boolIndex is true and always sits at index 0
                // ahead of the data rows; strIndexText and strIndexValue are used as passed,
                // without trimming.
                if (boolIndex)
                {
                    hddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }
               
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    hddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(ds.Tables[0].Rows[i][1].ToString().Trim(), ds.Tables[0].Rows[i][0].ToString().Trim())
                    );
                }
                hddlobject.SelectedIndex = -1;
                // selectedValue is matched against the trimmed values: for a row value " 7 ", "7"
                // finds it and " 7 " does not. Passing strIndexValue selects the leading item, and
                // if a row shares that value FindByValue still returns the leading item because it
                // comes first.
                hddlobject.Items.FindByValue(selectedValue).Selected = true;
            }
        }

        /// <summary>
        /// Column ordinals choose the columns; the parameters come value first, while ListItem
        /// takes text first. Example: ValueColumnNum 2 and TextColumnNum 0 on a row {"Red","x","3"}
        /// give text "Red", value "3". An ordinal outside the table's columns throws on the first
        /// row, and with zero rows it is never checked. This overload takes no selectedValue, so
        /// nothing is selected.
        /// </summary>
        public static void Makeddl(System.Data.DataSet ds, int ValueColumnNum, int TextColumnNum, System.Web.UI.HtmlControls.HtmlSelect hddlobject, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (hddlobject != null)
            {
                hddlobject.Items.Clear();
                if (boolIndex)
                {
                    hddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    hddlobject.Items.Add
                   (
                       new System.Web.UI.WebControls.ListItem(ds.Tables[0].Rows[i][TextColumnNum].ToString().Trim(), ds.Tables[0].Rows[i][ValueColumnNum].ToString().Trim())
                   );
                }
            }
        }

        /// <summary>
        /// DataTable form of the HtmlSelect overload with selection: column 1 as text, column 0 as
        /// value, both trimmed, and a throw when selectedValue matches neither a row nor the
        /// leading item.
        /// </summary>
        public static void Makeddl(System.Data.DataTable dt, System.Web.UI.HtmlControls.HtmlSelect hddlobject, String selectedValue, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (hddlobject != null)
            {
                hddlobject.Items.Clear();
                if (boolIndex)
                {
                    hddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    hddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(dt.Rows[i][1].ToString().Trim(), dt.Rows[i][0].ToString().Trim())
                    );
                }
                hddlobject.SelectedIndex = -1;
                hddlobject.Items.FindByValue(selectedValue).Selected = true;
            }
        }

        /// <summary>
        /// Combines ordinal columns with selection; when boolIndex is false and the table is empty
        /// the list stays empty and the selection step throws.
        /// </summary>
        public static void Makeddl(System.Data.DataTable dt, int ValueColumnNum, int TextColumnNum, System.Web.UI.HtmlControls.HtmlSelect hddlobject, String selectedValue, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (hddlobject != null)
            {
                hddlobject.Items.Clear();
                if (boolIndex)
                {
                    hddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    hddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(dt.Rows[i][TextColumnNum].ToString().Trim(), dt.Rows[i][ValueColumnNum].ToString().Trim())
                    );
                }
                hddlobject.SelectedIndex = -1;
                // The match is made on the value read from ValueColumnNum after trimming, not on
                // the text column.
                hddlobject.Items.FindByValue(selectedValue).Selected = true;
            }
        }

        /// <summary>
        /// Same as the DataTable HtmlSelect overload above without selection, so a missing or empty
        /// selected value cannot cause a throw here.
        /// </summary>
        public static void Makeddl(System.Data.DataTable dt,  System.Web.UI.HtmlControls.HtmlSelect hddlobject, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (hddlobject != null)
            {
                hddlobject.Items.Clear();
                if (boolIndex)
                {
                    hddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    hddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(dt.Rows[i][1].ToString().Trim(), dt.Rows[i][0].ToString().Trim())
                    );
                }
            }
        }

        /// <summary>
        /// Ordinal-column HtmlSelect fill without selection; both ordinals are checked only when
        /// the first row is read.
        /// </summary>
        public static void Makeddl(System.Data.DataTable dt, int ValueColumnNum, int TextColumnNum, System.Web.UI.HtmlControls.HtmlSelect hddlobject, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (hddlobject != null)
            {
                hddlobject.Items.Clear();
                if (boolIndex)
                {
                    hddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    hddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(dt.Rows[i][TextColumnNum].ToString().Trim(), dt.Rows[i][ValueColumnNum].ToString().Trim())
                    );
                }
            }
        }

        /// <summary>
        /// DropDownList counterpart of the DataSet HtmlSelect overload with selection: column 1 as
        /// text, column 0 as value, both trimmed, with an optional leading item.
        /// </summary>
        public static void Makeddl(System.Data.DataSet ds, System.Web.UI.WebControls.DropDownList ddlobject, String selectedValue, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (ddlobject != null)
            {
                ddlobject.Items.Clear();
                if (boolIndex)
                {
                    ddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    ddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(ds.Tables[0].Rows[i][1].ToString().Trim(), ds.Tables[0].Rows[i][0].ToString().Trim())
                    );
                }
                ddlobject.SelectedIndex = -1;
                // With boolIndex true and an empty table, only the leading item exists, so
                // selectedValue must equal strIndexValue or this line throws.
                ddlobject.Items.FindByValue(selectedValue).Selected = true;
            }
        }

        /// <summary>
        /// DataSet form with ordinal columns, an optional leading item and selection.
        /// </summary>
        public static void Makeddl(System.Data.DataSet ds, int ValueColumnNum, int TextColumnNum, System.Web.UI.WebControls.DropDownList ddlobject, String selectedValue, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (ddlobject != null)
            {
                ddlobject.Items.Clear();
                if (boolIndex)
                {
                    ddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    // The text comes from TextColumnNum and the value from ValueColumnNum, each
                    // trimmed; passing the same ordinal for both gives items whose text equals
                    // their value.
                    ddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(ds.Tables[0].Rows[i][TextColumnNum].ToString().Trim(), ds.Tables[0].Rows[i][ValueColumnNum].ToString().Trim()));
                }
                ddlobject.SelectedIndex = -1;
                ddlobject.Items.FindByValue(selectedValue).Selected = true;
            }
        }


       


        /// <summary>
        /// DataSet DropDownList fill with swapped columns and trimming but no selection step.
        /// </summary>
        public static void Makeddl(System.Data.DataSet ds, System.Web.UI.WebControls.DropDownList ddlobject, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (ddlobject != null)
            {
                ddlobject.Items.Clear();
                if (boolIndex)
                {
                    ddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }
                // The loop runs after the leading item is added, so data rows start at index 1
                // when boolIndex is true and at index 0 otherwise.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    ddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(ds.Tables[0].Rows[i][1].ToString().Trim(), ds.Tables[0].Rows[i][0].ToString().Trim())
                    );
                }
            }
        }

        /// <summary>
        /// Ordinal-column DataSet fill for a DropDownList, with no selection step.
        /// </summary>
        public static void Makeddl(System.Data.DataSet ds, int ValueColumnNum, int TextColumnNum, System.Web.UI.WebControls.DropDownList ddlobject, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (ddlobject != null)
            {
                ddlobject.Items.Clear();
                if (boolIndex)
                {
                    ddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    ddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(ds.Tables[0].Rows[i][TextColumnNum].ToString().Trim(), ds.Tables[0].Rows[i][ValueColumnNum].ToString().Trim())
                    );
                }
            }
        }

        /// <summary>
        /// DataTable DropDownList fill with swapped, trimmed columns and selection; dt is read only
        /// after the control check passes.
        /// </summary>
        public static void Makeddl(System.Data.DataTable dt, System.Web.UI.WebControls.DropDownList ddlobject, String selectedValue, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (ddlobject != null)
            {
                ddlobject.Items.Clear();
                if (boolIndex)
                {
                    ddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(dt.Rows[i][1].ToString().Trim(), dt.Rows[i][0].ToString().Trim())
                    );
                }
                ddlobject.SelectedIndex = -1;
                ddlobject.Items.FindByValue(selectedValue).Selected = true;
            }
        }

        /// <summary>
        /// Takes rows from an array instead of a table, so only the rows in the array appear, in
        /// array order; each row needs at least two columns. A null array throws at dr.Length and a
        /// null element throws at dr[i].
        /// </summary>
        public static void Makeddl(System.Data.DataRow[] dr, System.Web.UI.WebControls.DropDownList ddlobject, String selectedValue, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (ddlobject != null)
            {
                ddlobject.Items.Clear();
                if (boolIndex)
                {
                    ddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < dr.Length; i++)
                {
                    ddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(dr[i][1].ToString().Trim(), dr[i][0].ToString().Trim())
                    );
                }
                ddlobject.SelectedIndex = -1;
                // The same matching rule holds: the trimmed column 0 value of some array row, or
                // strIndexValue, must equal selectedValue.
                ddlobject.Items.FindByValue(selectedValue).Selected = true;
            }
        }

        /// <summary>
        /// DataTable form with ordinal columns, a leading item and selection for a DropDownList.
        /// </summary>
        public static void Makeddl(System.Data.DataTable dt, int ValueColumnNum, int TextColumnNum, System.Web.UI.WebControls.DropDownList ddlobject, String selectedValue, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (ddlobject != null)
            {
                ddlobject.Items.Clear();
                if (boolIndex)
                {
                    ddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(dt.Rows[i][TextColumnNum].ToString().Trim(), dt.Rows[i][ValueColumnNum].ToString().Trim())
                    );
                }
                ddlobject.SelectedIndex = -1;
                ddlobject.Items.FindByValue(selectedValue).Selected = true;
            }
        }

        /// <summary>
        /// DataTable DropDownList fill with swapped, trimmed columns and no selection step.
        /// </summary>
        public static void Makeddl(System.Data.DataTable dt, System.Web.UI.WebControls.DropDownList ddlobject, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (ddlobject != null)
            {
                ddlobject.Items.Clear();
                if (boolIndex)
                {
                    ddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(dt.Rows[i][1].ToString().Trim(), dt.Rows[i][0].ToString().Trim())
                    );
                }
            }
        }

        /// <summary>
        /// DataRow-array fill without selection; an empty array with boolIndex false leaves the
        /// list empty.
        /// </summary>
        public static void Makeddl(System.Data.DataRow[] dr, System.Web.UI.WebControls.DropDownList ddlobject, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (ddlobject != null)
            {
                ddlobject.Items.Clear();
                if (boolIndex)
                {
                    ddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < dr.Length; i++)
                {
                    ddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(dr[i][1].ToString().Trim(), dr[i][0].ToString().Trim())
                    );
                }
            }
        }

        /// <summary>
        /// Ordinal-column DataTable fill for a DropDownList without selection.
        /// </summary>
        public static void Makeddl(System.Data.DataTable dt, int ValueColumnNum, int TextColumnNum, System.Web.UI.WebControls.DropDownList ddlobject, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (ddlobject != null)
            {
                ddlobject.Items.Clear();
                if (boolIndex)
                {
                    ddlobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ddlobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(dt.Rows[i][TextColumnNum].ToString().Trim(), dt.Rows[i][ValueColumnNum].ToString().Trim())
                    );
                }
            }
        }
        #endregion
        #endregion

        #region MakeRdbl
        /// <summary>
        /// Fills a RadioButtonList in the same way as the DropDownList overloads: column 1 as text,
        /// column 0 as value, both trimmed, and an optional leading item first.
        /// </summary>
        public static void MakeRdbl(System.Data.DataTable dt, System.Web.UI.WebControls.RadioButtonList rdblobject, String selectedValue, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (rdblobject != null)
            {
                rdblobject.Items.Clear();
                if (boolIndex)
                {
                    rdblobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    rdblobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(dt.Rows[i][1].ToString().Trim(), dt.Rows[i][0].ToString().Trim())
                    );
                }
                rdblobject.SelectedIndex = -1;
                // If selectedValue matches no item this throws NullReferenceException. When it
                // matches, exactly one radio button is left checked, because the reset above
                // clears the previous choice.
                rdblobject.Items.FindByValue(selectedValue).Selected = true;
            }
        }

        /// <summary>
        /// Ordinal-column RadioButtonList fill with selection; ValueColumnNum comes before
        /// TextColumnNum in the parameters, the reverse of the ListItem argument order.
        /// </summary>
        public static void MakeRdbl(System.Data.DataTable dt, int ValueColumnNum, int TextColumnNum, System.Web.UI.WebControls.RadioButtonList rdblobject, String selectedValue, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (rdblobject != null)
            {
                rdblobject.Items.Clear();
                if (boolIndex)
                {
                    rdblobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    rdblobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(dt.Rows[i][TextColumnNum].ToString().Trim(), dt.Rows[i][ValueColumnNum].ToString().Trim())
                    );
                }
                rdblobject.SelectedIndex = -1;
                rdblobject.Items.FindByValue(selectedValue).Selected = true;
            }
        }

        /// <summary>
        /// RadioButtonList fill with swapped, trimmed columns and no selection, so no button is
        /// checked by this call.
        /// </summary>
        public static void MakeRdbl(System.Data.DataTable dt, System.Web.UI.WebControls.RadioButtonList rdblobject, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (rdblobject != null)
            {
                rdblobject.Items.Clear();
                if (boolIndex)
                {
                    rdblobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    rdblobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(dt.Rows[i][1].ToString().Trim(), dt.Rows[i][0].ToString().Trim())
                    );
                }
            }
        }

        /// <summary>
        /// Ordinal-column RadioButtonList fill without selection; a leading item, when requested,
        /// becomes the first radio button.
        /// </summary>
        public static void MakeRdbl(System.Data.DataTable dt, int ValueColumnNum, int TextColumnNum, System.Web.UI.WebControls.RadioButtonList rdblobject, bool boolIndex, String strIndexText, String strIndexValue)
        {
            if (rdblobject != null)
            {
                rdblobject.Items.Clear();
                if (boolIndex)
                {
                    rdblobject.Items.Add(new System.Web.UI.WebControls.ListItem(strIndexText, strIndexValue));
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    rdblobject.Items.Add
                    (
                        new System.Web.UI.WebControls.ListItem(dt.Rows[i][TextColumnNum].ToString().Trim(), dt.Rows[i][ValueColumnNum].ToString().Trim())
                    );
                }
            }
        }
        #endregion
    }
}
