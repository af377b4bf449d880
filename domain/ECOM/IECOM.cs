/*
 * Declares IECOM, an interface with no members, so implementing it only marks a type.
 */
namespace MelveDex.Domain.ECOM
{
    public interface IECOM
    {
    }
}
