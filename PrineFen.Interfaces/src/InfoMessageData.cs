namespace PrineFen.Interfaces
{
    /// <summary>
    /// Модель данных для оповещений
    /// </summary>
    public class InfoMessageData
    {
        /// <param name="message">Сообщение</param>
        /// <param name="messageType">Тип оповещения</param>
        /// <param name="delayType"> Тип задержки отображения</param>
        public InfoMessageData(string message, EInfoMessageType messageType = EInfoMessageType.Error, EDelayType delayType = EDelayType.Short)
        {
            Message = message;
            MessageType = messageType;
            switch (delayType)
            {
                case EDelayType.Short:
                    DelayTimeMs = 3000;
                    break;

                case EDelayType.Medium:
                    DelayTimeMs = 5000;
                    break;

                case EDelayType.Long:
                    DelayTimeMs = 7000;
                    break;

                default:
                    DelayTimeMs = 3000;
                    break;
            }
        }

        /// <summary>
        /// Сообщение
        /// </summary>
        public string Message { get; }


        /// <summary>
        /// Время отображения
        /// </summary>
        public ushort DelayTimeMs { get;}


        /// <summary>
        /// Тип оповещения
        /// </summary>
        public EInfoMessageType MessageType { get;}
    }
}
