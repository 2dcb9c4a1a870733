/*
 * Kinds of document an import run can create.
 */
namespace Sage200_SDK_Orders
{
    public enum FileType
    {
        Order,
        Quote,
        CreditNote
    }
}
