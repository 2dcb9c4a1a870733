/*
 * Builds a quotation from a stream and returns a string.
 */
using System.IO;

namespace Sage200_SDK_Orders
{
    public interface IQuotation
    {
        string Create(StreamReader file);
    }
}
