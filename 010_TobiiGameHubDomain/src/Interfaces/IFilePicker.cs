/*
 * File dialogs for saving under a name and extension, or selecting a file through a filter.
 */
namespace Tobii.GameHub.Domain.Interfaces
{
    public interface IFilePicker
    {
        FileDialogResult SaveFile(string fileName, string defaultExtension);
        FileDialogResult SelectFile(string filter);
    }
}
