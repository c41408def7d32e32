/*
 * Static helpers for fitting text to a pixel width, splitting text on a set of characters,
 * combining rectangles, interpolating values and selecting combo box items. The text helpers take
 * a Graphics object and measure with it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DateLensApp
{
	public class Utils
	{
		public Utils()
		{
		}

		/// <summary>
		/// Sums the measured widths of single characters one by one and stops before the character
		/// that would exceed width. Empty text returns "".
		/// </summary>
		public static string ClipString( Graphics g, string text, int width, Font font )
		{
			string retVal = "";
			SizeF charSize = text.Length == 0 ? SizeF.Empty : g.MeasureString( text[0].ToString(), font );
			float runningWidth = 0;

			int i = 0;
			while( runningWidth + charSize.Width <= width && i < text.Length )
			{
				retVal += text[i];
				i++;
				runningWidth += charSize.Width;
				if( i < text.Length )
					charSize = g.MeasureString( text[i].ToString(), font );
			}

            return retVal;
		}

		public static ArrayList SplitOnRegExp( string text, string regExp )
		{
			ArrayList temp = new ArrayList();

			// Keeps the characters between the first and last two as a case-insensitive separator
			// set; "[ ,]+" yields " ,".
			regExp = regExp.Substring( 1, regExp.Length - 3 ).ToUpper();

			int j = 0;
			for( int i = 0; i < text.Length; i++ )
			{
				if( regExp.IndexOf( text[i].ToString().ToUpper() ) != -1 )
				{
					if( j != i )
					{
						string substr = text.Substring( j, i-j );
						temp.Add( substr );
					}

					// Skips a whole run of separators, so adjacent separators produce no empty
					// entries; "a, b" gives "a" then "b".
					while( i < text.Length && regExp.IndexOf( text[i].ToString().ToUpper() ) != -1 )
					{
						i++;
					}

					j = i;
				}
			}  
		
			// Adds the last piece only when text does not end in a separator, because a separator
			// run already added the piece before it.
			if( text.Length > 0 && regExp.IndexOf( text[text.Length-1].ToString().ToUpper() ) == -1 )
			{
				temp.Add( text.Substring( j, text.Length - j ) );
			}

			return temp;
		}
        
		/// <summary>
		/// Smallest rectangle covering both; (0,0,10,10) and (5,5,10,10) give (0,0,15,15).
		/// </summary>
		public static Rectangle RectangleUnion( Rectangle rect1, Rectangle rect2 )
		{
			int x1 = Math.Min( rect1.X, rect2.X );
			int y1 = Math.Min( rect1.Y, rect2.Y );
			int x2 = Math.Max( rect1.Right, rect2.Right );
			int y2 = Math.Max( rect1.Bottom, rect2.Bottom );
			return new Rectangle( x1, y1, x2 - x1, y2 - y1 );
		}

		public static string WrapString( Graphics g, string str, Font font, int width )
		{
			// Consecutive spaces yield empty tokens, which become single-space tokens below.
			string[] tokens = str.Split( new char[]{' '} );
			string retVal = "";
			string currLine = "";
			bool hadNonSpaces = false;
			for( int i = 0; i < tokens.Length; i++ )
			{
				string token = tokens[i];
				if( token != "" )
					hadNonSpaces = true;
				if( i > 0 && token != "" )
					retVal = AddToken( g, width, retVal, ref currLine, " ", font);
				if( token == "" )
					token = " ";
				retVal = AddToken( g, width, retVal, ref currLine, token, font );
			}

			if(!hadNonSpaces)
				retVal = AddToken(g, width, retVal, ref currLine, " ", font);

			return retVal;
		}

		static string AddToken( Graphics g, int width, string str, ref string currLine, string token, Font font )
		{
			// A token is always placed on an empty line even if too wide; otherwise overflow
			// starts a new line.
			if( g.MeasureString(currLine + token, font ).Width <= width || currLine == "" )
			{
				str += token;
				currLine += token;
			}
			else
			{
				// A space that would open a new line is dropped.
				if( token == " " )
					token = "";
				str += "\n" + token;
				currLine = token;
			}

			return str;
		}

        public static FixedPoint Lerp(FixedPoint t, FixedPoint q1, FixedPoint q2)
        {
            // t=0.25 between 10 and 30 gives 15.
            return q1 + t*(q2-q1);
        }

        public static float Lerp(float t, float q1, float q2)
        {
            return q1 + t * (q2 - q1);
        }

        public static double Lerp(double t, double q1, double q2)
        {
            return q1 + t * (q2 - q1);
        }

        static TextBox textBox = new TextBox();

		public static void SelectItem(ComboBox cmb, string itemText)
		{
			bool found = false;
			// The loop does not stop at a match, so the last matching item ends up selected.
			for(int i=0;i<cmb.Items.Count;i++)
				if(cmb.Items[i].ToString() == itemText)
				{
					cmb.SelectedIndex = i;
					found = true;
				}
			if(!found)
				cmb.SelectedIndex = -1;
		}
	}
}
