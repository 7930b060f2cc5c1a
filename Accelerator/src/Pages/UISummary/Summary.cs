/*
 * Models a table for a summary screen: a title, a heading row and body rows, all sharing the
 * column count given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Accelerator.Pages.UISummary
{
    public class Summary
    {
        public string Title { get; set; }
        public List<SummaryRow> Rows { get; set; }
        public SummaryRow Heading { get; set; }

        public int AmountColumns { get; private set; }

        public Summary(int amountCols)
        {
            Rows = new List<SummaryRow>();
            Heading = new SummaryRow(amountCols);
            AmountColumns = amountCols;
        }

        /// <summary>
        /// Each new row gets AmountColumns cells, so every row matches the heading's width and is
        /// also returned for filling.
        /// </summary>
        public SummaryRow AddRow()
        {
            SummaryRow row = new SummaryRow(AmountColumns);
            Rows.Add(row);
            return row;
        }
    }
    public class SummaryRow
    {
        
        private string[] cells;

        private int currentCell;

        public SummaryRow(int columns)
        {
            cells = new string[columns];
        }

        /// <summary>
        /// Gets the text at the index of the column
        /// </summary>
        public string GetText(int column)
        {
            // A cell never filled returns null. An index below 0, or at or above the column count,
            // throws.
            if (column >= 0 && column < cells.Count())
                return cells[column];

            throw new ArgumentOutOfRangeException("column");
        }
            
        /// <summary>
        /// Adds ones cell
        /// </summary>
        public void AddText(string text)
        {
            // Fills cells left to right. On a 3-column row a fourth call writes past the array and
            // throws IndexOutOfRangeException.
            cells[currentCell] = text;
            currentCell++;
        }
    }
}
