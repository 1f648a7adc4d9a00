namespace Brivanex.Internet
{
	/// <summary>
	/// Реализует базовый функционал для обосления событий при обновлении
	/// загрузки данных.
	/// </summary>
	public class SoftwareUpdateEventArgs
	{
		public SoftwareUpdateEventArgs()
		{
		}

		/// <summary>
		/// Both byte counts start at zero; int caps them at int.MaxValue.
		/// </summary>
		public int bytesReadSoFar = 0;
		public int totalDownloadSize = 0;
	}
}
