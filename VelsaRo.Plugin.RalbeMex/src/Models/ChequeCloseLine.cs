/*
 * Close record: the cheque total is read from 11 characters at column 20.
 */
namespace VelsaRo.Plugin.RalbeMex.Models
{
	public class ChequeCloseLine : GenericLine
	{
		public ChequeCloseLine(GenericLine genericLine) : base(genericLine)
		{
			Sum = ParseDouble(Line.Substring(20, 11));
		}

		public double Sum { get; private set; }
	}
}
