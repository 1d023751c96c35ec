namespace ADSyncService.Configuration
{
    using System;

    /// <summary>
    /// Статистика для трейсинга
    /// </summary>
    public class Statistics : ICloneable
    {
        /// <summary>
        /// Общее кол-во вызовов
        /// </summary>
        public int CallCount;

        /// <summary>
        /// Кол-во повторных вызовов
        /// </summary>
        public int RetryCount;

        /// <summary>
        /// Кол-во ошибок
        /// </summary>
        public int ErrorCount;

        /// <summary>
        /// Дата начала сбора статистики
        /// </summary>
        public DateTime StartDate;

        /// <summary>
        /// Клонирует объект (копирует значения членов)
        /// </summary>
        /// <returns>Клон объекта</returns>
        public object Clone()
        {
            // Every field is a value type, so this copy shares no state with the source and later
            // counter changes do not affect it.
            return new Statistics { CallCount = this.CallCount, RetryCount = this.RetryCount, ErrorCount = this.ErrorCount, StartDate = this.StartDate };
        }
    }
}
