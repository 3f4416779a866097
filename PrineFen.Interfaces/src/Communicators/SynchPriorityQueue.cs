namespace PrineFen.Interfaces.Communicators
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// приоритетная очередь
    /// </summary>
    public class SynchPriorityQueue<T>
        where T : IComparable<T>
    {
        #region Поля        
        /// <summary>
        /// Список типа T
        /// </summary>
        private readonly List<T> list;

        /// <summary>
        /// Локер
        /// ,при заходе в очередь для поиска значения, локер закрывается 
        /// (так чтоб другие потоки не влезали, пока не будет найдено или не будет выполнен метод)
        /// </summary>
        private readonly object locker;
        #endregion

        #region Конструктор

        /// <summary>
        /// Создает приоритетную очередь и присваевает значения полям
        /// </summary>
        public SynchPriorityQueue()
        {
            this.list = new List<T>();
            this.locker = new object();
        }
        #endregion
        
        #region Свойства

        /// <summary>
        /// Количество в коллекции типа Т
        /// </summary>
        public int Count
        {
            get
            {
                return this.list.Count;
            }
        }

        #endregion

        /// <summary>
        /// Добавление элемент, в нужное место очереди(в зависимости от приоритета)
        /// </summary>
        /// <param name="element"> значение </param>
        public void Enqueue(T element)
        {
            lock (this.locker)
            {
                int i = this.list.FindIndex(new PrecedenceOrder(element).ComparePriority);
                if (i == -1)
                {
                    this.list.Add(element);
                }
                else
                {
                    this.list.Insert(i, element);
                }
            }
        }

        /// <summary>
        /// возвращает верхний элемент очереди, без удаления его из очереди
        /// </summary>
        public T Peek()
        {
            T item = default(T);
            lock (locker)
            {
                if (this.list.Count > 0)
                {
                    item = this.list[0];
                }
            }

            return item;
        }

        /// <summary>
        /// Возвращает верхний элемент очереди и удаляет его
        /// </summary>
        public T Dequeue()
        {
            T item = default(T);
            lock (locker)
            {
                if (this.list.Count > 0)
                {
                    item = this.list[0];
                    this.list.RemoveAt(0);
                }
            }

            return item;
        }

        /// <summary>
        /// Очищает очередь
        /// </summary>
        public void Clear()
        {
            lock (locker)
            {
                this.list.Clear();
            }
        }

        protected class PrecedenceOrder
        {
            #region Поля
            private readonly T mElement;
            #endregion

            #region Конструкторы
            public PrecedenceOrder(T element)
            {
                mElement = element;
            }
            #endregion

            #region Методы
            public bool ComparePriority(T element)
            {
                return mElement.CompareTo(element) < 0;
            }
            #endregion
        }
    }
}
