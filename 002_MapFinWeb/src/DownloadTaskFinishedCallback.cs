/*
 * Callback contract that hands a finished TileDownloadTask back to its listener.
 */
namespace MapFinWeb
{
	public interface DownloadTaskFinishedCallback
	{
		void handleDownload(TileDownloadTask task);
	}
}
