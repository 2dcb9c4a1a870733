/*
 * Help, file import and company listing, with output optionally written to a rich text box.
 */
using System.Windows.Forms;

namespace Sage200_SDK_Orders
{
    public interface IHelpers
    {
        void ShowHelp();

        void ImportFiles(FileType filetype, System.Windows.Forms.RichTextBox display = null);

        void ListCompanies(System.Windows.Forms.RichTextBox display = null);


    }
}
