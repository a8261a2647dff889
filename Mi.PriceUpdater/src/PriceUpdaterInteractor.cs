/*
 * Connects the CSV price reader to the SDK's file-watching interactor. The filter accepts only
 * paths ending in .csv, in any letter case, so DATA.CSV also matches. Each batch of files goes to
 * PriceCsvReader, and the files it accepts are reported back through FinishFileProcessing.
 */
using System;
using System.Collections.Generic;
using VelsaRo.SDK.Mi.Context;
using VelsaRo.SDK.Mi.Descriptor;
using VelsaRo.SDK.Mi.PluginInterfaces;
using Microsoft.VisualBasic.FileIO;

namespace Mi.PriceUpdater
{
    public class PriceUpdaterInteractor : BaseFileInteractor
    {
        private readonly PriceCsvReader _priceCsvReader;

        public PriceUpdaterInteractor(IContext ctx, BaseDescriptor descriptor) : base(ctx, descriptor)
        {
            _priceCsvReader = new PriceCsvReader(ctx, descriptor as PriceUpdaterDescriptor, FinishFileProcessing);
        }

        public override bool WatchFilter(string path)
        {
            return path.EndsWith(".csv", true, null);
        }

        public override void ProcessFiles(List<string> filesList)
        {
            _priceCsvReader.ProcessFiles(filesList);
        }
    }
}
