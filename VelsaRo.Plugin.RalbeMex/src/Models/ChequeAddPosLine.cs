/*
 * Position record read from fixed columns: the code is at 7, a '-' at 31 marks a return, the
 * amount is at 32 and the sum at 51, both with two implied decimals, the name is at 98 and the
 * time at 197. A line shorter than 203 characters makes Substring throw.
 */
using System;

namespace VelsaRo.Plugin.RalbeMex.Models
{
	public class ChequeAddPosLine : GenericLine, IEquatable<ChequeAddPosLine>
	{
		public ChequeAddPosLine(GenericLine genericLine) : base(genericLine)
		{
			Sum = ParseDouble(Line.Substring(51, 10));
			Amount = ParseDouble(Line.Substring(32, 7));
			Return = (Line[31] == '-');
			
			Code = Line.Substring(7, 13).Trim();
			Name = Line.Substring(98, 21).Trim();
			TimeString = Line.Substring(197, 6);
		}

		public double Amount { get; private set; }
		public double Sum { get; private set; }
		public string Name { get; private set; }
		public string Code { get; private set; }
		public bool Return { get; private set; }
		public string TimeString { get; private set; }

		/// <summary>
		/// Value equality over all six parsed fields; it ignores the runtime type, unlike
		/// Equals(object).
		/// </summary>
		public bool Equals(ChequeAddPosLine other)
		{
			return Amount.Equals(other.Amount) 
			       && Sum.Equals(other.Sum) 
			       && string.Equals(Name, other.Name) 
			       && string.Equals(Code, other.Code) 
			       && Return == other.Return 
			       && string.Equals(TimeString, other.TimeString);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = Amount.GetHashCode();
				// This mixes in each field with the usual 397 multiplier; unchecked lets the
				// product wrap instead of throwing.
				hashCode = (hashCode * 397) ^ Sum.GetHashCode();
				hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (Code != null ? Code.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ Return.GetHashCode();
				hashCode = (hashCode * 397) ^ (TimeString != null ? TimeString.GetHashCode() : 0);
				return hashCode;
			}
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// The exact type must match, so a removal record never equals an added one with the
			// same fields.
			return obj.GetType() == GetType() && Equals((ChequeAddPosLine) obj);
		}
	}
}
