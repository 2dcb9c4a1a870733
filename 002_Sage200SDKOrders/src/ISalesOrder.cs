/*
 * Builds a sales order from a stream with optional flags and returns a string.
 */
using System.IO;

namespace Sage200_SDK_Orders
{
    public interface ISalesOrder
    {
        string Create(StreamReader file, bool allowZeroStock, bool drarenoCustomDev = false,
            bool overrideCreditHolds = false);
    }
}
