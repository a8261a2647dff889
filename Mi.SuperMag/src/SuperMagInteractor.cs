/*
 * Connects SuperMag ".ret" cheque files to the file-watching base interactor. The constructor
 * builds a seller-map loader and a resolver and links each to the other. It also sets up a poller
 * that reloads the map on a timer and a CSV reader that resolves seller names through the
 * resolver. Start loads the map and starts the poller before the base begins watching, and Stop
 * stops the poller first.
 */
using System;
using System.IO;
using System.Collections.Generic;
using VelsaRo.SDK;
using VelsaRo.SDK.Mi.Context;
using VelsaRo.SDK.Mi.Descriptor;
using VelsaRo.SDK.Mi.PluginInterfaces;
using Mi.SuperMag.Sellermap;

namespace Mi.SuperMag
{
    /// <summary>
    /// Интерактор формата файлов SuperMag 
    /// http://www.sypermag.ru/support/wiki/вид_файловой_магистрали
    /// </summary>
    public class SuperMagInteractor : BaseFileInteractor
    {
        private readonly SuperMagCsvReader _csvReader;
        private readonly SellerNameLoader _sellerNameLoader;
        private readonly Poller _sellersPoller;

        /// <inheritdoc />
        public SuperMagInteractor(IContext ctx, BaseDescriptor descriptor)
            : base(ctx, descriptor)
        {
            // Only a SuperMagDescriptor carries the seller-map and fallback settings needed below.
            if (!(descriptor is SuperMagDescriptor sDescriptor)) throw new InvalidDataException("The descriptor is not a SuperMagDescriptor!");

            // The "default" path means sellermap.csv in the data folder under the watched
            // directory.
            var sellermapFilePath = SuperMagDescriptor.DefaultSellermapPath.Equals(sDescriptor.SellermapFilePath)
                ? Path.Combine(sDescriptor.Interactor.FileInteractor.WatchPath, "data", "sellermap.csv")
                : sDescriptor.SellermapFilePath;
            _sellerNameLoader = new SellerNameLoader(sellermapFilePath, ctx.Log);

            var sellerNameResolver = new SellerNameResolver(ctx.Log);
            // Must come before the next line, because the ReloadAction setter calls Load at once.
            // Without a LoadCurrentAction, that first load would throw inside Load's try and only
            // be logged.
            _sellerNameLoader.LoadCurrentAction = sellerNameResolver.LoadCurrent;
            sellerNameResolver.ReloadAction = _sellerNameLoader.Load;
            //Инициализация поллера обновления карты продавцов
            _sellersPoller = new Poller(sDescriptor.SellermapPollingInterval, _sellerNameLoader.Load);

            //Инициализация чтения данных из csv
            _csvReader = new SuperMagCsvReader(ctx, sellerNameResolver.Resolve, PosExtIdBuilder , FinishFileProcessing, sDescriptor.FallbackToCashier);
        }

        /// <inheritdoc />
        public override bool Start()
        {
            // Reloads the map before the poller's first interval and before any file is processed.
            _sellerNameLoader.Load();
            _sellersPoller.Start();
            return base.Start();
        }

        /// <inheritdoc />
        public override bool Stop()
        {
            _sellersPoller.Stop();
            return base.Stop();
        }

        /// <inheritdoc />
        public override bool WatchFilter(string path)
        {
            // Matches ".ret" ignoring case, so "CHECK.RET" is accepted.
            return path.EndsWith(".ret", true, null);
        }

        /// <inheritdoc />
        public override void ProcessFiles(List<string> filesList)
        {
            _csvReader.ProcessFiles(filesList);
        }
    }
}
