namespace PrineFen.Interfaces.Configurations
{
    using System;

    /// <summary>
    /// Обертка для регистров 
    /// </summary>
    public interface IRegister
    {
        /// <summary>
        /// Событие, генерируемое при изменении контента регистра
        /// Аргументы: экземпляр регистра, который сгенерировал событие
        /// </summary>
        event Action<IRegister> ContentChanged;

        /// <summary>
        /// Физический адрес регистра (тот, который указывается для записи/чтения из устройства)
        /// </summary>
        int Address { get; }

        /// <summary>
        /// В каком формате отображать адрес регистра
        /// </summary>
        bool AddressUseHex { get; set; }

        /// <summary>
        /// Размер данных в байтах
        /// </summary>
        int Size { get; }

        /// <summary>
        /// Данные, считанные из устройства при выполнении команды Read
        /// </summary>
        byte[] Content { get; }

        /// <summary>
        /// Права доступа к регистру
        /// </summary>
        ERegisterAccessMode AccessMode { get; }

        void CopyToContent(int sourceAddress, byte[] sourceData, bool isFinalCopy);
    }
}
