namespace PrineFen.Communicators.CommunicatorBase
{
    /// <summary>
    /// Обработанный результат теста связи.
    /// </summary>
    public class TestConnectionResult
    {
        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="testIsSuccess">Успешность теста связи.</param>
        /// <param name="message">Сообщение. Если связи нет - причина отсутствия связи, если есть - результат теста.</param>
        public TestConnectionResult(bool testIsSuccess, string message)
        {
            TestErrorMessage = message;
            TestIsSuccess = testIsSuccess;
        }

        /// <summary>
        /// Сообщение о тесте связи. Если связи нет - причина отсутствия связи, если есть - результат теста.
        /// </summary>
        public string TestErrorMessage { get; }

        /// <summary>
        /// Успешность теста связи.
        /// </summary>
        public bool TestIsSuccess { get; }
    }
}
