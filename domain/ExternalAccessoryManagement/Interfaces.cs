/*
 * Declares accessory capabilities: IEAManagement hands out the payment terminal as an IEFT,
 * IPrinter and ILineItems hand out their services as untyped objects, and the remaining interfaces
 * are empty markers. IReprintLast and IReprintReceipt extend IReprint, so either one also implies
 * IReprint.
 */
using MelveDex.Domain.EFT;

namespace MelveDex.Domain.ExternalAccessoryManagement
{
    public interface IEAManagement
    {
        IEFT GetEFT();
    }

    public interface IPrinter
    {
        /// <summary>
        /// Returns object, so callers must test or cast it for the printing interfaces it
        /// implements; the interface-listing test lists those interfaces right after IPrinter.
        /// </summary>
        object GetPrinterService();
    }

    public interface ILineItems
    {
        object GetLineItemsService();
    }

    public interface IBarcodeReader
    {
    }

    public interface IBitmapPrinting
    {
    }

    public interface ILineFeedPrinting
    {
    }

    public interface IPrinterFontHandle
    {
    }

    public interface IReceiptPrinting
    {
    }

    public interface ITextPrinting
    {
    }

    public interface IReprint
    {
    }

    public interface IReprintLast : IReprint
    {
    }

    public interface IReprintReceipt : IReprint
    {
    }

    public interface IExternalConfiguration
    {
    }

    public interface ILineItemsManagement
    {
    }

    public interface ILineItemsDisplay
    {
    }

    public interface IPair
    {
    }

    public interface IPairOnPOS
    {
    }

    public interface IPairOnTerminal
    {
    }

    public interface IMobile
    {
    }

    public interface IProperties
    {
    }

    public interface IReader
    {
    }

    public interface ICaptureCustomerData
    {
    }
}
