/*
 * A removal record parses exactly like a position; ChequeParser skips it by type.
 */
namespace VelsaRo.Plugin.RalbeMex.Models
{
	public class ChequeRemovePosLine : ChequeAddPosLine
	{
		public ChequeRemovePosLine(GenericLine genericLine) : base(genericLine)
		{
		}
	}
}
