/*
 * Total record: the sum is at column 20, the trimmed KassNo at 76, and the HHmmss time at 98.
 */
namespace VelsaRo.Plugin.RalbeMex.Models
{
	public class ChequeTotalLine : GenericLine
	{
		public ChequeTotalLine(GenericLine gl) : base(gl)
		{
			Sum = ParseDouble(Line.Substring(20, 11));
			KassNo = Line.Substring(76, 8).Trim();
			TimeString = Line.Substring(98, 6).Trim();
		}

		public double Sum { get; private set; }
		public string KassNo { get; private set; }
		public string TimeString { get; private set; }
	}
}
