using System;
using System.Text;

namespace PrineFen.Communicators.CommunicatorBase
{
    /// <summary>
    /// Результат парсинга ответа на запрос
    /// </summary>
    public class ParseResult
    {
        /// <summary>
        /// Сообщение об ошибке (если State == EParseResultState.IsErrorAndRequiredRepeat)
        /// </summary>
        public string ErrorMessage { get; set; }
        
        /// <summary>
        /// Запрос, на основе которого был составлен этот ответ
        /// мб null в случае если запроса не было
        /// </summary>
        public byte[] RequestData { get; set; }

        /// <summary>
        /// Ответ
        /// мб null в случае если запрос кончился ошибкой
        /// </summary>
        public byte[] ResponseData { get; set; }

        /// <summary>
        /// Является ли пакет тестовым запросом связи
        /// </summary>
        public bool IsTestRequest { get; set; }

        /// <summary>
        /// Данные полученные после запроса на чтение (например, RTU3 на чтение вернет данные запроса)
        /// мб null если запрос не на чтение
        /// </summary>
        public byte[] ReadData { get; set; }

        /// <summary>
        /// Состояние парсинга запроса
        /// </summary>
        public EParseResultState State { get; set; }

        /// <summary>
        /// Признак того, что ответ обработан успешно.
        /// </summary>
        public bool IsSuccess
        {
            get { return State == EParseResultState.IsSuccess; }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();

            switch (State)
            {
                case EParseResultState.IsSuccess:
                    sb.Append("Successful!");
                    break;

                case EParseResultState.IsErrorAndRequiredRepeat:
                    sb.Append(ErrorMessage);
                    break;
            }

            if (RequestData != null)
            {
                sb.AppendLine();
                sb.Append("   Request: " + BitConverter.ToString(RequestData));
            }

            if (ResponseData == null)
            {
                return sb.ToString();
            }
            
            sb.AppendLine();
            sb.Append("   Response: " + BitConverter.ToString(ResponseData));

            return sb.ToString();
        }

        /// <summary>
        /// Состояние парсинга ответа на запрос
        /// </summary>
        public enum EParseResultState
        {
            /// <summary>
            /// Ответ обработан; Все данные ответа верно
            /// </summary>
            IsSuccess,

            /// <summary>
            /// Ответ обработан; На запрос вернулся ответ с ошибкой
            /// </summary>
            IsErrorAndRequiredRepeat
        }
    }
}
