/*
 * Resolves a local file path for a given file name.
 */
namespace talreZa.Mobile.App.Common;

public interface IFileHelper
{
    string GetLocalFilePath(string filename);
}
