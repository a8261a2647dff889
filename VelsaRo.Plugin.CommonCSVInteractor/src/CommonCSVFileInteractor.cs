/*
 * Processes batches of watched *.csv files. For each file it reads the rows with CSVReader and
 * groups them into cheques with ChequeBuilder, which passes each cheque to
 * RegisterChequeWithLocalTs. A file is completed only when it is too short or yields at least one
 * cheque. A failure in one file is logged and does not stop the others.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VelsaRo.SDK.Interactor.Files;

namespace VelsaRo.Plugin.CommonCSVInteractor
{
    internal class CommonCSVFileInteractor : BaseFileInteractor
    {
        #region Overrides of BaseInteractor

        public override string GetInteractorName()
        {
            return "CommonCSVInteractor";
        }

        public override void ProcessFiles(List<BaseChequeFileInfo> filesList)
        {
            // Applies the configured limit to the shared duplicate queue at the start of every
            // batch.
            ChequeFilter.QueueSize = ((PluginConfig) Plugin.Ctx.RegistrationService.GetConfig<PluginConfig>()).ProcessedChequeLimit;
            var reader = new CSVReader();
            var builder = new ChequeBuilder(RegisterChequeWithLocalTs);
            foreach (var fileInfo in filesList)
            {
                try
                {
                    // Files under 19 bytes go to the same completion call that successful files
                    // use, without being parsed.
                    if (new FileInfo(fileInfo.Path).Length < 19)
                    {
                        Plugin.Ctx.Log.ErrorFormat(this, "file {0}, is too short to contain a cheque, deleting", fileInfo.Path);
                        Plugin.Ctx.Helper.CompleteChequeProcessing(fileInfo.Path);
                        continue;
                    }
                    var cheques = reader.Read(fileInfo.Path);

                    // A file with zero cheques is left uncompleted, so it is not passed to
                    // completion.
                    if (builder.Build(cheques) > 0)
                    {
                        Plugin.Ctx.Helper.CompleteChequeProcessing(fileInfo.Path);
                    }
                    else
                    {
                        Plugin.Ctx.Log.ErrorFormat(this, "file {0}, contains 0 cheques, ignored", fileInfo.Path);
                    }
                }
                catch (Exception e)
                {
                    // An exception here leaves the file uncompleted, and the loop moves on to the
                    // next file.
                    Plugin.Ctx.Log.ErrorFormat(this,
                        "Exception while process file {0}, exception is {1} \n {2}", fileInfo.Path, e.Message,
                        e.StackTrace);
                }
            }
        }

        #endregion

        #region Overrides of BaseFileInteractor

        public override string GetWatchFilter()
        {
            return "*.csv";
        }

        public override bool GetLocalTsConvert()
        {
            return true;
        }

        #endregion
    }
}
