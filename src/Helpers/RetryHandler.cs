using System;
using System.Threading.Tasks; // Required by C# code for use of Task class.


namespace Analitico.Helpers
{
    /// <summary>
    /// Retries a delegate with a growing delay. retries is never reset, so one instance allows
    /// retry_count retries in total across all calls.
    /// </summary>
    internal class RetryHandler
    {
        private int retry_count { get; set; } = 3;

        private int backoff_interval { get; set; } = 1000;

        private int min_backoff_interval { get; set; } = 100;

        private int max_backoff_interval { get; set; } = 5000;

        private int retries { get; set; }
        public RetryHandler()
        {
            retry_count = 3;
            backoff_interval = 1000;
            min_backoff_interval = 100;
            max_backoff_interval = 5000;
            retries = 0;
        }
        public RetryHandler(int retry_count, int backoff_interval)
        {
            this.retry_count = retry_count;
            this.backoff_interval = backoff_interval;
            min_backoff_interval = 100;
            max_backoff_interval = 5000;
            retries = 0;
        }
        /// <summary>
        /// min_backoff_interval is raised to at least 50 and max_backoff_interval to at least
        /// 10000, so this constructor never caps delays below 10000 ms.
        /// </summary>
        public RetryHandler(int retry_count, int backoff_interval, int min_backoff_interval, int max_backoff_interval)
        {
            if (min_backoff_interval < 50)
            {
                min_backoff_interval = 50;
            }

            if (max_backoff_interval < 10000)
            {
                max_backoff_interval = 10000;
            }

            this.retry_count = retry_count;
            this.backoff_interval = backoff_interval;
            this.min_backoff_interval = min_backoff_interval;
            this.max_backoff_interval = max_backoff_interval;
            retries = 0;
        }
        /// <summary>
        /// Increments retries and returns retries × backoff_interval, clamped to the min and max.
        /// With the defaults the delays are 1000, 2000 and 3000 ms.
        /// </summary>
        private int GetBackoff()
        {
            retries++;
            int _delay = retries * backoff_interval;
            if (_delay < min_backoff_interval)
            {
                _delay = min_backoff_interval;
            }
            if (_delay > max_backoff_interval)
            {
                _delay = max_backoff_interval;
            }
            return _delay;
        }

        /// <summary>
        /// Allows up to retry_count + 1 attempts, each retry made recursively. After the last
        /// failure it returns default(T), which callers cannot tell from a real default result.
        /// </summary>
        public async Task<T> ExecuteTask<T>(Func<Task<T>> function)
        {
            try
            {
                // Calling the passed in funtion and returning the generic type as the function that 
                // was passed in was a generic type. Returning the value the function call returns.
                return await function();
            }
            // If an exception occured during the execution of the Function that was 
            catch (Exception e)
            {
                Log.WriteLog($"{nameof(ExecuteTask)}-{nameof(function)} ({retries}/{retry_count}): '{e.Message}'", true, true);

                if (retries < retry_count)
                {
                    // Wait for certaion amount for time before retrying again. 
                    await Task.Delay(GetBackoff());
                    // Call function recursively and retrun its value.
                    return await ExecuteTask(function);
                }
                return default;
            }
        }


        /// <summary>
        /// The action runs synchronously, so exceptions thrown after an await inside an async
        /// lambda are not caught here. A null action does nothing.
        /// </summary>
        public async Task ExecuteTask(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                Log.WriteLog($"{nameof(ExecuteTask)}-{nameof(action)} ({retries}/{retry_count}): '{e.Message}'", true, true);

                if (retries < retry_count)
                {
                    // Wait for certaion amount for time before retrying again. 
                    await Task.Delay(GetBackoff());

                    // Call action recursively

                    await ExecuteTask(action);
                }
                return;
            }

            return;

        }

    }

}
