using System;
using System.Threading;

namespace MelneZo.API
{
    /// <summary>Runs an action every given number of seconds, from Start until Stop.</summary>
    public class PeriodicalRequest
    {
        readonly TimeSpan _period;
        readonly Action _action;
        Timer _timer;

        public PeriodicalRequest(int seconds, Action action)
        {
            _period = TimeSpan.FromSeconds(seconds);
            _action = action;
        }

        public void Start()
        {
            _timer = new Timer(_ => _action(), null, _period, _period);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
