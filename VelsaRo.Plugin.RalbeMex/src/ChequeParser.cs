/*
 * Builds cheques from parsed lines and passes each finished one to OnChequeAction. The handler is
 * a multicast delegate: when idle it holds only IdleProcessor, and an open line appends the
 * position, total and close handlers, so every later line runs through all four until a close line
 * resets it. Positions, the date and time, and KassNo build up in fields between lines.
 */
using System;
using System.Collections.Generic;
using VelsaRo.Plugin.RalbeMex.Models;
using VelsaRo.SDK;
using VelsaRo.SDK.Cheque;

namespace VelsaRo.Plugin.RalbeMex
{
	public class ChequeParser
	{
		private Action<GenericLine> _lineProcessors;
		private string _dateTimeString;
		private List<ChequeAddPosLine> _posLines;
		private string _chqExtId;
		private string _kassNo;
		/// <summary>
		/// 1 for a sale; it becomes -1 once any position is a return, and it then negates only the
		/// cheque total.
		/// </summary>
		private double _retSign;

		public ChequeParser(Action<ChequeModel> chAction)
		{
			OnChequeAction = chAction;
			ResetState();
		}
		
		public Action<ChequeModel> OnChequeAction { get; set; }

		public void ResetState()
		{
			_posLines = new List<ChequeAddPosLine>();
			_dateTimeString = "";
			_chqExtId = "";
			_kassNo = "";
			_retSign = 1; // sale
			_lineProcessors = IdleProcessor;
		}
		
		public void OnLine(GenericLine gl) { _lineProcessors(gl); }


		private void IdleProcessor(GenericLine gl)
		{
			if (gl is ChequeOpenLine ol)
			{
				// An open line arriving mid-cheque discards what was gathered; the running
				// invocation keeps its old handler list because delegates are immutable.
				ResetState();
				_chqExtId = ol.ExtId;
				_dateTimeString = ol.DateString;

				_lineProcessors += PosProcessor;
				_lineProcessors += TotalProcessor;
				_lineProcessors += CloseProcessor;
			}
		}
		

		private void PosProcessor(GenericLine gl)
		{
			if (gl is ChequeAddPosLine pl)
			{
				// Removal lines derive from ChequeAddPosLine and would otherwise be added here.
				if (gl is ChequeRemovePosLine) return;
				_posLines.Add(pl);
				if (pl.Return) _retSign = -1; // return
			}
		}

		private void TotalProcessor(GenericLine gl)
		{
			if (gl is ChequeTotalLine tl)
			{
				_kassNo = tl.KassNo;
				_dateTimeString += tl.TimeString;
			}
		}

		private void CloseProcessor(GenericLine gl)
		{
			if (gl is ChequeCloseLine cl)
			{
				if (_posLines.Count > 0)
				{
					// This needs exactly twelve digits, the open line's date plus one total line's
					// time; otherwise ParseExact throws out of OnLine.
					var chequeTimeStamp = DateTime.ParseExact(_dateTimeString, "ddMMyyHHmmss", null);
					var chqModel = new ChequeModel(null, cl.Sum*_retSign,
						Plugin.Ctx.Helper.ConvertTimestamp(chequeTimeStamp), 100, 0, "", 1, _chqExtId,
						new List<ChequePositionsModel>(), new List<ChequeAttributesModel>());
					foreach (var pl in _posLines)
					{
						var chPos = new ChequePositionsModel(pl.Name, pl.Amount, pl.Sum, 0, "") {ExtId = pl.Code};
						chqModel.Positions.Add(chPos);
					}
					chqModel.PosExtId = _kassNo;
					chqModel.SynthPosExtId = SynthPosExtIdBuilder.Get().SetCashId(_kassNo).Build();
					OnChequeAction(chqModel);
				}
				else
				{
					Plugin.Ctx.Log.Warn(this, $"Cheque without positions, ignore. ExtId is {_chqExtId}");
				}	
				
				ResetState();
			}
		}	
		
	}
}
