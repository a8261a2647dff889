/*
 * Reads each watched *.255 file line by line in the cp866 code page. It feeds the lines through
 * LineParser into one shared ChequeParser, which passes finished cheques to
 * RegisterChequeWithLocalTs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using VelsaRo.SDK;
using VelsaRo.SDK.Interactor.Files;

namespace VelsaRo.Plugin.RalbeMex
{
	public class RalbeMex : BaseFileInteractor
	{
		public override string GetInteractorName()
		{
			return "RalbeMex";
		}

		public override void ProcessFiles(List<BaseChequeFileInfo> filesList)
		{
			var chqParser = new ChequeParser(RegisterChequeWithLocalTs);
			var lp =new LineParser(chqParser.OnLine);
			foreach (var f in filesList)
			{
				Plugin.Ctx.Log.Info(this, "Start parsing file: " +  f.Name);
				// This is incremented only after a line parses, so in the catch it is the number
				// of the line that threw.
				var lineNumber = 1;
				try
				{
					using (var reader = new StreamReader(f.Path,Encoding.GetEncoding("cp866")))
					{
						while (!reader.EndOfStream)
						{
							lp.ParseLine(reader.ReadLine());
							lineNumber++;
						}
					}
					// This is reached only when the whole file was read without an exception, so a
					// failed file is logged but not marked complete.
					Plugin.Ctx.Helper.CompleteChequeProcessing(f.Path);
				}
				catch (Exception e)
				{
					Plugin.Ctx.Log.Warn(this, "Exception duiring file process " + f.Name + " line " + lineNumber + " " + e.Message + " " +
					              e.StackTrace);
				}

				// This drops any cheque left open at end of file or by an exception, so it cannot
				// merge into the next file.
				chqParser.ResetState();
			}
		}

		public override string GetWatchFilter()
		{
			return "*.255";
		}

		public override bool GetLocalTsConvert()
		{
			return false;
		}
	}
}
