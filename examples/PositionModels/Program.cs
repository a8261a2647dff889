using System;
using System.IO;
using VelsaRo.Plugin.SuperMagCsvReader;
using VelsaRo.SDK.Mi.Context.Mok;
using Shtrih = VelsaRo.Plugin.ShtrihMiniposInteractor.Models;
using Viki = VelsaRo.Plugin.VIKIInteractor.Models;
using SuperMag = VelsaRo.Plugin.SuperMagCsvReader.Models;

namespace PositionModelsExample
{
    /// <summary>
    /// Builds the position models of the two till logs (015, 018) and the SuperMag row (017) from
    /// sample records and prints them.
    /// </summary>
    public static class Program
    {
        // Fields: 7 code, 10 quantity, 11 sum before discounts; from 14 fields on also 15 sum after
        // discounts, 17 name, 18 barcode.
        private const string LongRecord = "1;14.12.2026;10:15:00;1;3;11;1;1001;0;0;2;181;0;0;0;171;0;Хлеб;4600000000011";
        private const string ShortRecord = "2;14.12.2026;10:16:00;1;3;12;1;1002;0;0;1;60.25;0";
        // SuperMag columns (1-based): 5 position, 8 goods, 11 quantity, 14 sum, 16 seller id.
        private const string SuperMagRow = "5,2,x,77,1,14/12/2026,1015,Хлеб,x,x,2,x,x,90.5,x,12S,12C,x,1";

        public static void Main()
        {
            foreach (var record in new[] { LongRecord, ShortRecord })
            {
                var add = new Shtrih.TransactionAddPosition(new Shtrih.TransactionModel(record.Split(';')));
                Console.WriteLine("ShtrihMinipos add: {0} | {1} | {2} | {3} | {4} | {5}", add.Code, add.Name, add.Barcode, add.Amount, add.RawSum, add.CleanSum);
                var delete = new Viki.TransactionDeletePosition(new Viki.TransactionModel(record.Split(';')));
                Console.WriteLine("VIKI delete: {0} | {1} | {2} | {3} | {4} | {5}", delete.Code, delete.Name, delete.Barcode, delete.Amount, delete.RawSum, delete.CleanSum);
            }

            var map = Path.Combine(Path.GetTempPath(), "sellermap.csv");
            File.WriteAllText(map, "12S;Петров Пётр\n");
            InternalInteractorContext.Instance = new InternalInteractorContext(map, new MokLogger());
            var position = new SuperMag.SuperMagPositionModel(SuperMagRow.Split(','));
            Console.WriteLine("SuperMag position: {0} | {1} | {2} | {3} | {4}", position.PosNo, position.Name, position.Quantity, position.TotalRub, position.Seller);
        }
    }
}
