using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace Brivanex.Internet
{
	/// <summary>
	/// Класс обеспечивает функционал проверки наличия и загрузки обновлений программных
	/// комплексов по интернет-каналу связи.
	/// </summary>
	public class SoftwareUpdate
	{	
		public delegate void DownloadData(object sender, SoftwareUpdateEventArgs e);
		public event DownloadData OnDownloadData;

		string _applicationXmlUrl = null;
		string _proxyServer = null;
		string _proxyPort = null;
		string _proxyUser = null;
		string _proxyPassword = null;
		string _proxyDomain = null;
		string xml = null;
		WebProxy _webProxy = null;
		WebClient _wc = new WebClient();
		NetworkCredential _credential = null;
		ArrayList filesToUnzip = null;		
		
		/// <summary>
		/// Конструктор класса.
		/// </summary>
		/// <param name="applicationXmlUrl">URL где находится XML описывающий доступные обновлении</param>
		/// <param name="proxyServer">Адрес прокси-сервера (Если не указан, то null)</param>
		/// <param name="proxyPort">Порт прокси-сервера (Если не указан, то null)</param>
		/// <param name="proxyUser">Пользователь прокси-сервера (Если не указан, то null)</param>
		/// <param name="proxyPassword">Пароль пользователя прокси-сервера (Если не указан, то null)</param>
		/// <param name="proxyDomain">Домен прокси-сервера (Если не указан, то null)</param>
		public SoftwareUpdate(string applicationXmlUrl, 
			string proxyServer, 
			string proxyPort, 
			string proxyUser, 
			string proxyPassword,
			string proxyDomain)
		{			
			_applicationXmlUrl = applicationXmlUrl;
			_proxyServer = proxyServer;
			_proxyPort = proxyPort;
			_proxyUser = proxyUser;
			_proxyPassword = proxyPassword;
			_proxyDomain = proxyDomain;

            #region Переопределяем глобальный прокси если таков указан

			if(!string.IsNullOrEmpty(proxyServer))
			{				
				_credential = new NetworkCredential(proxyUser,proxyPassword, proxyDomain);
				_webProxy = new WebProxy(proxyServer,int.Parse(proxyPort));
				_webProxy.Credentials = _credential;
				GlobalProxySelection.Select = _webProxy;				
			}
            #endregion

            #region Стандартное скачивание файла с описанием обновлений


			byte[] buffer = _wc.DownloadData(SecureUrl(applicationXmlUrl));
			xml = new StreamReader(new MemoryStream(buffer)).ReadToEnd();
            #endregion

			filesToUnzip = new ArrayList();
		}
		/// <summary>
		/// Метод выполняет проверку наличия обновлений для приложения
		/// </summary>
		/// <param name="applicationId">Идентификатор приложения</param>
		/// <param name="buildNumber">Номер сборки приложения</param>
		/// <param name="updatesFound">Количество найденных обновлений</param>
		/// <param name="downloadUrls">Ссылки на файлы обновлений</param>
		/// <returns>True - обновления доступны, False - обновления отсутствуют</returns>
		public bool IsNewVersionAvailable(string applicationId, 
			string buildNumber, out int updatesFound, out string[] downloadUrls)
		{		
			updatesFound = 0;
			downloadUrls = null;
			ArrayList list = new ArrayList();

			try
			{
				if(xml!=null)
				{
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(xml);
					
					// Выбираем сведения об описанном приложении
					XmlNode pnode = null;
					foreach(XmlNode app in doc.SelectNodes("/software/application"))
					{
						XmlAttribute idAttr = app.Attributes["id"];
						if(idAttr!=null && idAttr.Value==applicationId)
						{
							pnode = app;
							break;
						}
					}

					if(pnode!=null)
					{
	
						XmlNodeList nlist = pnode.SelectNodes("release");

						foreach(XmlNode n in nlist)
						{
							// Получаем строку с номером сборки
							string lastBuildNumberStr = n.Attributes["build"].InnerText;

							if(new Version(lastBuildNumberStr)>new Version(buildNumber))
							{
								updatesFound++;
								list.Add(n.Attributes["download"].InnerText);
							}
						}
					}
				}

				if(updatesFound>0)	
					downloadUrls = (string[])list.ToArray(typeof(string));
				
				return  updatesFound > 0 ;
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
				return false;
			}
		}
		/// <summary>
		/// Скачивает файл обновления с указанного адреса и сохраняет его в папку документов
		/// пользователя под уникальным именем.
		/// </summary>
		/// <param name="url">Ссылка на скачиваемый файл</param>
		/// <returns>True - операция прошла успешно</returns>
		public bool Download(string url)
		{	
			Stream stream = null;
			FileStream outStream = null;
			WebResponse response = null;
			try
			{
				stream = _wc.OpenRead(SecureUrl(url));

				string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				path = path+"\\"+Guid.NewGuid()+".zip";
				outStream = new FileStream(path, FileMode.CreateNew,FileAccess.Write);

				byte[] buffer = new byte[1024];
				int bytesSize = 0;
				int downloadedBytes = 0;

				WebRequest request = WebRequest.Create(url);
				response = request.GetResponse();

				SoftwareUpdateEventArgs downloadEventArgs = new SoftwareUpdateEventArgs();
				downloadEventArgs.totalDownloadSize = Convert.ToInt32( response.ContentLength );

				while((bytesSize = stream.Read(buffer,0,buffer.Length))!=0)
				{
					downloadedBytes += bytesSize;
					outStream.Write(buffer,0,bytesSize);
					outStream.Flush();

					if(OnDownloadData!=null)
					{	
						downloadEventArgs.bytesReadSoFar = downloadedBytes;
						OnDownloadData(this, downloadEventArgs);
					}
				}
				
				outStream.Close();			
				stream.Close();

				if(File.Exists(path))
					filesToUnzip.Add(path);
				
				response.Close();
				return true;
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				if(outStream!=null)
					outStream.Close();
				if(stream!=null)
					stream.Close();
				if(response!=null)
					response.Close();
			}
		}

		/// <summary>
		/// Описание и файлы обновлений принимаются только по HTTPS: сервер подтверждает себя
		/// сертификатом, и подменить их в пути нельзя.
		/// </summary>
		/// <param name="url">Адрес описания или файла обновления</param>
		/// <returns>Тот же адрес</returns>
		private static string SecureUrl(string url)
		{
			if(new Uri(url).Scheme!=Uri.UriSchemeHttps)
				throw new WebException("Updates are accepted over HTTPS only: "+url);
			return url;
		}

		/// <summary>
		/// Метод запускает программу обновления, передавая ей путь приложения и скачанные
		/// файлы, и завершает приложение
		/// </summary>
		public void ApplyUpdates(string updaterPath)
		{
			string mainProcessName = Application.ExecutablePath;
			StringBuilder args = new StringBuilder();
			args.Append("\""+mainProcessName+"\" ");

			foreach(string file in filesToUnzip)
			{
				args.Append("\""+file+"\" ");
			}
		
			if(File.Exists( updaterPath ))
			{	
				ProcessStartInfo psi = new ProcessStartInfo(updaterPath,args.ToString().Substring(0,args.ToString().Length-1));
				System.Diagnostics.Process.Start(psi);
			}
			
			Application.Exit();
		}

		/// <summary>
		/// Метод выполняет установку обновлений, накладывая обновленные файлы на текущие
		/// файлы приложения
		/// </summary>
		public void ApplyEngineUpdates(string updaterPath)
		{
			string mainPath = new FileInfo(updaterPath).DirectoryName;			
			
			foreach(string file in filesToUnzip)
			{
				FastZip zip = new FastZip();
				zip.ExtractZip(file,mainPath,"");				

				if(File.Exists(file))
				{
					File.Delete(file);
				}
			}
		}

        /// <summary>
        /// Метод определяет текущую версию сборки приложения
        /// </summary>
        /// <param name="filename">Полное имя файла</param>
        /// <returns>Владеет значением: Version</returns>
		public string GetAssemblyFileVersion(string filename)
		{				
			AssemblyName an = AssemblyName.GetAssemblyName(filename);
			return an.Version.ToString();
		}
	}
}
