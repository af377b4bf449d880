using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using MelveDex.Core;
using MelveDex.Domain;
using MelveDex.Domain.EFT;
using Stubs.Terminal;

namespace MelveDex.Example
{
    /// <summary>
    /// Checks an amount and a currency, sends them in one framed request to the terminal stand-in
    /// and prints a short receipt. Usage: dotnet run --project example -- 12.50 NOK
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Width in characters that AlignLineAndCreateLine fills for the TOTAL line.
        /// </summary>
        private const int ReceiptWidth = 24;

        private sealed class ConsoleLogService : ILogService
        {
            public void Log(DateTime dateTime, LoggingLevel loggingLevel, string message)
            {
                Console.WriteLine($"{dateTime:HH:mm:ss} {loggingLevel}: {message}");
            }
        }

        public static async Task<int> Main(string[] args)
        {
            // Exactly two arguments are needed, the amount then the currency code.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: dotnet run --project example -- <amount> <currency>");
                return 1;
            }

            var logger = new Logger();
            logger.SetLogService(new ConsoleLogService());

            // An unparseable amount becomes 0, which ValidateIsMissing then rejects, so a bad
            // number is reported through the same path as a missing one.
            var amount = AmountService.ParseAmount(args[0]);
            try
            {
                AmountService.ValidateIsMissing(ParamName.TotalAmount, amount);
                // Both checks throw EFTArgumentException; per the tests 42949671.99 still passes
                // the upper limit and 42949672 does not.
                AmountService.ValidateAmountExceedingUIntValue(ParamName.TotalAmount, amount);
            }
            catch (EFTArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            var currency = CurrencyCodeService.Instance.GetCurrencyCode(args[1]);
            if (currency == CurrencyCode.UNDEFINED)
            {
                Console.Error.WriteLine($"Unknown currency code: {args[1]}");
                return 1;
            }

            // Invariant culture keeps a dot as the decimal separator on any machine, so the frame
            // and the LRC sent to the terminal do not change with locale.
            var amountText = amount.ToString("0.00", CultureInfo.InvariantCulture);
            logger.Log(LoggingLevel.Trace, $"Purchase of {amountText} {currency}");

            using (var terminal = new TerminalStandIn(0))
            {
                var client = new MelveDexTcpClient(5, logger, "terminal");
                await client.Connect(IPAddress.Loopback.ToString(), terminal.Port);

                // Frame layout is STX, amount, FS, currency name, ETX, and the LRC computed over
                // it is appended as the last character.
                var frame = ControlCharacter.STX + amountText + ControlCharacter.FS + currency + ControlCharacter.ETX;
                var answer = await client.SendAndReceive(frame + ControlCharacter.CalculateLRC(frame));
                Console.WriteLine(answer == ControlCharacter.ACK.ToString() ? "Terminal answered ACK" : "Terminal answered NAK");

                await client.Close();
            }

            // Starting from null lets CreateLine create the receipt; receiptLog gathers the text
            // of each line.
            Receipt receipt = null;
            var receiptLog = string.Empty;
            ReceiptService.CreateLine("PURCHASE", TextWeight.Bold, ref receipt, ref receiptLog);
            // For 12.50 NOK, "TOTAL" (5) and "NOK 12.50" (9) leave 10 spaces to fill 24 columns.
            receipt = ReceiptService.AlignLineAndCreateLine("TOTAL", $"{currency} {amountText}", ReceiptWidth, receipt,
                ref receiptLog);
            foreach (var line in receipt.Lines)
                Console.WriteLine(line.Line);

            return 0;
        }
    }
}
