/*
 * Turns receipt XML files into cheques. The watch filter admits candidate files, and each listed
 * file is read, parsed by the one shared reader, registered and then marked finished.
 */
using VelsaRo.SDK.Mi.Context;
using VelsaRo.SDK.Mi.Descriptor;
using VelsaRo.SDK.Mi.PluginInterfaces;
using System;
using System.Collections.Generic;
using System.IO;
using VelsaRo.SDK;
using VelsaRo.SDK.Cheque;

namespace Mi.UKM5
{
    public class UKM5Interactor : BaseFileInteractor
    {
        private readonly ReceiptReader _receiptReader;
        
        public UKM5Interactor(IContext ctx, BaseDescriptor descriptor) : base(ctx, descriptor)
        {
            _receiptReader = new ReceiptReader(ctx, SynthPosExtIdBuilder.Get());
        }

        public override bool WatchFilter(string path)
        {
            var name = Path.GetFileName(path).ToLower();
            // Lowercasing first makes the match case-insensitive, so "Receipt_01.XML" passes while
            // "receipt.txt" and "order.xml" do not.
            return name.EndsWith(".xml") && name.StartsWith("receipt");
        }

        public override void ProcessFiles(List<string> filesList)
        {
            foreach(var file in filesList)
            {
                try
                {
                    var xml = File.ReadAllText(file);
                    ChequeModel model = _receiptReader.Read(xml);
                    Ctx.Register.Cheque(model,true,0);
                    // Reached only after registration succeeds; an exception in any earlier step
                    // is logged and the loop moves on to the next file.
                    FinishFileProcessing(file);
                }
                catch(Exception ex)
                {
                    Ctx.Log.Error(this, "Failed to parse file " + file, ex);
                }
            }
        }
    }
}
