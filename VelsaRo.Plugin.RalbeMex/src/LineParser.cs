/*
 * Turns each raw text line into its concrete record type and hands it to the callback.
 */
using System;
using VelsaRo.Plugin.RalbeMex.Models;

namespace VelsaRo.Plugin.RalbeMex
{
	public class LineParser
	{
		public LineParser(Action<GenericLine> onLineAction)
		{
			OnLineAction = onLineAction;
		}

		public Action<GenericLine> OnLineAction { private get; set; }

		public void ParseLine(string line)
		{
			OnLineAction(new GenericLine(line).Concrete());
		}
	}
}
