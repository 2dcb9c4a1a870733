/*
 * Builds a credit note from a stream and returns a string.
 */
using System.IO;

namespace Sage200_SDK_Orders
{
    public interface ICreditNote
    {
        string Create(StreamReader file, bool allowZeroStock);
    }
}
