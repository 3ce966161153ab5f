// Replacement of the JalvoRia.Html library, written for this project: the enums that
// src/Xls/HtmlCreator.cs uses, with only the values it uses.

namespace JalvoRia.Html
{
    /// <summary>How a Set.../Delete... call of <see cref="TableCreator"/> picks its cells.</summary>
    public enum SelectMethod
    {
        /// <summary>The one cell at (column, row).</summary>
        StandardWrite,
        /// <summary>Every cell of the row (the column argument is not used).</summary>
        Row,
        /// <summary>Every cell of the column (the row argument is not used).</summary>
        Column,
        /// <summary>The whole table as created: the table itself and every cell (both arguments unused).</summary>
        CreateArea
    }

    /// <summary>The part of the table a call addresses.</summary>
    public enum TableZone
    {
        /// <summary>The table's grid of cells.</summary>
        Body
    }

    /// <summary>What a cell takes as input, if anything.</summary>
    public enum ValueType
    {
        /// <summary>Not an input: the value is shown as it is.</summary>
        NoInput,
        /// <summary>A one-line input for any text.</summary>
        EmptyInput,
        /// <summary>A one-line text input.</summary>
        TextInput,
        /// <summary>A multi-line text input.</summary>
        LongText,
        /// <summary>A number (its format goes with it as data).</summary>
        Number,
        /// <summary>A date (its format goes with it as data).</summary>
        Date,
        /// <summary>A choice from the list given as the cell's format (";a;b;c").</summary>
        List
    }

    /// <summary>CSS border-style.</summary>
    public enum BorderStyle
    {
        /// <summary>none</summary>
        None,
        /// <summary>solid</summary>
        Solid,
        /// <summary>dashed</summary>
        Dashed,
        /// <summary>dotted</summary>
        Dotted,
        /// <summary>double</summary>
        Double
    }

    /// <summary>CSS font-style.</summary>
    public enum FontStyle
    {
        /// <summary>normal</summary>
        Regular,
        /// <summary>italic</summary>
        Italic
    }

    /// <summary>CSS font-variant.</summary>
    public enum FontVariant
    {
        /// <summary>normal</summary>
        Normal
    }

    /// <summary>CSS font-weight.</summary>
    public enum FontWeight
    {
        /// <summary>normal</summary>
        Normal,
        /// <summary>bold</summary>
        Bold
    }

    /// <summary>CSS text-align.</summary>
    public enum TextAlign
    {
        /// <summary>left</summary>
        Left,
        /// <summary>center</summary>
        Center,
        /// <summary>right</summary>
        Right,
        /// <summary>justify</summary>
        Justify
    }

    /// <summary>CSS vertical-align.</summary>
    public enum VerticalAlign
    {
        /// <summary>top</summary>
        Top,
        /// <summary>middle</summary>
        Middle,
        /// <summary>bottom</summary>
        Bottom
    }
}
