using System;
using SeoToolsConnectorApi.Client;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Xml;


namespace SeoTools.Connectors.Wizard.UI
{
    /// <summary>
    /// Обрабатывает исключения, перехваченные при работе кнопок Ribbon
    /// Все предвиденные исключения показываются в интерфейсе 
    /// Неизвестные исключения при подключённом отладчике не обрабатываются
    /// </summary>
    public static class WizardErrorHandler
    {
        /// <summary>
        /// Обрабатывает исключение
        /// </summary>
        /// <param name="ex">Перехваченное исключение</param>
        /// <returns><see langword="true"/> - если исключение показано пользователю. <br/>
        /// <see langword="false"/> - если неизвестное исключение и подключён отладчик</returns>
        public static bool Handle(Exception ex)
        {
            // Wrapper exceptions are classified by their InnerException. A known wrapper with any
            // other inner cause falls through to the generic message.
            switch (ex)
            {
                case ConnectorApiException _ when ex.InnerException is ApiException
                                                  || ex.InnerException is HttpRequestException
                                                  || ex.InnerException is WebException
                                                  || ex.InnerException is IOException:
                    SeoToolsUtils.ShowError("Мастер коннекторов", "Не удалось связаться с сервером коннекторов.", ex, null, true);
                    return true;
                case WizardStorageException _ when ex.InnerException is IOException
                                                   || ex.InnerException is UnauthorizedAccessException
                                                   || ex.InnerException is SecurityException:
                    SeoToolsUtils.ShowError("Хранилище коннекторов", "Нет доступа к файлам установленных пакетов.", ex, null, true);
                    return true;
                case WizardStorageException _ when ex.InnerException is XmlException:
                    SeoToolsUtils.ShowError("Мастер коннекторов", "Не удалось прочитать данные установленных пакетов.", ex, null, true);
                    return true;
            }

            // While a debugger is attached, unknown exceptions are left to the caller by returning
            // false.
            if (Debugger.IsAttached)
                return false;

            // Outside a debugger every exception is shown, so false is returned only when a
            // debugger is attached.
            SeoToolsUtils.ShowError("Мастер коннекторов", "Произошла непредвиденная ошибка.", ex, null, true);
            return true;
        }
    }
}
