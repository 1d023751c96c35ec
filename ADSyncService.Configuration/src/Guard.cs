namespace ADSyncService.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    /// <summary>
    /// Методы для проверки аргументов
    /// </summary>
    public static class Guard
    {
        /// <summary>
        /// Проверяет, что объект не пустой
        /// </summary>
        /// <param name="argumentValue">Объект</param>
        /// <param name="argumentName">Имя объекта</param>
        /// <exception cref="System.ArgumentException">Объект пустой</exception>
        [DebuggerStepThrough]
        public static void ArgumentNotNull(object argumentValue, string argumentName)
        {
            // Throws ArgumentNullException, which derives from ArgumentException, so callers
            // catching ArgumentException also catch this.
            if (argumentValue == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        /// <summary>
        /// Проверяет, что объект не пустой и содержит элементы
        /// </summary>
        /// <typeparam name="T">Тип элемента последовательности</typeparam>
        /// <param name="argumentValue">Объект</param>
        /// <param name="argumentName">Имя объекта</param>
        /// <exception cref="System.ArgumentException">Объект пустой</exception>
        [DebuggerStepThrough]
        public static void ArgumentNotNullOrEmpty<T>(IEnumerable<T> argumentValue, string argumentName)
        {
            // Null is rejected first so that Any() never runs on a null sequence.
            ArgumentNotNull(argumentValue, argumentName);
            // Any() enumerates at most one element; a string passed here counts as an IEnumerable
            // of char, so "" fails while " " passes.
            if (!argumentValue.Any())
            {
                throw new ArgumentException("Argument must not be empty", argumentName);
            }
        }
    }
}
