/*
 * Models a block of Size bytes starting at Address, into which incoming data spans are copied
 * where their addresses overlap. Copies land first in a private staging buffer and reach Content
 * only on a final copy, which then raises ContentChanged for subscribers such as parameters that
 * decode their values from it.
 */
using System;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.XmlModuleConfigurationsProvider
{
    public class XmlRegister : IRegister
    {
        public bool AddressUseHex { get; set; } = false;

        /// <summary>
        /// Staging buffer for partial copies; it is never cleared, so any bytes not covered since
        /// the last final copy keep their older values.
        /// </summary>
        private readonly byte[] tempContent;

        public XmlRegister(int address, bool use_hex, int size, ERegisterAccessMode accessMode)
        {
            Address = address;
            AddressUseHex = use_hex;
            Size = size;
            Content = new byte[Size];
            tempContent = new byte[Size];
            AccessMode = accessMode;
        }

        public int Address { get; set; }
        public int Size { get; set; }
        public byte[] Content { get; }
        public ERegisterAccessMode AccessMode { get; set; }

        /// <summary>
        /// Копируем рабочую область между регистрами (канал <=> регистр)
        /// </summary>
        /// <param name="sourceAddress">Адрес начала копируемой области</param>
        /// <param name="sourceData">Данные копируемой области</param>
        /// <param name="isFinalCopy">Нужно ли копировать прочитанную работу в основное хранилище</param>
        public void CopyToContent(int sourceAddress, byte[] sourceData, bool isFinalCopy)
        {
            // Returns without any change for null or empty data, or for a span that lies wholly
            // before or after the register.
            if (sourceData == null || sourceData.Length == 0 || sourceAddress + sourceData.Length < Address || sourceAddress >= Address + Size) return;

            // Найдём границы копирования
            int targetIndex = 0;
            int sourceIndex = 0;
            int count = 0;

            // Example: with Address 10 and Size 4 (bytes 10 to 13), data at 8 with length 4 gives
            // sourceIndex 2 and targetIndex 0, and the second branch gives count 2, so data[2] and
            // data[3] land in staging bytes 0 and 1.
            if (Address < sourceAddress)
                targetIndex = sourceAddress - Address;
            else if (Address > sourceAddress)
                sourceIndex = Address - sourceAddress;

            if (Address <= sourceAddress && sourceAddress + sourceData.Length <= Address + Size)
            {
                count = sourceData.Length;
            }
            else if (Address >= sourceAddress && sourceAddress + sourceData.Length <= Address + Size)
            {
                count = sourceAddress + sourceData.Length - Address;
            }
            else if (Address >= sourceAddress && sourceAddress + sourceData.Length > Address + Size)
            {
                count = Size;
            }
            else if (Address <= sourceAddress && sourceAddress + sourceData.Length > Address + Size)
            {
                count = Address + Size - sourceAddress;
            }

            Array.Copy(sourceData, sourceIndex, tempContent, targetIndex, count);

            if (!isFinalCopy) return;
        
            // The whole staging buffer is published, not only the span copied in this call.
            Array.Copy(tempContent, Content, tempContent.Length);
            OnContentChanged();
        }

        public event Action<IRegister> ContentChanged;

        private void OnContentChanged()
        {
            ContentChanged?.Invoke(this);
        }
    }
}
