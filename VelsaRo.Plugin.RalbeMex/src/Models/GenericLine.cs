/*
 * Base record holding the raw line; Concrete picks a subtype from fixed prefixes, and subtypes
 * parse their fields by column.
 */
using System;
using System.Globalization;

namespace VelsaRo.Plugin.RalbeMex.Models
{
	public class GenericLine
	{
		protected string Line;

		public GenericLine(string s)
		{
			// A null line becomes empty, so the StartsWith checks run safely and the line stays
			// generic.
			if (s == null) s = "";
			Line = s;
		}

		protected GenericLine(GenericLine gl)
		{
			Line = gl.Line;
		}

		/// <summary>
		/// Values carry two implied decimals: "0001250" becomes "00012.50", which parses as
		/// 12.5; "0000000" gives 0.
		/// </summary>
		public double ParseDouble(string s)
		{
			// A field shorter than two characters makes Insert throw.
			var res = s.Insert(s.Length - 2, ".");
			return double.Parse(res.Trim(' '), CultureInfo.InvariantCulture);
		}

		public GenericLine Concrete()
		{
			// Calling Concrete again on a parsed record returns it unchanged.
			if (GetType() != typeof(GenericLine)) return this; // is inherited type - already concrete
			if (Line.StartsWith("1200   ")) return new ChequeAddPosLine(this);
			if (Line.StartsWith("0000")) return new ChequeRemovePosLine(this);
			if (Line.StartsWith("01000000000")) return new ChequeOpenLine(this);
			if (Line.StartsWith("0300000000000000000") || Line.StartsWith("0301000000000000000"))
				return new ChequeTotalLine(this);
			if (Line.StartsWith("0413000000000000000")) return new ChequeCloseLine(this);
			
			return this; // still generic
		}
	}
}
