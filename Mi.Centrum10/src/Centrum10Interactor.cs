/*
 * Reads watched XML files and turns their records into cheques registered with the context. Each
 * file is deserialized as a purchases document. Records from files whose names start with
 * "purchase" go to the purchase queue, and records from files starting with "discounts" go to the
 * discount queue. A poller built with interval 1000 calls QueueKeeper.processQueue, which pairs
 * each purchase with its discounts and hands the pair to ChequeReader.ProcessCheque. The two
 * queues are the state shared between file handling and the poller, and both are synchronized
 * wrappers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using VelsaRo.SDK;
using VelsaRo.SDK.Cheque;
using VelsaRo.SDK.Mi.Context;
using VelsaRo.SDK.Mi.Descriptor;
using VelsaRo.SDK.Mi.PluginInterfaces;
using Mi.Centrum10.Models;
using Mi.Centrum10.Processing;
using SynthPosExtIdBuilder = VelsaRo.SDK.SynthPosExtIdBuilder;

namespace Mi.Centrum10
{
    public class Centrum10Interactor : BaseFileInteractor
    {
        Centrum10Descriptor _descriptor;
        IContext _ctx;

        Queue _purchaseQueue;
        Queue _discountsQueue;
        ChequeReader _chequeReader;

        QueueKeeper _queueKeeper;
        Poller _queueKeeperPoller;

        public Centrum10Interactor(IContext ctx, BaseDescriptor descriptor) : base(ctx, descriptor)
        {
            _descriptor = descriptor as Centrum10Descriptor;
            _ctx = ctx;

            _purchaseQueue = Queue.Synchronized(new Queue());
            _discountsQueue = Queue.Synchronized(new Queue());

            // Every cheque is registered with the arguments true and 0. The boolean this returns
            // reaches ChequeReader, which does not use it.
            _chequeReader = new ChequeReader(_descriptor, c => _ctx.Register.Cheque(c, true, 0));

            _queueKeeper = new QueueKeeper(_descriptor, _purchaseQueue, _discountsQueue, _chequeReader.ProcessCheque);
            _queueKeeperPoller = new Poller(1000, _queueKeeper.processQueue);
        }

        /// <summary>
        /// Built once and reused for every file; it expects a purchases root element.
        /// </summary>
        static readonly XmlSerializer Deserializer = new XmlSerializer(typeof(PurchasesModel));

        public override void ProcessFiles(List<string> filesList)
        {
            foreach (string file in filesList)
            {
                try
                {
                    string filename = Path.GetFileName(file);

                    // A zero-length file is not parsed; it is logged and still finished below.
                    if (new FileInfo(file).Length > 0)
                    {
                        PurchasesModel pm = XmlDeserializeFromString(File.ReadAllText(file));

                        // The prefix match ignores case, so "Purchase_1.xml" matches. The culture
                        // argument is null, so the current culture is used.
                        if (filename.StartsWith("purchase", true, null))
                        {
                            foreach (PurchaseModel purchase in pm.Purchases)
                            {
                                _purchaseQueue.Enqueue(purchase);
                            }
                        }
                        else if (filename.StartsWith("discounts", true, null) && _descriptor.WaitForDiscountTimeout > 0)
                        {
                            // When WaitForDiscountTimeout is zero or less, discount files are not
                            // queued and fall through to the warning below, so purchases go out
                            // without discounts once cleanup expires them.
                            foreach (PurchaseModel discount in pm.Purchases)
                            {
                                _discountsQueue.Enqueue(discount);
                            }
                        }
                        else
                        {
                            _ctx.Log.Warn(this, "file is not a purchases nor discounts: " + filename);
                        }
                    }
                    else
                    {
                        _ctx.Log.Warn(this, "Empty input file " + filename + ", discarding...");
                    }


                    // Reached for empty and unrecognised files as well, so each file is finished
                    // once; a file that throws is left in place and the next one goes on.
                    FinishFileProcessing(file);
                }
                catch (Exception e)
                {
                    _ctx.Log.Error(this, "Error while processing file " + file, e);
                }
            }
        }

        public override bool Start()
        {
            _queueKeeperPoller.Start();

            return base.Start();
        }

        public override bool Stop()
        {
            _queueKeeperPoller.Stop();

            return base.Stop();
        }

        /// <summary>
        /// Accepts paths ending in .xml in any letter case.
        /// </summary>
        public override bool WatchFilter(string path)
        {
            return path.EndsWith(".xml", true, null);
        }

        /// <summary>
        /// Malformed XML throws here; ProcessFiles catches it for that file only and leaves the
        /// file unfinished.
        /// </summary>
        private PurchasesModel XmlDeserializeFromString(string objectData)
        {
            using (var reader = new StringReader(objectData))
            {
                return Deserializer.Deserialize(reader) as PurchasesModel;
            }
        }
    }
}
