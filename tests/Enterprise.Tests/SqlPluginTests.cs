/*
 * Tests two SQL Server plug-ins against TdsServer, which serves a SQLite file built from a script.
 * Settings builds the database, starts the server and writes a settings file whose connection
 * string points at it. Each test then seeds the start-time file, runs the plug-in, and checks the
 * cheques and the stored start time.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using SqlServerStub;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The SQL Server plug-ins against the TDS stand-in serving a SQLite file.
    /// </summary>
    public class SqlPluginTests
    {
        private static string Settings(HostRun run, string script)
        {
            var db = Path.Combine(Directory.CreateTempSubdirectory().FullName, "shop.db");
            using (var connection = new SqliteConnection("Data Source=" + db))
            {
                connection.Open();
                new SqliteCommand(script, connection).ExecuteNonQuery();
            }
            // Port 0 is passed, and server.Port then supplies the port used in the connection
            // string.
            var server = new TdsServer(db, 0);
            server.Start();
            var settings = Path.Combine(Path.GetDirectoryName(db), "settings.xml");
            File.WriteAllText(settings, "<Config><PollInterval>300</PollInterval><SqlCommandTimeout>30</SqlCommandTimeout>" +
                "<SqlConnectionString>Server=127.0.0.1," + server.Port + ";User ID=sa;Password=stub;Pooling=false</SqlConnectionString></Config>");
            return settings;
        }

        [Fact]
        public void DkPassesChequesAfterStartTimeOnceAndStoresNewStart()
        {
            var run = new HostRun();
            // Cheque 101 at 09:00 falls before this start and is not passed.
            run.File("data/start_data_time.txt", "14.12.2026 10:00:00\n");
            var settings = Settings(run, @"
create table Check_head(id_check bigint, oper_day datetime, date_check datetime, num_check nvarchar(20), summ_check decimal(18,2), summ_disc decimal(18,2),
  summ_buyer decimal(18,2), Id_cashier int, id_device int, state_check int, is_deleted int, direct_operation int);
create table Cashiers(Id_cashier int, CashierName nvarchar(100));
create table Devices(id_device int, name_device nvarchar(50));
create table Check_pos(id_check bigint, id_good int, quant float, summ_pos decimal(18,2), summ_disc decimal(18,2), price_disc decimal(18,2), summ_add decimal(18,2), is_deleted int);
create table Goods(id_good int, name_good nvarchar(100), articul nvarchar(50));
create table Good_classif(id_good int, id int);
create table Good_groups(id int, code int, GroupName nvarchar(100));
insert into Cashiers values (1, 'Anna');
insert into Devices values (1, 'KASSA-1');
insert into Goods values (10, 'Bread', 'A-10'), (11, 'Milk', 'A-11');
insert into Good_groups values (1, 1, 'Food'), (2, 5, 'Bakery');
insert into Good_classif values (10, 1), (10, 2), (11, 1);
insert into Check_head values (1, '2026-12-14 08:00:00', '2026-12-14 09:00:00', '101', 100, 0, 100, 1, 1, 1, 0, 1),
  (2, '2026-12-14 08:00:00', '2026-12-14 10:15:07', '102', 200, 20, 200, 1, 1, 1, 0, 1),
  (3, '2026-12-14 08:00:00', '2026-12-14 11:00:00', '103', 60.5, 0, 60.5, 1, 1, 1, 0, -1);
insert into Check_pos values (1, 11, 1, 100, 0, 0, 0, 0), (2, 10, 2, 150, 20, 0, 0, 0), (2, 11, 1, 50, 0, 0, 0, 0), (3, 11, 1, 60.5, 0, 0, 0, 0);");

            var cheques = run.Run(typeof(VelsaRo.Plugin.DKSQLInteractor.DKSQLPlugin).Assembly, settings, 2, "Ingnore repeated cheque").Json("cheque");
            Assert.Equal(new[] { "102", "103" }, cheques.Select(c => (string)c["ExtId"]));
            // Amount is summ_check less summ_disc: 200 - 20 = 180.
            Assert.Equal(180.0, (double)cheques[0]["Amount"]);
            // procspd is date_check minus oper_day: 10:15:07 - 08:00:00 = 2 h 15 min 7 s = 8107
            // seconds.
            Assert.Equal("8107", (string)cheques[0]["Attributes"].Single(a => (string)a["Name"] == "procspd")["Value"]);
            // Bread belongs to both Food and Bakery yet is expected as Bakery, while Milk is only
            // in Food.
            Assert.Equal("Bakery|Food", string.Join("|", cheques[0]["Positions"].Select(p => p["Category"])));
            // The first position is Bread: summ_pos 150 less summ_disc 20 = 130.
            Assert.Equal(130.0, (double)cheques[0]["Positions"][0]["Total"]);
            // direct_operation -1 gives a negative amount.
            Assert.Equal(-60.5, (double)cheques[1]["Amount"]);
            // The stored start is five minutes before 11:00:00, the time of the last passed
            // cheque.
            Assert.Equal("14.12.2026 10:55:00", File.ReadAllText(Path.Combine(run.Dir, "data", "start_data_time.txt")).Trim());
        }

        [Fact]
        public void DrugStoreFetchStopsAtIncompleteChequeAndReviseSendsMissingOne()
        {
            var run = new HostRun();
            run.File("data/start_data_time.txt", "11.01.2020 00:00:00\n");
            // Local 09:00 on 10.01 as Unix seconds, plus one. The revise line joins this with K1
            // and 11, and cheque 11 is not expected among the sent cheques.
            var passed = (long)Math.Round((new DateTime(2020, 1, 10, 9, 0, 0).ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds) + 1;
            var revise = run.File("data/revise_10.01.2020.txt", passed + "K111\n");
            // Cheque 21's rows add up to its SUM_CHEK (20.5 + 10 = 30.5), so it passes. Cheque
            // 22's rows give 40 against 99, so fetching stops there and 23 is never sent. Cheque
            // 12 comes afterwards from the revise step.
            var settings = Settings(run, @"
create table vguff(DT datetime, NKass nvarchar(10), NCHEK nvarchar(20), SUM_CHEK decimal(18,2), FIO nvarchar(100), KOL decimal(18,3),
  SUMMU decimal(18,2), DIFF_SUM decimal(18,2), NP nvarchar(100), pr_marg nvarchar(10));
insert into vguff values ('2020-01-10 09:00:00', 'K1', '11', 100, 'Anna', 1, 100, 0, 'Aspirin', 'M1'),
  ('2020-01-10 09:30:00', 'K1', '12', 50, 'Anna', 2, 55, -5, 'Bandage', 'M2'),
  ('2020-01-11 00:10:00', 'K1', '21', 30.5, 'Anna', 1, 20.5, 0, 'Iodine', 'M1'),
  ('2020-01-11 00:10:00', 'K1', '21', 30.5, 'Anna', 1, 10, 0, 'Cotton', 'M1'),
  ('2020-01-11 00:20:00', 'K1', '22', 99, 'Anna', 1, 40, 0, 'Plaster', 'M1'),
  ('2020-01-11 00:30:00', 'K1', '23', 10, 'Anna', 1, 10, 0, 'Gauze', 'M1');");

            var cheques = run.Run(typeof(VelsaRo.Plugin.DrugStoreSQLInteractor.ReviseDataStore).Assembly, settings, 2, "Delete file:").Json("cheque");
            Assert.Equal(new[] { "21", "12" }, cheques.Select(c => (string)c["ExtId"]));
            Assert.Equal("Iodine|Cotton", string.Join("|", cheques[0]["Positions"].Select(p => p["Name"])));
            Assert.Equal(50.0, (double)cheques[1]["Positions"][0]["Total"]);
            // The revise file is deleted once handled.
            Assert.False(File.Exists(revise));
            // The stored start is the time of cheque 21, the last complete cheque that was
            // fetched.
            Assert.Equal("11.01.2020 00:10:00", File.ReadAllText(Path.Combine(run.Dir, "data", "start_data_time.txt")).Trim());
        }
    }
}
