/*
 * Open record: the external id is six characters at column 61, and the ddMMyy date is at column
 * 26.
 */
namespace VelsaRo.Plugin.RalbeMex.Models
{
	public class ChequeOpenLine : GenericLine
	{
		public ChequeOpenLine(GenericLine genericLine) : base(genericLine)
		{
			ExtId = Line.Substring(61, 6);
			DateString = Line.Substring(26, 6);
		}

		public string ExtId { get; private set; }
		public string DateString { get; private set; }
	}
}
