/*
 * Holds a grid of cell values as a list of rows and converts it to and from JSON with
 * DataContractJsonSerializer. SetValue replaces the grid from a JSON array of arrays and returns
 * its size. GetValue reads one cell by column and row. GetJsonValue serializes the current grid.
 * The Rows setter stores the caller's list itself, so a later SetValue call clears that same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Drawing;

namespace JalvoRia.ExcelCreator.Xls
{
    public class JsonValue
    {
        private List<List<Object>> cellValue;

        public JsonValue()
        {
        }

        public List<List<Object>> Rows
        {
            set
            {
                cellValue = value;
            }
        }

        public Point SetValue(String cellValues)
        {
            // Within each quoted JSON string, CRLF pairs are replaced by "<br>" before parsing;
            // the loop below turns them back into CRLF in the parsed cells.
            cellValues = Regex.Replace(cellValues, @"""(?:[^""\\]|\\.)*""", m => m.Value.Replace("\r\n", "<br>"));
            Point ret = new Point(-1, -1);
            if (cellValue != null)
            {
                cellValue.Clear();
            }
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(List<List<Object>>));
            MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(cellValues.ToCharArray()));
            cellValue = ser.ReadObject(ms) as List<List<Object>>;
            if (cellValue != null)
            {
                ret.Y = cellValue.Count;
                // Width is taken from the first row only; for example, [[1,2,3],[4]] gives X=3,
                // Y=2, even though later rows may differ in length.
                ret.X = cellValue.Count > 0 ? cellValue[0].Count : 0;

                for (int j = 0; j < ret.Y; j++)
                {
                    for (int i = 0; i < cellValue[j].Count; i++)
                    {
                        if (cellValue[j][i] != null)
                        {
                            String str = cellValue[j][i].ToString();
                            if (str.IndexOf("<br>") >= 0)
                            {
                                cellValue[j][i] = str.Replace("<br>", "\r\n");
                            }
                        }
                    }
                }
            }
            return ret;
        }

        public Object GetValue(int x, int y)
        {
            // A column or row past the end of the grid yields null instead of throwing.
            if (cellValue == null || y >= cellValue.Count)
            {
                return null;
            }
            if (x >= cellValue[y].Count)
            {
                return null;
            }
            return cellValue[y][x];
        }

        public String GetJsonValue()
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(List<List<Object>>));
            MemoryStream ms = new MemoryStream();
            ser.WriteObject(ms, cellValue);
            // The stream must be rewound so the reader starts at the beginning of the JSON just
            // written.
            ms.Position = 0;
            StreamReader reader = new StreamReader(ms);
            return reader.ReadToEnd();
        }
    }
}
