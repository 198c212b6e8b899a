using System;
using System.Collections;
using System.Windows.Forms;

namespace Garlario.Utilities.Gui
{
	/// <summary>
	/// Comparer class for the ListView column sorting
	/// </summary>
	public class ListViewItemComparer : IComparer 
	{
		private int _col;
		private bool _inverted = false;

		/// <summary>
		/// Construct a comparer
		/// </summary>
		public ListViewItemComparer()
		{
			_col = 0;
		}

		/// <summary>
		/// Construct a comparer with a "sorting" column
		/// </summary>
		/// <param name="column">Column to sort</param>
		public ListViewItemComparer(int column)
		{
			_col = column;
		}

		/// <summary>
		/// Constructs a comparer object from a column number and a bool flag if the sorting should be done inverted
		/// </summary>
		/// <param name="column"></param>
		/// <param name="inInverted"></param>
		public ListViewItemComparer(int column, bool inInverted)
		{
			_col = column;
			_inverted = inInverted;
		}

		/// <summary>
		/// Tho comparer function of the ArrayList
		/// </summary>
		public int Compare(object x, object y)
		{
			// Compares the column text as strings, so "10" sorts before "9". Both items need at
			// least _col + 1 subitems.
			int returnVal = String.Compare(((ListViewItem)x).SubItems[_col].Text, ((ListViewItem)y).SubItems[_col].Text);
			if (_inverted)
				returnVal *= -1;

			return returnVal;
		}
	}
}
