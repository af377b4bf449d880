/*
 * Checks that InterfaceService.GetTypesAsync reports an accessory's capabilities. The private
 * classes build an accessory that is a manager, printer and pair device, whose printer service and
 * EFT object add their own interfaces and flags. The first test fixes the order of the result, and
 * the second shows that a plain object is rejected with an InvalidCastException.
 */
using System;
using System.Threading.Tasks;
using MelveDex.Domain;
using MelveDex.Domain.EFT;
using MelveDex.Domain.ExternalAccessoryManagement;
using Xunit;

namespace MelveDex.Core.Tests
{
    public class InterfaceServiceTests
    {
        private class PrinterService : ITextPrinting, IReprintLast
        {
        }

        /// <summary>
        /// TestEft supplies the flag properties set below; the extra interfaces add cancel and
        /// pre-auth support.
        /// </summary>
        private class PreAuthEft : TestEft, ICancel, IUpdatePreAuth
        {
        }

        private class Accessory : IEAManagement, IPrinter, IPair
        {
            /// <summary>
            /// Only two flags are set true, and only those two appear at the end of the expected
            /// list.
            /// </summary>
            public IEFT GetEFT() => new PreAuthEft { IsTipOnTerminal = true, IsInstallmentFromPED = true };

            public object GetPrinterService() => new PrinterService();
        }

        [Fact]
        public async Task GetTypesAsync_ListsInterfacesThenFlagsInOrder()
        {
            var types = await InterfaceService.GetTypesAsync(new Accessory());

            // Order expected: the accessory's interfaces with the printer service's right after
            // IPrinter, base IReprint before IReprintLast, then the EFT object's interfaces with
            // IPreAuth before IUpdatePreAuth, and last the flags that are true.
            Assert.Equal(new[]
            {
                InterfaceTypes.IEAManagement, InterfaceTypes.IPrinter, InterfaceTypes.ITextPrinting,
                InterfaceTypes.IReprint, InterfaceTypes.IReprintLast, InterfaceTypes.IPair, InterfaceTypes.ICancel,
                InterfaceTypes.IPreAuth, InterfaceTypes.IUpdatePreAuth, InterfaceTypes.IsTipOnTerminal,
                InterfaceTypes.IsInstallmentFromPED
            }, types);
        }

        [Fact]
        public async Task GetTypesAsync_ThrowsForAnObjectThatIsNoAccessory()
        {
            // An object with no accessory interfaces fails with InvalidCastException rather than
            // an empty list.
            await Assert.ThrowsAsync<InvalidCastException>(() => InterfaceService.GetTypesAsync(new object()));
        }
    }
}
